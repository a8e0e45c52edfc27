/*
 * Predicates on an article wrapper, usable as the mapping predicates passed to MapCmsRoute. The
 * template checks compare TemplateName exactly and case-sensitively. PathMatches tests Path
 * against a regular expression.
 */
using System.Text.RegularExpressions;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.Routing
{
    public static class ArticleWrapperExtensions
    {
        public static bool IsFrontPage(this ArticleWrapper articleWrapper)
        {
            return articleWrapper.TemplateName == "FrontPage";
        }
        public static bool IsArticle(this ArticleWrapper articleWrapper)
        {
            return articleWrapper.TemplateName == "NewsArticle";
        }
        public static bool IsMediaArticle(this ArticleWrapper articleWrapper)
        {
            return articleWrapper.TemplateName == "MediaArticle";
        }
        public static bool IsSlideShowArticle(this ArticleWrapper articleWrapper)
        {
            return articleWrapper.TemplateName == "SlideShowArticle";
        }
        public static bool PathMatches(this ArticleWrapper articleWrapper, string pattern)
        {
            // Matching is case-insensitive and unanchored, so "news" matches "/sport/news/1"; add
            // ^ or $ to pin the pattern. The regex is built anew on each call.
            var regex = new Regex(pattern, RegexOptions.IgnoreCase);
            return regex.IsMatch(articleWrapper.Path);
        }
    }
}

/*
 * Rewrites link markup in article paragraphs. Registration hooks the rewrite into article wrapper
 * post-processing. Each run replaces every [subject](keyword:param) in paragraph text with the
 * output of the linkifier type registered for that keyword. Linkifiers are resolved from the MVC
 * dependency resolver once per run and type, started before first use, and told Done after all
 * paragraphs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web.Mvc;
using System.Web.Routing;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.Linkifier {
    public static class LikifiersTable {
        public static LinkifierCollection Linkifiers = new LinkifierCollection();
        
        public static void RegisterLinkifierHandling() {
            ArticleWrapperProcessor.RegisterPostprocessor(ProcessArticleWrapper);
        }

        public static void ProcessArticleWrapper(RequestContext requestContext, ArticleWrapper articleWrapper) {
            // Lazy groups match the shortest spans: "[Oslo](map:59,10)" gives subject Oslo,
            // keyword map and param "59,10"; the keyword ends at the first colon.
            string pattern = @"\[(?<subject>.*?)\]\((?<keyword>.*?)\:(?<param>.*?)\)";
            var linkifierCache = new Dictionary<Type, ILinkifier>();
            var paragraphElements = articleWrapper.Body.OfType<ParagraphElement>();

            foreach (ParagraphElement p in paragraphElements) {
                //use the python-inspired magic of regular expression's replace to to perform the matching and replacement in one step
                string newText = Regex.Replace(p.Text, pattern, (Match match) => {
                    string subject = match.Groups["subject"].Value;
                    string keyword = match.Groups["keyword"].Value;
                    string param = match.Groups["param"].Value;

                    //short-circuit: if no keyword, just return the original text immediately
                    if (keyword == null) {
                        return subject;
                    }

                    Type linkifierType;
                    // An unknown keyword leaves only the subject, dropping the brackets and the
                    // parenthesized part.
                    if (!Linkifiers.Linkifiers.TryGetValue(keyword, out linkifierType)) {
                        return subject;
                    }
                    ILinkifier linkifier;
                    // Caching per type means each linkifier is created and started at most once
                    // per run, however many links use it.
                    if (!linkifierCache.TryGetValue(linkifierType, out linkifier)) {
                        linkifier = DependencyResolver.Current.GetService(linkifierType) as ILinkifier;
                        if (linkifier == null) {
                            throw new Exception("Linkifier could not be created");
                        }
                        linkifierCache[linkifierType] = linkifier;
                        linkifier.Start(requestContext);
                    }
                    return linkifier.Process(requestContext, subject, param);
                });
                p.Text = newText;
            }

            // Only linkifiers actually used in this run get Done, and only after all paragraphs
            // are rewritten.
            foreach (ILinkifier linkifier in linkifierCache.Values) {
                linkifier.Done(requestContext);
            }
        }
    }


}

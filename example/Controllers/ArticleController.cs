/*
 * Renders a routed article as a bare HTML page. Front and Show both go through Render, so they
 * differ only in the action and kind route values it prints. Render reads the ArticleWrapper that
 * routing bound, the route values the mapping set, and the site's cross-server URL helpers.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Mvc;
using DRCMSRedesign.Contracts;
using EVVEVAN.WCMS.Web.Mvc.Extensions;

namespace Example.Controllers
{
    /// <summary>
    /// Writes the article as plain HTML, after the linkifiers have run over its paragraphs.
    /// </summary>
    public class ArticleController : Controller
    {
        public ActionResult Front(ArticleWrapper articleWrapper)
        {
            return Render(articleWrapper);
        }

        public ActionResult Show(ArticleWrapper articleWrapper)
        {
            return Render(articleWrapper);
        }

        private ActionResult Render(ArticleWrapper articleWrapper)
        {
            var html = new StringBuilder("<!DOCTYPE html>\n<html><body>\n");
            html.AppendFormat("<h1>{0} {1}</h1>\n", HttpUtility.HtmlEncode(articleWrapper.TemplateName), HttpUtility.HtmlEncode(articleWrapper.Path));
            // kind comes from the mapping's defaults, e.g. "news article"; the front page mapping
            // sets none, so AppendFormat prints that slot empty.
            html.AppendFormat("<p>Action {0}, kind {1}</p>\n", RouteData.Values["action"], RouteData.Values["kind"]);
            foreach (var paragraph in articleWrapper.Body.OfType<ParagraphElement>())
            {
                // Text is written unencoded so the anchors the linkifiers put there stay markup.
                html.AppendFormat("<p>{0}</p>\n", paragraph.Text);
            }
            // Count turns a list left out of the JSON, as with noagents=true, into 0 instead of
            // reading Count on null.
            html.AppendFormat("<p>{0} agents, {1} on duty</p>\n", Count(articleWrapper.Agents), Count(articleWrapper.NewsroomOnDutyStaff));
            html.AppendFormat("<p><a href=\"{0}\">About us</a> <a href=\"{1}\">Front page</a></p>\n", Url.CrossServerContent("~/about"), Url.CrossServerAction("front", "article"));
            return Content(html.Append("</body></html>\n").ToString(), "text/html");
        }

        private static int Count<T>(ICollection<T> items)
        {
            return items == null ? 0 : items.Count;
        }
    }
}

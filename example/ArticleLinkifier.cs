/*
 * Linkifier under the keyword "article": Start and Done do nothing, and Process alone builds the
 * anchor.
 */
using System.Web;
using System.Web.Routing;
using EVVEVAN.WCMS.Web.Mvc.Linkifier;

namespace Example
{
    /// <summary>
    /// Turns "[subject](article:/path)" into a link to that path.
    /// </summary>
    [LinkifierKeyword("article")]
    public class ArticleLinkifier : ILinkifier
    {
        public void Start(RequestContext requestContext)
        {
        }

        public string Process(RequestContext requestContext, string subject, string param)
        {
            // The param becomes an encoded href and the subject encoded text, so "[a](article:/x)"
            // yields <a href="/x">a</a>.
            return "<a href=\"" + HttpUtility.HtmlAttributeEncode(param) + "\">" + HttpUtility.HtmlEncode(subject) + "</a>";
        }

        public void Done(RequestContext requestContext)
        {
        }
    }
}

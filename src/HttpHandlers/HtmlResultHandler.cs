/*
 * Serves one fixed HTML string as the response body. The object is its own route handler, so
 * routing hands back this same instance, which writes the constructor's string on each request it
 * processes.
 */
using System.Web;
using System.Web.Routing;

namespace EVVEVAN.WCMS.Web.Mvc.HttpHandlers
{
    public class HtmlResultHandler : IHttpHandler, IRouteHandler
    {
        private readonly string _htmlString;

        public HtmlResultHandler(string htmlString)
        {
            _htmlString = htmlString;
        }

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext httpContext)
        {
            httpContext.Response.Write(_htmlString);
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return this;
        }
    }
}

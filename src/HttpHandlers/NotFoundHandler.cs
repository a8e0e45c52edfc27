/*
 * Serves as its own HTTP handler when routed, so a matched request gets only a 404 status line and
 * code, with nothing written to the body.
 */
using System.Web;
using System.Web.Routing;

namespace EVVEVAN.WCMS.Web.Mvc.HttpHandlers {
    public class NotFoundHandler : IHttpHandler, IRouteHandler {
        #region IHttpHandler Members

        public bool IsReusable {
            get { return false; }
        }

        public void ProcessRequest(HttpContext httpContext) {
            httpContext.Response.Status = "404 Not Found";
            httpContext.Response.StatusCode = 404;
        }

        #endregion

        #region IRouteHandler Members

        public IHttpHandler GetHttpHandler(RequestContext requestContext) {
            return this;
        }

        #endregion
    }
}

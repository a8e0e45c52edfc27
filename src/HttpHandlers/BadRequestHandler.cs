/*
 * Acts as both route handler and HTTP handler, returning itself from the route side. Any matched
 * request is answered with only a 400 status, and no body is written.
 */
using System.Web;
using System.Web.Routing;

namespace EVVEVAN.WCMS.Web.Mvc.HttpHandlers {
    public class BadRequestHandler : IHttpHandler, IRouteHandler {
        #region IHttpHandler Members

        public bool IsReusable {
            get { return false; }
        }

        public void ProcessRequest(HttpContext httpContext) {
            httpContext.Response.Status = "400 Bad Request";
            httpContext.Response.StatusCode = 400;
        }

        #endregion

        #region IRouteHandler Members

        public IHttpHandler GetHttpHandler(RequestContext requestContext) {
            return this;
        }

        #endregion
    }
}

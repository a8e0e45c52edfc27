/*
 * Answers a request with the status code, status description and Location header given to the
 * constructor, and writes no body. The instance returns itself from GetHttpHandler, so one object
 * acts as both route handler and HTTP handler.
 */
using System.Web;
using System.Web.Routing;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.HttpHandlers
{
    public class RedirectHandler : IHttpHandler, IRouteHandler
    {
        private readonly string _location;
        private readonly int _statusCode;
        private readonly string _statusDescription;

        public RedirectHandler(string location, int statusCode, string statusDescription)
        {
            _location = location;
            _statusCode = statusCode;
            _statusDescription = statusDescription;
        }

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext httpContext)
        {
            httpContext.Response.StatusDescription = _statusDescription;
            httpContext.Response.StatusCode = _statusCode;
            httpContext.Response.AppendHeader("Location", _location);
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return this;
        }
    }
}

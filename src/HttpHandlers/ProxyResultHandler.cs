/*
 * Relays the response of one remote URI to the current client. Routing returns this same instance,
 * which fetches the URI and copies the remote content type and body into the response. Remote HTTP
 * errors are passed through with their status code.
 */
using System;
using System.Net;
using System.Web;
using System.Web.Routing;

namespace EVVEVAN.WCMS.Web.Mvc.HttpHandlers
{
    public class ProxyResultHandler : IHttpHandler, IRouteHandler
    {
        private readonly Uri _uri;

        public ProxyResultHandler(Uri uri)
        {
            _uri = uri;
        }

        public bool IsReusable
        {
            get { return false; }
        }

        public void ProcessRequest(HttpContext httpContext)
        {
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(_uri);
            // Raises the limit on simultaneous connections for the ServicePoint of the target
            // host, which requests to that host share.
            httpWebRequest.ServicePoint.ConnectionLimit = 48;
            try
            {
                using (var webResponse = httpWebRequest.GetResponse())
                using (var data = webResponse.GetResponseStream())
                {
                    httpContext.Response.AddHeader("Content-Type", webResponse.ContentType);
                    data.CopyTo(httpContext.Response.OutputStream);
                }
            }
            catch (WebException webException)
            {
                // HTTP error statuses arrive as a WebException. When the remote server did answer,
                // its status code, content type and body are copied to the client instead of
                // failing. Failures with no response, such as a timeout or an unreachable host,
                // are rethrown.
                var errorResponse = webException.Response as HttpWebResponse;
                if (errorResponse == null)
                {
                    throw;
                }

                using (var data = errorResponse.GetResponseStream())
                {
                    httpContext.Response.AddHeader("Content-Type", errorResponse.ContentType);
                    httpContext.Response.StatusCode = (int)errorResponse.StatusCode;
                    data.CopyTo(httpContext.Response.OutputStream);
                }
            }
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            return this;
        }
    }
}

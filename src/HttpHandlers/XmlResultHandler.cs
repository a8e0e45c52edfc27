/*
 * Writes an XML document supplied at construction to the response as UTF-8 text/xml for every
 * request routed to it, acting as both route and HTTP handler.
 */
using System.IO;
using System.Text;
using System.Web;
using System.Web.Routing;
using System.Xml;
using System.Xml.Linq;

namespace EVVEVAN.WCMS.Web.Mvc.HttpHandlers {
    public class XmlResultHandler : IHttpHandler, IRouteHandler {
        readonly XDocument _doc;

        public XmlResultHandler(XDocument doc) {
            _doc = doc;
        }

        public bool IsReusable {
            get { return false; }
        }

        public void ProcessRequest(HttpContext httpContext) {
            httpContext.Response.ContentType = "text/xml; charset=utf-8";

            using (var stream = new StreamWriter(httpContext.Response.OutputStream, Encoding.UTF8)) {
                // The inner XmlWriter is disposed first, so the document is flushed into the
                // StreamWriter before that writer flushes to the response.
                using (var writer = XmlWriter.Create(stream)) {
                    _doc.WriteTo(writer);
                }
            }
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext) {
            return this;
        }
    }
}

/*
 * Route and HTTP handler that serializes a fixed object, given at construction, into the response
 * as indented UTF-8 JSON for every request routed to it.
 */
using System.IO;
using System.Text;
using System.Web;
using System.Web.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EVVEVAN.WCMS.Web.Mvc.HttpHandlers {
        public class JsonResultHandler : IHttpHandler, IRouteHandler {
        readonly object _obj;

        public JsonResultHandler(object obj) {
            _obj = obj;
        }

        public bool IsReusable {
            get { return false; }
        }

        public void ProcessRequest(HttpContext httpContext) {
            // Auto type-name handling adds $type metadata where a value's runtime type differs
            // from its declared type, and dates are written as ISO 8601 strings.
            var serializer = new JsonSerializer { Formatting = Formatting.Indented, TypeNameHandling = TypeNameHandling.Auto };
            serializer.Converters.Add(new IsoDateTimeConverter());

            httpContext.Response.ContentType = "application/json; charset=utf-8";
            using (var stream = new StreamWriter(httpContext.Response.OutputStream, Encoding.UTF8)) {
                serializer.Serialize(stream, _obj);
            }
        }

        public IHttpHandler GetHttpHandler(RequestContext requestContext) {
            return this;
        }
    }
}

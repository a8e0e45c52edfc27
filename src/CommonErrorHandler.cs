/*
 * Logs the server's last error as a fatal event tagged with the request's path and query. The log
 * service comes from the MVC dependency resolver, and the method returns whether logging
 * succeeded.
 */
using System.Web;
using System.Web.Mvc;
using EVVEVAN.WCMS.Web.Mvc.Logging.Contract;
using EVVEVAN.WCMS.Web.Mvc.Logging.Model;

namespace EVVEVAN.WCMS.Web.Mvc {
    public static class CommonErrorHandler {
        public static bool HandleError(HttpServerUtility server, HttpRequest httpRequest) {
            var exception = server.GetLastError();

            var requestUrl = httpRequest.Url.PathAndQuery;

            var articleColliderLogService = DependencyResolver.Current.GetService<IArticleColliderLogService>();
            return articleColliderLogService.LogErrorEvent(new ErrorLogEvent(exception) { RequestUrl = requestUrl }, ErrorSeverity.Fatal);
        }
    }
}

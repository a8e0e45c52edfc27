/*
 * Builds request-relative and absolute URLs for views. A host override is read once, from the
 * cross-site-host app setting, when the class is first used. Both cross-server helpers apply that
 * override to every absolute URL they build.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Mvc;

namespace EVVEVAN.WCMS.Web.Mvc.Extensions
{
    public static class UrlExtensions
    {
        private static string _overridenCrossSiteHost = null;
        static UrlExtensions()
        {
            _overridenCrossSiteHost = ConfigurationManager.AppSettings["cross-site-host"];
        }
        public static string GetAppRelativePath(this HttpRequestBase request)
        {
            var contextPath = VirtualPathUtility.ToAbsolute("~/");
            // Strips the application's virtual root but keeps its leading slash. With the app at
            // "/app/", contextPath has length 5, so 4 characters are removed and "/app/news/1"
            // becomes "/news/1". At the site root, "/" has length 1 and nothing is removed.
            string currentPath = HttpContext.Current.Request.Url.AbsolutePath.Remove(0, contextPath.Length - 1);

            return currentPath;
        }

        public static string CrossServerContent(this UrlHelper urlHelper, string path)
        {
            var localRoute = urlHelper.Content(path);
            // Only POST requests get an absolute URL; any other method gets the plain app-relative
            // path from Content.
            if (urlHelper.RequestContext.HttpContext.Request.HttpMethod != "POST")
            {
                return localRoute;
            }

            var baseUri = urlHelper.RequestContext.HttpContext.Request.Url;
            // Port -1 makes UriBuilder omit the port, so a default port never appears in the
            // result. The request's query is dropped.
            var uriBuilder = new UriBuilder(baseUri) {Port = baseUri.IsDefaultPort ? -1 : baseUri.Port, Path = localRoute, Query = string.Empty};
            if(!string.IsNullOrEmpty(_overridenCrossSiteHost))
            {
                uriBuilder.Host = _overridenCrossSiteHost;
            }
            return uriBuilder.ToString();
        }

        public static string CrossServerAction(this UrlHelper urlHelper, string actionName, string controllerName)
        {
            // Unlike CrossServerContent, this returns an absolute URL whatever the HTTP method.
            var localRoute = urlHelper.Action(actionName, controllerName);

            var baseUri = urlHelper.RequestContext.HttpContext.Request.Url;
            var uriBuilder = new UriBuilder(baseUri) { Port = baseUri.IsDefaultPort ? -1 : baseUri.Port, Path = localRoute, Query = string.Empty };
            if (!string.IsNullOrEmpty(_overridenCrossSiteHost))
            {
                uriBuilder.Host = _overridenCrossSiteHost;
            }
            return uriBuilder.ToString();
        }
    }
}

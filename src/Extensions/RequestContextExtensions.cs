/*
 * Turns the current request path into an absolute CMS resource URI. An app-relative path such as
 * "~/a/b" is lowercased and appended to a site-root URI, optionally carrying the request's query
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace EVVEVAN.WCMS.Web.Mvc.Extensions {
    public static class RequestContextExtensions {
        public static string GetCleanedPath(this HttpRequestBase request) {
            string cleanedPath = request.Path;
            // Strips every trailing slash, so "/news/" and "/news//" both become "/news", and the
            // root "/" becomes empty.
            cleanedPath = cleanedPath.TrimEnd("/".ToCharArray());
            return cleanedPath;
        }

        public static Uri GetCmsResourceUri(this HttpRequestBase request, Uri cmsSiteRoot, bool includeQuery = false) {
            string path = request.AppRelativeCurrentExecutionFilePath.ToLower(); 

            Uri relativeUri = cmsSiteRoot.CombineRelativePath(path);
            if (includeQuery) {
                var ub = new UriBuilder(relativeUri);
                ub.Query = request.QueryString.ToString();
                relativeUri = ub.Uri;
            }
            return relativeUri;
        }

        public static Uri CombineRelativePath(this Uri uri, string path) {
            if (string.IsNullOrEmpty(path)) return uri;
            var collection = path.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
            if (collection.First() == "~") {
                collection.RemoveAt(0);
                string[] uriAbsolutePath = uri.AbsolutePath.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                collection.InsertRange(0, uriAbsolutePath);
            }
            string newPath = string.Join("/", collection);
            // Port -1 drops a default port from the built URI.
            var builder = new UriBuilder(uri) { Port = uri.IsDefaultPort ? -1 : uri.Port, Path = newPath };
            return builder.Uri;
        }
    }
}

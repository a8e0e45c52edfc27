/*
 * Downloads a URL into a fully buffered memory stream positioned at zero, following redirects
 * itself up to a limit. A redirect whose target has a query becomes
 * CmsResourceIsRedirectException. Other redirects are fetched again recursively, carrying the
 * original query. A 404 becomes CmsResourceNotFoundException, and other failures propagate.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using EVVEVAN.WCMS.Web.Mvc.IO.Contract;

namespace EVVEVAN.WCMS.Web.Mvc.IO
{
    public class HttpJsonStreamProvider : IJsonStreamProvider
    {
        public Stream GetStream(string url)
        {
            return GetStream(url, 0);
        }

        /// <summary>
        /// redirects counts the hops already followed; the one-argument overload starts it at zero.
        /// </summary>
        public Stream GetStream(string url, int redirects)
        {
            var uri = new Uri(url);
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(uri);
            httpWebRequest.UserAgent = "EVVEVAN ViewEngine HttpJsonStreamProvider";

            // Sends the default credentials of the current security context, so the content server
            // can authenticate the process identity.
            httpWebRequest.UseDefaultCredentials = true;

            // With automatic redirects off, 3xx responses come back from GetResponse as normal
            // responses instead of being followed, so the Location header below can be inspected.
            httpWebRequest.AllowAutoRedirect = false;
            // The timeout is in milliseconds: 60 seconds per request, counted afresh for each
            // redirect hop.
            httpWebRequest.Timeout = 60000;

            httpWebRequest.ServicePoint.ConnectionLimit = 48;

            try
            {
                using (var webResponse = httpWebRequest.GetResponse())
                {
                    var location = webResponse.Headers["Location"];

                    // Any response carrying a Location header is treated as a redirect, whatever
                    // its status.
                    if (location != null)
                    {
                        /* redirect should be handled with a proper redirect and not handled internally */
                        var redirectUri = new Uri(uri, location);

                        // A redirect that has its own query goes to the browser instead, with the
                        // content-system flags getData and noagents removed from the query; only a
                        // redirect to another host keeps its host.
                        if (!string.IsNullOrEmpty(redirectUri.Query))
                        {
                            // The collection returned by ParseQueryString compares keys
                            // case-insensitively, so "getdata" and "noagents" are removed in any
                            // casing.
                            var queryParameters = HttpUtility.ParseQueryString(redirectUri.Query);
                            queryParameters.Remove("getData");
                            queryParameters.Remove("noagents");
                            var updatedUriBuilder = new UriBuilder(redirectUri) { Query = queryParameters.ToString() };
                            var redirectResponse = webResponse as HttpWebResponse;
                            // A same-host target keeps only path and query, e.g. "/news/1?page=2",
                            // so the browser stays on the current site. Another host gets the full
                            // absolute URI.
                            throw new CmsResourceIsRedirectException
                            {
                                Location = redirectUri.Authority == uri.Authority ? updatedUriBuilder.Uri.PathAndQuery : updatedUriBuilder.Uri.AbsoluteUri,
                                HttpStatusCode = (int)redirectResponse.StatusCode,
                                HttpStatusDescription = redirectResponse.StatusDescription
                            };
                        } 

                        redirects++;
                        // Trace: the first call passes 0. A Location seen by the call that
                        // received 10 raises the count to 11 and throws, so at most 10 redirects
                        // are followed.
                        if (redirects > 10)
                        {
                            throw new WebException("Too many redirects were attempted");
                        }

                        // Keeps the original query on the redirect's target; TrimStart drops the leading
                        // "?" that UriBuilder would add again.
                        var updatedUri = new UriBuilder(redirectUri) { Query = uri.Query.TrimStart('?') };

                        return GetStream(updatedUri.Uri.ToString(), redirects);
                    }

                    // Same 2048-byte buffered copy as the resource provider. The response is
                    // disposed after copying, so the returned stream does not depend on the
                    // connection.
                    using (var data = webResponse.GetResponseStream())
                    {
                        var memStream = new MemoryStream();
                        byte[] buffer = new byte[0x800];
                        int count = 0;
                        do
                        {
                            count = data.Read(buffer, 0, buffer.Length);
                            memStream.Write(buffer, 0, count);
                        }
                        while (count != 0);

                        memStream.Position = 0L;

                        return memStream;
                    }
                }
            } catch(WebException webException)
            {
                // The too-many-redirects WebException from a deeper call has no Response, so every
                // level of the recursion rethrows it unchanged.
                var webResponse = webException.Response as HttpWebResponse;
                if (webResponse == null)
                {
                    throw;
                }

                if(webResponse.StatusCode == HttpStatusCode.NotFound)
                {
                    // Closes the error response before replacing the exception, since the new
                    // exception does not carry it.
                    webResponse.Close();
                    throw new CmsResourceNotFoundException();
                }

                throw;
            }
            
        }

    }
}

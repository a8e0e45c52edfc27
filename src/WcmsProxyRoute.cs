/*
 * Fetches article JSON from a remote CMS for each matching request and routes it through the base
 * class's mappings. The CMS URL is rebuilt from the configured root plus the request path, with
 * query getdata=json and the scheme's default port. The stream provider and JSON reader can be
 * injected. Missing resources, null articles and malformed JSON yield null so other routes can
 * try. CMS redirects become RedirectHandler routes and a remote 404 is absorbed, while other web
 * errors propagate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using EVVEVAN.WCMS.Web.Mvc.Extensions;
using EVVEVAN.WCMS.Web.Mvc.HttpHandlers;
using EVVEVAN.WCMS.Web.Mvc.IO;
using EVVEVAN.WCMS.Web.Mvc.IO.Contract;
using EVVEVAN.WCMS.Web.Mvc.Routing;
using DRCMSRedesign.Contracts;
using Newtonsoft.Json;

namespace EVVEVAN.WCMS.Web.Mvc
{
  public class WcmsProxyRoute : WcmsRouteBase
  {
    private readonly string _cmsUrl;
    private readonly IArticleJsonStreamReader _articleJsonStreamReader;
    private readonly IJsonStreamProvider _jsonStreamProvider;

    public WcmsProxyRoute(string url, string cmsUrl, IEnumerable<WebCmsMapping> wcmsRouteMappings)
      : this(url, cmsUrl, wcmsRouteMappings, new NewtonsoftJsonArticleStreamReader(), new HttpJsonStreamProvider())
    {
    }

    public WcmsProxyRoute(string url, string cmsUrl, IEnumerable<WebCmsMapping> wcmsRouteMappings, IArticleJsonStreamReader articleJsonStreamReader, IJsonStreamProvider jsonStreamProvider)
      : base(url, wcmsRouteMappings)
    {
      _cmsUrl = cmsUrl;
      _articleJsonStreamReader = articleJsonStreamReader;
      _jsonStreamProvider = jsonStreamProvider;
    }

    public override RouteData GetRouteData(HttpContextBase httpContext)
    {
      var baseRouteData = base.GetRouteData(httpContext);

      if(baseRouteData == null)
      {
        return null;
      }

      // Parsed on each request; an invalid configured URL throws UriFormatException here.
      var cmsRoot = new Uri(_cmsUrl);
      var path = httpContext.Request.Path;

      // With a root path such as /site, the app-relative request path is appended to it, giving
      // /site plus that path; with a bare root path of / the request path is used unchanged.
      if (cmsRoot.AbsolutePath.Length > 1)
      {
        var appPath = httpContext.Request.GetAppRelativePath();
        path = cmsRoot.AbsolutePath + appPath;
      }

      // Port -1 makes UriBuilder omit the port so the scheme's default applies; Query replaces any
      // query in the configured URL, and the request's own query is not forwarded.
      var uri = new UriBuilder(_cmsUrl)
                  {
                    Path = path,
                    Query = "getdata=json",
                    Port = -1
                  };


      try
      {
        // The using block disposes the stream on every exit path, including the returns inside it.
        using(var jsonStream = _jsonStreamProvider.GetStream(uri.Uri.ToString()))
        {
          try
          {
            var article = _articleJsonStreamReader.GetArticle(jsonStream);
            if (article == null)
            {
              return null;
            }

            return GetRouteData(article);
          }
          catch (JsonReaderException)
          {
            // Malformed JSON declines the request rather than failing it.
            return null;
          }
        }
      }
      catch (CmsResourceNotFoundException)
      {
        return null;
      }
      catch (CmsResourceIsRedirectException cre)
      {
        return new RouteData(this, new RedirectHandler(cre.Location, cre.HttpStatusCode, cre.HttpStatusDescription));
      }  
      catch (WebException we)
      {
        // Only a remote 404 is absorbed, and its response is closed to release the connection;
        // other web exceptions are rethrown with their stack trace intact.
        var httpResponse = we.Response as HttpWebResponse;
        if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
        {
          httpResponse.Close();
          return null;
        }
        throw;
      }
    }

    /// <summary>
    /// Returning null means this route never generates outgoing URLs.
    /// </summary>
    public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
    {
      return null;
    }
  }
}

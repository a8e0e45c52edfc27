/*
 * Renders an article posted as JSON in the request body. For a POST matching the URL pattern, the
 * body is read into an ArticleWrapper and routed through the base class's mappings, and a
 * web-stats-do-not-embed value is added. Non-POST requests, or a body the reader turns into null,
 * fall through with null.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using EVVEVAN.WCMS.Web.Mvc.HttpHandlers;
using EVVEVAN.WCMS.Web.Mvc.IO;
using EVVEVAN.WCMS.Web.Mvc.IO.Contract;
using EVVEVAN.WCMS.Web.Mvc.IO.Model;
using EVVEVAN.WCMS.Web.Mvc.Routing;
using DRCMSRedesign.Contracts;
using Newtonsoft.Json;

namespace EVVEVAN.WCMS.Web.Mvc
{
  public class WcmsHttpPostRoute : WcmsRouteBase
  {
    private readonly IArticleJsonStreamReader _articleJsonStreamReader;

    /// <summary>
    /// Defaults to the Newtonsoft-based reader; the second constructor lets a different reader be
    /// supplied.
    /// </summary>
    public WcmsHttpPostRoute(string url, IEnumerable<WebCmsMapping> wcmsRouteMappings)
      : this(url, wcmsRouteMappings, new NewtonsoftJsonArticleStreamReader())
    {
    }

    public WcmsHttpPostRoute(string url, IEnumerable<WebCmsMapping> wcmsRouteMappings, IArticleJsonStreamReader articleJsonStreamReader)
      : base(url, wcmsRouteMappings)
    {
      _articleJsonStreamReader = articleJsonStreamReader;
    }

    public override RouteData GetRouteData(HttpContextBase httpContext)
    {
      var baseRouteData = base.GetRouteData(httpContext);

      if (baseRouteData == null)
      {
        return null;
      }

      // The method is lower-cased first, so any letter case of POST is accepted.
      if (httpContext.Request.HttpMethod.ToLower() != "post")
      {
        return null;
      }

      var article = _articleJsonStreamReader.GetArticle(httpContext.Request.InputStream);

      if(article == null)
      {
        return null;
      }

      // The URL-pattern route data is replaced by the mapping-based result; Values.Add throws if
      // that result already holds the key.
      baseRouteData = GetRouteData(article);
      baseRouteData.Values.Add("web-stats-do-not-embed", true);

      return baseRouteData;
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

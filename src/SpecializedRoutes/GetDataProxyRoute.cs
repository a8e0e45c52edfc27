/*
 * Matches requests whose getdata query value is rawxml or xml, in any letter case, and hands them
 * to a ProxyResultHandler for the CMS resource URI built from the request. Any other request, or
 * one the URL pattern rejects, yields null so that later routes can try it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using EVVEVAN.WCMS.Web.Mvc.Extensions;
using EVVEVAN.WCMS.Web.Mvc.HttpHandlers;

namespace EVVEVAN.WCMS.Web.Mvc.SpecializedRoutes
{
  public class GetDataProxyRoute : Route
  {
    private readonly Uri _cmsSiteRoot;
    private readonly IList<string> _allowedDataTypes = new List<string>(){"rawxml","xml"};
    public GetDataProxyRoute(string url, Uri cmsSiteRoot)
      : base(url, new MvcRouteHandler())
    {
      _cmsSiteRoot = cmsSiteRoot;
    }

    public override RouteData GetRouteData(HttpContextBase httpContext)
    {
      var baseRouteData = base.GetRouteData(httpContext);

      if (baseRouteData == null)
      {
        return null;
      }

      // A missing getdata parameter becomes the empty string, which is not in the allowed list, so
      // the route declines.
      var getdata = httpContext.Request.QueryString["getdata"] ?? string.Empty;
      if(_allowedDataTypes.Contains(getdata.ToLower()))
      {
        var uri = httpContext.Request.GetCmsResourceUri(_cmsSiteRoot, true);
        return new RouteData(this, new ProxyResultHandler(uri));
      }

      return null;
    }
  }
}

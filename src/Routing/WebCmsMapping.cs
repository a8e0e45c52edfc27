/*
 * Pairs a predicate over ArticleWrapper with route defaults; the WcmsRouteBase-derived routes take
 * a sequence of these through their constructors.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using EVVEVAN.WCMS.Web.Mvc.SpecializedRoutes;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.Routing
{
  public class WebCmsMapping
  {
    public Func<ArticleWrapper, bool> ArticleWrapperPredicate;
    public RouteValueDictionary RouteDefaults;
  }
}

/*
 * Route that lets paths made only of allowed characters pass to later routes. A matched path
 * containing any other character is sent to BadRequestHandler.
 */
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using EVVEVAN.WCMS.Web.Mvc.HttpHandlers;

namespace EVVEVAN.WCMS.Web.Mvc.SpecializedRoutes
{
    public class BadRequestRoute : Route
    {
        public BadRequestRoute(string url) : base(url, new MvcRouteHandler())
        {
        }

        public override RouteData GetRouteData(HttpContextBase httpContext)
        {
            var routeData = base.GetRouteData(httpContext);

            if (routeData == null) return null;

            // Allowed characters are space, ASCII letters, digits, "/", ".", "_", "+", "-", and
            // æøå in both cases. LocalPath is already unescaped, so "%20" is checked as a space,
            // and "/a;b" is rejected.
            var regex = new Regex(@"^[ a-zA-Z0-9/._æøåÆØÅ+-]+$");
            
            if(regex.IsMatch(httpContext.Request.Url.LocalPath))
            {
                return null;
            }

            return new RouteData(this, new BadRequestHandler());
        }
    }
}

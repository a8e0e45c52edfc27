using System.Web;
using System.Web.Routing;

namespace Example
{
    /// <summary>
    /// Lets a route make links but match no request.
    /// </summary>
    public class OutgoingOnlyConstraint : IRouteConstraint
    {
        public bool Match(HttpContextBase httpContext, Route route, string parameterName, RouteValueDictionary values, RouteDirection routeDirection)
        {
            return routeDirection == RouteDirection.UrlGeneration;
        }
    }
}

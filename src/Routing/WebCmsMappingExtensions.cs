/*
 * Registers article-to-route mappings in a list that WcmsRouteBase later searches in order. The
 * generic overloads derive the controller and action values from a typed lambda. They pass those,
 * with any defaults, to the dictionary overload, the only one that adds to the list.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using System.Web.Mvc;
using System.Web.Routing;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.Routing
{
    public static class WebCmsMappingExtensions
    {
        public static WebCmsMapping MapCmsRoute(this IList<WebCmsMapping> mappingCollection,
            Func<ArticleWrapper, bool> predicate, RouteValueDictionary routeDefaults)
        {
            var mapping = new WebCmsMapping {ArticleWrapperPredicate = predicate, RouteDefaults = routeDefaults};
            mappingCollection.Add(mapping);

            return mapping;
        }

        public static WebCmsMapping MapCmsRoute(this IList<WebCmsMapping> mappingCollection,
            Func<ArticleWrapper, bool> predicate, object routeDefaults)
        {
            // Anonymous object properties become route values; a null object gives an empty
            // dictionary.
            return mappingCollection.MapCmsRoute(predicate, new RouteValueDictionary(routeDefaults));
        }

        public static WebCmsMapping MapCmsRoute<T>(this IList<WebCmsMapping> mappingCollection,
            Func<ArticleWrapper, bool> predicate, Expression<Action<T, ArticleWrapper>> action, object routeDefaults) where T : Controller
        {
            var controllerType = typeof(T);
            // Every occurrence of "Controller" is removed before lower-casing, e.g. NewsController
            // becomes "news".
            var controllerName = controllerType.Name.Replace("Controller", string.Empty).ToLower();
            var methodInfo = GetMemberInfo(action);
            // e.g. c => c.Article(a) gives "article"; the lambda is only inspected, never run.
            var actionName = methodInfo.Name.ToLower();
            var routeValueDictionary = new RouteValueDictionary(routeDefaults);
            // These keys override any controller, action or namespace entry given in
            // routeDefaults.
            routeValueDictionary["controller"] = controllerName;
            routeValueDictionary["action"] = actionName;
            routeValueDictionary["namespace"] = typeof(T).Namespace;
            return mappingCollection.MapCmsRoute(predicate, routeValueDictionary);
        }
        public static WebCmsMapping MapCmsRoute<T>(this IList<WebCmsMapping> mappingCollection,
            Func<ArticleWrapper, bool> predicate, Expression<Action<T, ArticleWrapper>> action) where T : Controller
        {
            // Passes no extra defaults, leaving only controller, action and namespace.
            return mappingCollection.MapCmsRoute(predicate, action, null);
        }


        static MemberInfo GetMemberInfo<T>(Expression<Action<T, ArticleWrapper>> expression)
        {
            // Only a lambda whose body is a method call is accepted; a property access or any
            // other body throws ArgumentException.
            var methodCall = expression.Body as MethodCallExpression;
            if (methodCall != null)
                return methodCall.Method;
            
            throw new ArgumentException("Expression is not a member access", "expression");
        }
    }
}

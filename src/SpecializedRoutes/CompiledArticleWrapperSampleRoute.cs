/*
 * Route that serves article samples compiled into an assembly. The URL's id names an embedded JSON
 * resource, which is read, parsed and mapped to route data through WcmsRouteBase. The first
 * constructor wires the default Newtonsoft reader and assembly resource provider; the second
 * accepts any reader and provider.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.Routing;
using EVVEVAN.WCMS.Web.Mvc.IO;
using EVVEVAN.WCMS.Web.Mvc.IO.Contract;
using EVVEVAN.WCMS.Web.Mvc.Routing;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.SpecializedRoutes
{
    public class CompiledArticleWrapperSampleRoute : WcmsRouteBase
    {
        private readonly string _sampleNamespace;
        private readonly IArticleJsonStreamReader _articleJsonStreamReader;
        private readonly IJsonStreamProvider _jsonStreamProvider;

        public CompiledArticleWrapperSampleRoute(string url, Assembly assembly, string sampleNamespace, IEnumerable<WebCmsMapping> wcmsRouteMappings) : this(url, sampleNamespace, wcmsRouteMappings, new NewtonsoftJsonArticleStreamReader(), new AssemblyResourceJsonStreamProvider(assembly))
        {
            
        }

        public CompiledArticleWrapperSampleRoute(string url, string sampleNamespace, IEnumerable<WebCmsMapping> wcmsRouteMappings, IArticleJsonStreamReader articleJsonStreamReader,IJsonStreamProvider jsonStreamProvider)
            : base(url, wcmsRouteMappings)
        {
            _sampleNamespace = sampleNamespace;
            _articleJsonStreamReader = articleJsonStreamReader;
            _jsonStreamProvider = jsonStreamProvider;
        }
        
        public override RouteData GetRouteData(HttpContextBase httpContext)
        {
            var routeData = base.GetRouteData(httpContext);

            if (routeData == null) return null;

            // The URL pattern must supply a non-empty id, or GetRequiredString throws. e.g.
            // sampleNamespace "Site.Samples" and id "front.json" give "Site.Samples.front.json". A
            // missing resource throws ArgumentException from the provider.
            var sampleName = string.Concat(_sampleNamespace, ".", routeData.GetRequiredString("id"));

            // The stream is disposed after parsing, and any parse exception propagates out of
            // routing.
            using (var stream = _jsonStreamProvider.GetStream(sampleName))
            {
                var articleWrapper = _articleJsonStreamReader.GetArticle(stream);
                
                // A JSON null document yields no wrapper, so the route declines the request.
                if(articleWrapper == null)
                    return null;

                return GetRouteData(articleWrapper);
            }
        }

        public override VirtualPathData GetVirtualPath(RequestContext requestContext, RouteValueDictionary values)
        {
            // Returning null keeps this route out of outgoing URL generation, so links are never
            // built from it.
            return null;
        }
    }
}

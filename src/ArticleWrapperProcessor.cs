/*
 * Keeps a process-wide list of callbacks that run against an article wrapper for a request.
 * Callers add handlers through the public registration method, and the internal post-processing
 * call invokes them in the order they were registered.
 */
using System;
using System.Collections.Generic;
using System.Web.Routing;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc {
    public static class ArticleWrapperProcessor {
        /// <summary>
        /// Static and shared by all requests; nothing here removes handlers, so each registration
        /// lasts for the life of the process.
        /// </summary>
        static readonly IList<Action<RequestContext, ArticleWrapper>> PostProcessingHandlers = new List<Action<RequestContext, ArticleWrapper>>();

        internal static void PostprocessArticleWrapper(RequestContext requestContext, ArticleWrapper articleWrapper) {
            foreach (Action<RequestContext, ArticleWrapper> handler in PostProcessingHandlers) {
                handler(requestContext, articleWrapper);
            }
        }

        public static void RegisterPostprocessor(Action<RequestContext, ArticleWrapper> handler) {
            PostProcessingHandlers.Add(handler);
        }
    }
}

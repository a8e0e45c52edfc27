/*
 * Loads an article wrapper from a URL by fetching it over HTTP with HttpJsonStreamProvider and
 * parsing the stream with NewtonsoftJsonArticleStreamReader. The not-found, redirect and HTML
 * exceptions those classes throw reach the caller unchanged.
 */
using System;
using EVVEVAN.WCMS.Web.Mvc.IO.Contract;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.IO
{
    public class ArticleWrapperService : IArticleWrapperService
    {
        public ArticleWrapper GetArticleWrapper(string url)
        {
            // An empty string is rejected with ArgumentNullException as well as null.
            if (string.IsNullOrEmpty(url)) throw new ArgumentNullException("url", "url cannot be null or empty!!!!");

            IArticleJsonStreamReader articleJsonStreamReader = new NewtonsoftJsonArticleStreamReader();
            IJsonStreamProvider httpJsonStreamProvider = new HttpJsonStreamProvider();

            return articleJsonStreamReader.GetArticle(httpJsonStreamProvider.GetStream(url));
        }
    }
}

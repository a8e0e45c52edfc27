// Stand-in for the caching library's memcached provider, which no registry serves: only the
// members this project calls. Purge deletes the cache key of one call from a real memcached
// server over the text protocol.
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Sockets;
using System.Text;

namespace EVVEVAN.Sleipner.EnyimMemcachedProvider
{
    public class EnyimMemcachedProvider<T> where T : class
    {
        private readonly string _host;
        private readonly int _port;

        /// <param name="server">The memcached server as "host:port".</param>
        public EnyimMemcachedProvider(string server)
        {
            var parts = server.Split(':');
            _host = parts[0];
            _port = int.Parse(parts[1]);
        }

        /// <summary>
        /// Deletes the cached result of the call, keyed by T, the method and its argument values,
        /// e.g. "EVVEVAN.WCMS.Web.Mvc.IO.Contract.IPartialArticleWrapperService.GetArticleWrapperBody(http://localhost/news/a)".
        /// </summary>
        public void Purge<TResult>(Expression<Func<T, TResult>> expression)
        {
            var call = (MethodCallExpression)expression.Body;
            var arguments = call.Arguments.Select(a => Expression.Lambda(a).Compile().DynamicInvoke());
            var key = typeof(T).FullName + "." + call.Method.Name + "(" + string.Join(",", arguments) + ")";

            using (var client = new TcpClient(_host, _port))
            using (var stream = client.GetStream())
            {
                var command = Encoding.UTF8.GetBytes("delete " + key + "\r\n");
                stream.Write(command, 0, command.Length);
                // The answer is DELETED or NOT_FOUND; anything else is an error.
                var answer = new StreamReader(stream, Encoding.ASCII).ReadLine();
                if (answer != "DELETED" && answer != "NOT_FOUND")
                {
                    throw new InvalidOperationException("memcached: " + answer);
                }
            }
        }
    }
}

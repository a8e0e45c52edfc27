// Stand-in for the CMS and the logging API, which can't be had here. It serves a folder of
// content as the CMS answers the routes, and records each post to the logging API as one line.
//   <page>.json      article JSON, for getdata=json (noagents=true leaves out the agents and staff)
//   <page>.xml       raw XML, for getdata=rawxml and getdata=xml
//   <page>.html      an HTML page, whatever getdata says
//   <page>.redirect  a moved page: its text is the Location of a 301
// The front page "/" is <content>/index. Anything else answers 404.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace CmsStandIn
{
    public static class Program
    {
        static readonly object LogLock = new object();

        /// <summary>
        /// Arguments: content folder, log file and listener prefix, by default "stubs/content",
        /// "cms-stand-in.log" and "http://localhost:80/".
        /// </summary>
        public static void Main(string[] args)
        {
            var prefix = args.Length > 2 ? args[2] : "http://localhost:80/";
            Start(args.Length > 0 ? args[0] : "stubs/content", args.Length > 1 ? args[1] : "cms-stand-in.log", prefix);
            Console.WriteLine("CMS and logging API stand-in listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string contentFolder, string logFile, string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() => {
                while (true)
                {
                    var context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => Answer(context, contentFolder, logFile));
                }
            }) { IsBackground = true }.Start();
        }

        static void Answer(HttpListenerContext context, string contentFolder, string logFile)
        {
            var request = context.Request;
            var response = context.Response;
            var path = request.Url.AbsolutePath;
            var page = Path.Combine(contentFolder, path == "/" ? "index" : path.Trim('/'));
            var getdata = (request.QueryString["getdata"] ?? string.Empty).ToLower();

            if (request.HttpMethod == "POST" && (path == "/api/temporaleventlog" || path == "/api/errorlog"))
            {
                var line = path + " " + new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                lock (LogLock)
                {
                    File.AppendAllText(logFile, line + Environment.NewLine);
                    Console.WriteLine(line);
                }
                Send(response, 200, "text/plain", string.Empty);
            }
            else if (File.Exists(page + ".redirect"))
            {
                response.RedirectLocation = File.ReadAllText(page + ".redirect").Trim();
                Send(response, 301, "text/plain", string.Empty);
            }
            else if (File.Exists(page + ".html"))
            {
                Send(response, 200, "text/html", File.ReadAllText(page + ".html"));
            }
            else if (getdata == "json" && File.Exists(page + ".json"))
            {
                var json = File.ReadAllText(page + ".json");
                if (request.QueryString["noagents"] == "true")
                {
                    var article = JObject.Parse(json);
                    article.Remove("Agents");
                    article.Remove("NewsroomOnDutyStaff");
                    json = article.ToString();
                }
                Send(response, 200, "application/json", json);
            }
            else if ((getdata == "rawxml" || getdata == "xml") && File.Exists(page + ".xml"))
            {
                Send(response, 200, "text/xml", File.ReadAllText(page + ".xml"));
            }
            else
            {
                Send(response, 404, "text/plain", "Not found");
            }
        }

        static void Send(HttpListenerResponse response, int statusCode, string contentType, string body)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = statusCode;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}

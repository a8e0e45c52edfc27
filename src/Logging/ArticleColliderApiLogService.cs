/*
 * Posts timing and error events as JSON to endpoints under a configured API base URL, stamping
 * each with the machine name and the application's virtual path. Timing events are sent
 * asynchronously and the call returns at once; any failure in that send is reported through the
 * error path as a warning. Error events are posted synchronously, with any exception in the post
 * turned into a false result.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Web.Hosting;
using EVVEVAN.WCMS.Web.Mvc.Extensions;
using EVVEVAN.WCMS.Web.Mvc.Logging.Contract;
using EVVEVAN.WCMS.Web.Mvc.Logging.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EVVEVAN.WCMS.Web.Mvc.Logging {
    public class ArticleColliderApiLogService : IArticleColliderLogService {
        readonly string _applicationPath;
        readonly Uri _articleColliderApiUri;
        readonly string _serverName;

        /// <summary>
        /// The base URL must be absolute, since the Uri string constructor throws on a relative
        /// one.
        /// </summary>
        public ArticleColliderApiLogService(string articleColliderApiUrl) {
            _articleColliderApiUri = new Uri(articleColliderApiUrl);
            _serverName = Environment.MachineName;
            _applicationPath = HostingEnvironment.ApplicationVirtualPath;
        }

        public bool LogTemporalEvent(TemporalEvent temporalEvent) {
            Uri uri = GetArticleColliderApiUri("~/api/temporaleventlog");

            // Anonymous property names become the JSON field names, and date is local server time.
            var data = new {
                  server = _serverName,
                  applicationPath = _applicationPath,
                  name = temporalEvent.Name,
                  description = temporalEvent.Description,
                  duration = temporalEvent.Duration,
                  date = DateTime.Now  //note: this should match the name on the action called on the CMS
              };

            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";
            request.ContentType = "application/json";
            request.KeepAlive = false;
            request.AllowWriteStreamBuffering = true;
            // ConnectionLimit is set on the service point shared by all requests to this host, not
            // only this request.
            request.ServicePoint.ConnectionLimit = 48;
            request.Timeout = 5000;

            // The data object travels as async state and is read back in the callback, which
            // writes it as the body before requesting the response.
            request.BeginGetRequestStream(
                requestAsyncState => {
                    try {
                        using (var requestStream = request.EndGetRequestStream(requestAsyncState)) {
                            using (var writer = new StreamWriter(requestStream, Encoding.UTF8)) {
                                JsonSerializer serializer = GetSerializer();
                                serializer.Serialize(writer, requestAsyncState.AsyncState);
                            }
                        }
                        request.BeginGetResponse(
                            responseAsyncState => {
                                try {
                                    using (WebResponse response = request.EndGetResponse(responseAsyncState)) {
                                        using (Stream stream = response.GetResponseStream()) {
                                            using (var reader = new StreamReader(stream, Encoding.UTF8)) {
                                                // The body is read and discarded just to complete
                                                // the exchange.
                                                reader.ReadToEnd();
                                            }
                                        }
                                    } 
                                } catch ( Exception ex2 ) {
                                    // Logged through the synchronous error post, so a logging
                                    // failure there just returns false.
                                    LogErrorEvent(new ErrorLogEvent(ex2), ErrorSeverity.Warning);
                                }
                            }, null);
                    } catch ( Exception ex) { 
                        LogErrorEvent(new ErrorLogEvent(ex), ErrorSeverity.Warning);
                    }
                }, data);
            // True only means the send was started, not that the post succeeded.
            return true;
        }

        public bool LogErrorEvent(ErrorLogEvent errorLogEvent, ErrorSeverity severity) {
            Uri uri = GetArticleColliderApiUri("~/api/errorlog");

            // Uses the application path when the event has no request URL; dateEpoch carries the
            // DateTime, written as an ISO 8601 string.
            var data = new {
                server = _serverName,
                applicationPath = _applicationPath,
                requestUrl = errorLogEvent.RequestUrl ?? _applicationPath,
                severity = severity.ToString(),
                message = errorLogEvent.Message,
                stackTrace = errorLogEvent.StackTrace,
                dateEpoch = errorLogEvent.Date
            };

            // Serialization and network errors inside the try yield false instead of an exception.
            try {
                using (var client = new WebClient()) {
                    var json = JsonConvert.SerializeObject(data, Formatting.None, new IsoDateTimeConverter());
                    client.Encoding = Encoding.UTF8;
                    client.Headers[HttpRequestHeader.Accept] = "application/json";
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    client.UploadData(uri, "POST", Encoding.UTF8.GetBytes(json));
                    return true;
                }
            } catch (Exception) {
                return false;
            }
        }

        private Uri GetArticleColliderApiUri(string apiResource) {
            return _articleColliderApiUri.CombineRelativePath(apiResource);
        }

        private static JsonSerializer GetSerializer() {
            var serializer = new JsonSerializer { TypeNameHandling = TypeNameHandling.Auto };
            serializer.Converters.Add(new IsoDateTimeConverter());
            return serializer;
        }
    }
}

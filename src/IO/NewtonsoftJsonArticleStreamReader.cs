/*
 * Parses an article wrapper from a JSON stream, allowing $type hints only after checking each one
 * against an allow-list of types. The JSON is first read into a token tree. EnsureKnownTypes and
 * IsKnownType resolve and vet every $type value, and only then is the tree deserialized. If the
 * text is not JSON but an HTML page, the page text is raised as
 * CmsResourceIsNotArticleWrapperException.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using EVVEVAN.WCMS.Web.Mvc.IO.Contract;
using DRCMSRedesign.Contracts;

namespace EVVEVAN.WCMS.Web.Mvc.IO
{
    public class NewtonsoftJsonArticleStreamReader : IArticleJsonStreamReader
    {
        public ArticleWrapper GetArticle(Stream stream)
        {
            // TypeNameHandling.Auto lets $type properties choose concrete types where they differ
            // from the declared type, which is why the check below runs before Deserialize.
            var jsonSerializer = new JsonSerializer { TypeNameHandling = TypeNameHandling.Auto };
            jsonSerializer.Converters.Add(new IsoDateTimeConverter());

            using (
                var streamReader = new StreamReader(stream, Encoding.UTF8)
            )
            using (var jsonTextReader = new JsonTextReader(streamReader))
                try
                {
                    // Reading into a JToken first lets every $type value be inspected before any
                    // object is created.
                    var token = JToken.ReadFrom(jsonTextReader);
                    EnsureKnownTypes(token);
                    return jsonSerializer.Deserialize<ArticleWrapper>(token.CreateReader());
                } catch(JsonReaderException)
                {
                    // Needs a seekable stream, such as the memory streams both providers return.
                    // The reader's buffer is discarded so that ReadToEnd starts again from the
                    // first byte.
                    stream.Position = 0;
                    streamReader.DiscardBufferedData();
                    var responseText = streamReader.ReadToEnd();
                    // Only these two exact spellings are checked, and any other unparsable text
                    // rethrows the JsonReaderException. A rejected $type raises
                    // JsonSerializationException, which this catch does not handle.
                    if(responseText.Contains("<!DOCTYPE html") || responseText.Contains("<!DOCTYPE HTML"))
                    {
                        var exception = new CmsResourceIsNotArticleWrapperException
                                            {
                                                HtmlString = responseText
                                            };
                        throw exception;
                        
                    }
                    
                    throw;
                }
        }

        private static void EnsureKnownTypes(JToken token)
        {
            var container = token as JContainer;
            if (container == null) return;

            foreach (var property in container.Descendants().OfType<JProperty>().Where(p => p.Name == "$type"))
            {
                var typeName = (string)property.Value;
                // Type.GetType returns null for a name it cannot resolve instead of throwing. An
                // unresolved name, or a $type whose value is null, is rejected.
                var type = typeName == null ? null : Type.GetType(typeName, false);
                if (type == null || !IsKnownType(type))
                {
                    throw new JsonSerializationException("Type specified in JSON '" + typeName + "' is not allowed.");
                }
            }
        }

        private static bool IsKnownType(Type type)
        {
            // Arrays are judged by their element type, so string[] is allowed and object[] is not.
            if (type.IsArray) return IsKnownType(type.GetElementType());

            // From the core library only primitives, string, decimal and DateTime pass; object,
            // for example, falls through to the last check and is rejected.
            if (type.Assembly == typeof(object).Assembly && (type.IsPrimitive || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)))
                return true;

            if (type.IsGenericType)
            {
                var definition = type.GetGenericTypeDefinition();
                if (definition.Assembly != typeof(object).Assembly && definition.Assembly != typeof(ArticleWrapper).Assembly)
                    return false;
                // e.g. List<string> passes because List<> is a core-library generic and string is
                // allowed, while Dictionary<string, object> fails on object.
                return type.GetGenericArguments().All(IsKnownType);
            }

            // Any other type must come from the assembly that defines ArticleWrapper.
            return type.Assembly == typeof(ArticleWrapper).Assembly;
        }
    }
}

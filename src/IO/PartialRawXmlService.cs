/*
 * Fetches the raw XML of a CMS resource by requesting its URI with a getdata=rawxml query through
 * the stream provider, timing each fetch and reporting the duration to the log service. One method
 * returns the whole document as text. The other extracts the XmlRight and XmlContentBottom
 * children of the single PostingContent element. Both share the same request-building and timing
 * steps and differ in event name and result.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using EVVEVAN.WCMS.Web.Mvc.IO.Contract;
using EVVEVAN.WCMS.Web.Mvc.Logging.Contract;
using EVVEVAN.WCMS.Web.Mvc.Logging.Model;
using EVVEVAN.WCMS.Web.Mvc.IO.Model;

namespace EVVEVAN.WCMS.Web.Mvc.IO {
    public class PartialRawXmlService : IPartialRawXmlService {
        readonly IArticleColliderLogService _articleColliderLogService;
        readonly IJsonStreamProvider _streamProvider;

        public PartialRawXmlService(IArticleColliderLogService articleColliderLogService) {
            _articleColliderLogService = articleColliderLogService;
            _streamProvider = new HttpJsonStreamProvider();
        }

        public string GetRawXmlBody(Uri cmsResourceUri) {

            // Starting from an empty collection makes ToString produce just "getdata=rawxml", and
            // the resource's own query is replaced, not merged.
            var qs = HttpUtility.ParseQueryString("");
            qs["getdata"] = "rawxml";

            //remove any port to ensure coverage with localhost rewriting (since localhost rewriting removes the port)
            var builder = new UriBuilder(cmsResourceUri){ Query = qs.ToString(), Port = -1 };

            var sw = new Stopwatch();
            // Timing covers both the fetch and the XML parse, since the load happens inside the
            // measured block.
            sw.Start();
            XDocument xml;
            using (var stream = _streamProvider.GetStream(builder.ToString())) {
                xml = XDocument.Load(stream);
            }
            sw.Stop();
            Debug.WriteLine("Loaded " + builder + " in " + sw.ElapsedMilliseconds);
            // Elapsed milliseconds are cast to int for the event. It is logged only after a
            // successful load, so a failed fetch or parse propagates without a timing entry.
            _articleColliderLogService.LogTemporalEvent(new TemporalEvent() { Name = "RAWXML_BODY", Description = builder.ToString(), Duration = (int)sw.ElapsedMilliseconds});
            return xml.ToString();
        }

        public RawXmlCommonNodes GetRawXmlCommonNodes(CmsArticleFamilyUrl articleFamilyUrl) {
            var qs = HttpUtility.ParseQueryString("");
            qs["getdata"] = "rawxml";

            //remove any port to ensure coverage with localhost rewriting (since localhost rewriting removes the port)
            var builder = new UriBuilder(articleFamilyUrl.CmsResourceUri) { Query = qs.ToString(), Port = -1 };

            var sw = new Stopwatch();
            sw.Start();
            XDocument xml;
            using (var stream = _streamProvider.GetStream(builder.ToString())) {
                xml = XDocument.Load(stream);
            }
            sw.Stop();
            Debug.WriteLine("Loaded " + builder + " in " + sw.ElapsedMilliseconds);

            _articleColliderLogService.LogTemporalEvent(new TemporalEvent() { Name = "RAWXML_AGENTS", Description = builder.ToString(), Duration = (int)sw.ElapsedMilliseconds });

            // Single throws unless exactly one PostingContent element exists anywhere in the
            // document.
            XElement posting = xml.Descendants("PostingContent").Single();

            XElement xmlRight = posting.Element("XmlRight");
            XElement xmlContentBottom = posting.Element("XmlContentBottom");

            // Missing children become empty strings, which the holder's Get later turns into null
            // instead of parsing.
            var result = new RawXmlCommonNodes {
                                                   XmlRight = xmlRight != null ? xmlRight.ToString() : string.Empty,
                                                   XmlContentBottom = xmlContentBottom != null ? xmlContentBottom.ToString() : string.Empty
                                               };
            return result;
        }
    }
}

/*
 * Holds two XML fragments as strings and parses one on demand, chosen by a selector.
 */
using System;
using System.Xml.Linq;

namespace EVVEVAN.WCMS.Web.Mvc.IO.Model {
    public class RawXmlCommonNodes {
        public string XmlRight { get; set; }
        public string XmlContentBottom { get; set; }
        public XElement Get(Func<RawXmlCommonNodes, string> selector) {
            var value = selector(this);
            // An empty or null fragment yields null instead of a parse error.
            if (string.IsNullOrEmpty(value)) return null;
            return XElement.Parse(value);
        }
    }
}

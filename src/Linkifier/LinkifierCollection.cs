/*
 * Maps keywords to linkifier types, reading each type's keyword from its LinkifierKeyword
 * attribute at registration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace EVVEVAN.WCMS.Web.Mvc.Linkifier {
    public class LinkifierCollection {
        internal IDictionary<string, Type> Linkifiers = new Dictionary<string, Type>();

        public void RegisterLinkifier<T>() where T : ILinkifier {
            Type linkifierType = typeof(T);
            // Inherited attributes are not searched, so the attribute must sit on T itself; a
            // missing one throws.
            object linkifierKeywordAttrib = linkifierType.GetCustomAttributes(typeof(LinkifierKeywordAttribute), false).SingleOrDefault();
            if (linkifierKeywordAttrib == null) {
                throw new ArgumentException("No LinkifierKeyword specified for type");    
            }
            var attrib = linkifierKeywordAttrib as LinkifierKeywordAttribute;
            // Keywords compare with the default case-sensitive comparer, so "Map" and "map"
            // register separately.
            if (Linkifiers.ContainsKey(attrib.Keyword)) {
                throw new ArgumentException("Linkifier already registered");
            }
            Linkifiers[attrib.Keyword] = linkifierType;
        }
    }
}

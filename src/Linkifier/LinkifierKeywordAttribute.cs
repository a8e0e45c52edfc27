/*
 * Class attribute naming the keyword under which the linkifier collection registers the marked
 * linkifier type.
 */
using System;

namespace EVVEVAN.WCMS.Web.Mvc.Linkifier {
    [AttributeUsage(AttributeTargets.Class)]
    public class LinkifierKeywordAttribute : Attribute {
        public string Keyword { get; private set; }
        public LinkifierKeywordAttribute(string keyword) {
            Keyword = keyword;
        }
    }
}

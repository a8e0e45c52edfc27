/*
 * Section patterns, each a list of path segments matched against resource paths.
 */
using System.Collections.Generic;

namespace EVVEVAN.WCMS.Web.Mvc
{
    public class MetaSectionCollection
    {
        public readonly IList<IList<string>> Sections = new List<IList<string>>();
    }
}

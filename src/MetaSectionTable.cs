/*
 * Resolves a resource URI to its section path by matching the URI's lowercased path segments
 * against registered section patterns, choosing the longest match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace EVVEVAN.WCMS.Web.Mvc
{
    public static class MetaSectionTable {
        public static MetaSectionCollection MetaSections = new MetaSectionCollection();
        public static string FindSection(Uri cmsResourceUri)
        {
            IEnumerable<string> path = cmsResourceUri.PathAndQuery.Split("?".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).First().Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries)
                .Select(a => a.ToLower());
            // A pattern matches when it equals that many leading segments under the wildcard
            // comparer: [news] and [news,sport] both fit /news/sport/x, and the longer wins.
            IList<string> section = (from a in MetaSections.Sections
                                     where a.SequenceEqual(path.Take(a.Count()), new WildCardEqualityComparer())
                                     orderby a.Count() descending
                                     select a).FirstOrDefault();

            if (section == null)
            {
                throw new Exception("A section could not be determined for the cms path: " + cmsResourceUri);
            }

            IEnumerable<string> familyPath = path.Take(section.Count);
            // Built from the URI's own segments, so wildcard positions keep the actual values,
            // e.g. "/news/sport".
            return "/" + string.Join("/", familyPath);
        }
    }
}

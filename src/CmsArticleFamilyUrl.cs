/*
 * Keys an article or front page by its section family. The resource URI is mapped through the
 * meta-section table to its section path, and only that path plus the front-page flag drive
 * equality and hashing, so different articles in one section compare equal.
 */
using System;
using System.Linq;

namespace EVVEVAN.WCMS.Web.Mvc
{
    public class CmsArticleFamilyUrl
    {
        readonly bool _isFrontPage;
        public Uri CmsResourceUri;
        readonly string _familyUrl;

        public CmsArticleFamilyUrl(Uri cmsResourceUri, bool isFrontPage) {
            CmsResourceUri = cmsResourceUri;
            // The lowercased path with the query cut off, checked only to reject an empty path.
            var path = cmsResourceUri.PathAndQuery.Split("?".ToCharArray()).First().ToLower();
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("path cannot be null or empty", "cmsResourceUri");

            _isFrontPage = isFrontPage;

            _familyUrl = MetaSectionTable.FindSection(cmsResourceUri);
        }
        public override string ToString() {
            // Includes the host, e.g. "article:example.org/news", although Equals ignores the
            // host.
            return (_isFrontPage ? "frontpage" : "article") + ":" + CmsResourceUri.Host + _familyUrl;
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((CmsArticleFamilyUrl)obj);
        }

        protected bool Equals(CmsArticleFamilyUrl other) {
            return _isFrontPage.Equals(other._isFrontPage) && string.Equals(_familyUrl, other._familyUrl);
        }

        public override int GetHashCode() {
            unchecked {
                return (_isFrontPage.GetHashCode()*397) ^ (_familyUrl != null ? _familyUrl.GetHashCode() : 0);
            }
        }
    }
}

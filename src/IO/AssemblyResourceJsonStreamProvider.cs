/*
 * Supplies JSON samples embedded as manifest resources in an assembly. Each is returned as an
 * in-memory copy, so the caller can read and rewind it after the resource stream is closed.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using EVVEVAN.WCMS.Web.Mvc.IO.Contract;

namespace EVVEVAN.WCMS.Web.Mvc.IO
{
    public class AssemblyResourceJsonStreamProvider : IJsonStreamProvider
    {
        private readonly Assembly _sampleAssembly;

        public AssemblyResourceJsonStreamProvider(Assembly containingAssembly)
        {
            _sampleAssembly = containingAssembly;
        }
        public Stream GetStream(string sampleName)
        {
            // Resource names must match exactly and case-sensitively, e.g.
            // "Site.Samples.front.json". An unknown name gives ArgumentException rather than a
            // null stream.
            if (!_sampleAssembly.GetManifestResourceNames().Any(a => a == sampleName ))
            {
                throw new ArgumentException("Could not locate sample [" + sampleName + "]", "sampleName");
            }

            using (var stream = _sampleAssembly.GetManifestResourceStream(sampleName))
            {
                var memStream = new MemoryStream();
                // Copies in 2048-byte chunks until Read returns 0; the last, empty write adds
                // nothing.
                byte[] buffer = new byte[0x800];
                int count = 0;
                do
                {
                    count = stream.Read(buffer, 0, buffer.Length);
                    memStream.Write(buffer, 0, count);
                }
                while (count != 0);

                // Rewinds the copy so readers start at the first byte; disposing it is left to the
                // caller.
                memStream.Position = 0L;

                return memStream;
            }
        }
    }
}

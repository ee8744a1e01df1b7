/*
 * Mutable holder for one cache validation pass: the content manifest, a string-keyed integer map,
 * a failed-deletion counter, a base path length and two validation flags.
 */
using System.Collections.Generic;
using EvviNo.Hub.SfdAgent.Schemas;

namespace EvviNo.Hub.SfdAgent.Deployment.Cache
{
    public class CacheValidationContext
    {
        public CacheValidationContext()
        {
            ValidFilesInDirMap = new Dictionary<string, int>();
        }

        public ContentManifest ContentManifest { get; set; }
        /// <summary>
        /// Created once in the constructor and getter-only, so it is never null and is filled in
        /// place.
        /// </summary>
        public IDictionary<string, int> ValidFilesInDirMap { get; }
        public int FailedDeletions { get; set; }
        public int BasePathLength { get; set; }
        public bool ValidateSize { get; set; }
        public bool ValidateSHA256 { get; set; }
    }
}

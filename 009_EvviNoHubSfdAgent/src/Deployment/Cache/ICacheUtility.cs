/*
 * Contract for managing per-manifest content caches keyed by a content manifest Guid: creating,
 * sanitizing, transforming, sizing, locating and removing them, plus delta lookups and access to
 * the cache root. Most members report success as a bool and return their data through out
 * parameters, so callers must check the result before using the out values.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;
using System.Threading.Tasks;
using EvviNo.Hub.SfdAgent.Schemas;

namespace EvviNo.Hub.SfdAgent.Deployment.Cache
{
    public interface ICacheUtility
    {
        Task<bool> SanitizeCacheAsync(Guid cmId, bool validateContent);

        Task<bool> TransformCacheAsync(Guid cmId);

        Task<long> GetCacheSizeAsync(Guid cmId);

        bool RemoveCache(Guid cmId);

        bool GetCache(Guid cmId, out string path);
        
        bool GetDeltaCache(Guid cmId, out IEnumerable<ContentManifestContent> deltaContents);

        bool GetDeltaCache(Guid cmId, ContentManifestContentTypes contetTypes, out IEnumerable<ContentManifestContent> deltaContents);

        bool CreateCache(Guid cmId, SecurityIdentifier sid, out bool created);

        bool CreateCacheRoot(out string cacheRoot, out bool created);

        bool UnzipFile(string fileName);

        bool GetCacheRoot(bool create, out string cacheRoot);

        void DeleteExtractedContentsFromCache(Guid cmId);

        bool SetBasicPermissionsForCache(Guid cmId);
    }
}

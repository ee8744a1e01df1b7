/*
 * Decides whether root-of-trust checks apply, both in general and for one resource type, and keeps
 * an in-memory cache of signing keys with an expiry. The general check needs the client feature
 * flag and then the server feature flag. The per-type check also needs the
 * "ResourceSigningEnabled" setting and the provider's acceptance of the type's signed-resource
 * name. Any exception during these checks yields false. Cache writes and reads share one lock, the
 * cache holds its own array, and each read returns a copy, so callers cannot change what is
 * cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.FeatureHelper;
using LanvaRen.UEM.DeviceSampling.Models;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using Core.Business;
using Core.Provider;
using EvviNo.Hub.HubApi;

namespace EvviNo.Hub.Win32Agent.Business.RootOfTrust
{
    public class RootOfTrustHelper : IRootOfTrustHelper
    {
        private readonly IFeatureHelper featureHelper;
        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly ILogger<RootOfTrustHelper> logger;
        /// <summary>
        /// Left at its default until the first CacheSecurityKeys call. While the key array is
        /// empty, reads report a miss before this value is looked at.
        /// </summary>
        private DateTimeOffset cachedKeysExpiryUtcTimeStamp;
        private SecurityKey[] cachedSecurityKeys = Array.Empty<SecurityKey>();
        private readonly object tokenCacheLock = new object();

        public RootOfTrustHelper (IFeatureHelper featureHelper, IAgentSettingsProvider agentSettingsProvider,
            ILogger<RootOfTrustHelper> logger)
        {
            this.featureHelper = featureHelper;
            this.agentSettingsProvider = agentSettingsProvider;
            this.logger = logger;
        }

        public async Task<bool> IsRootOfTrustEnabledAsync()
        {
            try
            {
                
                // The client flag is checked first, so the server flag is never queried while the
                // client flag is off.
                if (!await featureHelper.IsFeatureEnabledAsync("RootOfTrustHub").ConfigureAwait(false))
                {
                    logger.LogInformation("Root of Trust Hub client feature flag is disabled.");
                    return false;
                }

                if (!await agentSettingsProvider.IsServerFeatureEnabledAsync("RootOfTrustFeatureFlag").ConfigureAwait(false))
                {
                    logger.LogInformation("Root of Trust Hub server feature flag is disabled.");
                    return false;
                }

                return true;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "An error occurred while checking if Root of Trust is enabled.");
                return false;
            }
        }

        public async Task<bool> IsRootOfTrustEnabledAsync(EntityResourceType resourceType)
        {
            try
            {
                if (!await IsRootOfTrustEnabledAsync().ConfigureAwait(false))
                {
                    return false;
                }

                if (!await agentSettingsProvider.GetSettingAsync("ResourceSigningEnabled", false).ConfigureAwait(false))
                {
                    logger.LogInformation("Resource signing is disabled.");
                    return false;
                }

                // Unmapped resource types throw NotSupportedException, which the first catch below
                // turns into false.
                var signingResourceType = GetSigningSignedResourceType(resourceType);
                return await agentSettingsProvider.IsValidSignedResourceTypeAsync(signingResourceType).ConfigureAwait(false);
            }
            catch (NotSupportedException exception)
            {
                logger.LogError(exception, "Unsupported resource type.");
                return false;
            }
            catch (Exception exception)
            {
                logger.LogError(exception, "An error occurred while checking if Root of Trust is enabled.");
                return false;
            }

        }

        public void CacheSecurityKeys(IReadOnlyList<SecurityKey> securityKeys, DateTimeOffset expiryUtcTimeStamp)
        {
            SecurityKey[] securityKeysToCache;

            // Null and empty lists are both stored as an empty array, and TryGetCachedTokens
            // reports that as a miss.
            if (securityKeys == null || securityKeys.Count == 0)
            {
                securityKeysToCache = Array.Empty<SecurityKey>();
            }
            else
            {
                // The keys are copied into a fresh array, so later changes to the caller's list do
                // not reach the cache.
                securityKeysToCache = new SecurityKey[securityKeys.Count];
                for (int index = 0; index < securityKeys.Count; index++)
                {
                    securityKeysToCache[index] = securityKeys[index];
                }
            }

            // Only the swap happens under the lock. Both fields change together, so a reader never
            // sees new keys paired with an old expiry.
            lock (tokenCacheLock)
            {
                cachedSecurityKeys = securityKeysToCache;
                cachedKeysExpiryUtcTimeStamp = expiryUtcTimeStamp;
            }
        }

        public bool TryGetCachedTokens(out IReadOnlyList<SecurityKey> cachedTokens)
        {
            lock (tokenCacheLock)
            {
                if (cachedSecurityKeys.Length == 0)
                {
                    cachedTokens = Array.Empty<SecurityKey>();
                    return false;
                }

                // Uses >=, so an expiry equal to now already counts as expired; a TTL of 0
                // therefore never produces a hit.
                if (DateTimeOffset.UtcNow >= cachedKeysExpiryUtcTimeStamp)
                {
                    cachedTokens = Array.Empty<SecurityKey>();
                    return false;
                }

                // Returns a copy so that a caller cannot modify the cached array.
                cachedTokens = cachedSecurityKeys.ToArray();
                return true;
            }
        }

        /// <summary>
        /// Converts the entity type to the serialized member value of the matching signed-resource
        /// type, which is the string the settings provider validates. Any type without a match
        /// throws NotSupportedException.
        /// </summary>
        private static string GetSigningSignedResourceType(EntityResourceType resourceType)
        {
            return resourceType switch
            {
                EntityResourceType.Application => EnumExtensions.GetEnumMemberValue(ResourceSigningSignedResourceType.Application),
                EntityResourceType.Profile => EnumExtensions.GetEnumMemberValue(ResourceSigningSignedResourceType.Profile),
                EntityResourceType.Script => EnumExtensions.GetEnumMemberValue(ResourceSigningSignedResourceType.Script),
                EntityResourceType.Sensor => EnumExtensions.GetEnumMemberValue(ResourceSigningSignedResourceType.Sensor),
                EntityResourceType.Baseline => EnumExtensions.GetEnumMemberValue(ResourceSigningSignedResourceType.Baseline),
                _ => throw new NotSupportedException($"Resource type {resourceType} is not supported for signing."),
            };
        }
    }
}

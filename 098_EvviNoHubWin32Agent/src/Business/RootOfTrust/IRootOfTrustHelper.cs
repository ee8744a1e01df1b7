using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;
using EvviNo.Hub.HubApi;

namespace EvviNo.Hub.Win32Agent.Business.RootOfTrust
{
    public interface IRootOfTrustHelper
    {
        Task<bool> IsRootOfTrustEnabledAsync();

        Task<bool> IsRootOfTrustEnabledAsync(EntityResourceType resourceType);

        void CacheSecurityKeys(IReadOnlyList<SecurityKey> securityKeys, DateTimeOffset expiryUtcTimeStamp);

        bool TryGetCachedTokens(out IReadOnlyList<SecurityKey> cachedTokens);
    }
}

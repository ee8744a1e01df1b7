/*
 * Turns a P2P BranchCache profile payload into a P2PBranchCacheProfileEntity with a mode, cache
 * age, cache disk share and hosted cache server list. ParseXml gets a settings dictionary from the
 * injected IParserHelper and passes it to GetProfileEntityFromDictionary; any exception is logged
 * with the characteristic's Uuid and rethrown. Mode is the only required setting, and the numeric
 * ones fall back to -1 when absent or not integers.
 */
namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Parsers
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
    using VELVEREN.Win32.Agent.Entity.Profiles;

    public class P2PBranchCacheProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;

        private readonly ILogger<P2PBranchCacheProfileParser> logger;

        public P2PBranchCacheProfileParser(IParserHelper parserHelper, ILogger<P2PBranchCacheProfileParser> logger)
        {
            this.parserHelper = parserHelper;
            this.logger = logger;
        }

        public BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> p2pBranchCacheCommandSettings)
        {
            var profileCommand = new P2PBranchCacheProfileEntity();

            // Mode
            if (p2pBranchCacheCommandSettings.TryGetValue("Mode", out string modeString) &&
                int.TryParse(modeString, out int mode))
            {
                profileCommand.Mode = (BranchCacheMode)mode;
            }
            else
            {
                throw new ArgumentException("P2P BranchCache parameter 'Mode' cannot be null or empty");
            }

            // CacheAgeDays
            if (p2pBranchCacheCommandSettings.TryGetValue("CacheAgeDays", out string cacheAgeDays) &&
                int.TryParse(cacheAgeDays, out int cacheAgeDaysInt))
            {
                profileCommand.CacheAgeDays = cacheAgeDaysInt;
            }
            else
            {
                // -1 marks a cache age that was missing or not an integer, e.g. "30" gives 30 but
                // "thirty" gives -1.
                profileCommand.CacheAgeDays = -1;
            }

            // CacheDiskSpacePercent
            if (p2pBranchCacheCommandSettings.TryGetValue("CacheDiskSpacePercent", out string cacheDiskSpacePercent) &&
                int.TryParse(cacheDiskSpacePercent, out int cacheDiskSpacePercentInt))
            {
                profileCommand.CacheDiskSpacePercent = cacheDiskSpacePercentInt;
            }
            else
            {
                // Same -1 marker as the cache age when the percentage is missing or not an
                // integer.
                profileCommand.CacheDiskSpacePercent = -1;
            }

            // HostedCacheServersList
            if (p2pBranchCacheCommandSettings.TryGetValue("HostedCacheServersList", out string hostedCacheServers))
            {
                // Servers are separated by '|', e.g. "srv1|srv2" yields two entries; an empty
                // string yields one empty entry, and a missing key leaves the property at the
                // entity's default.
                profileCommand.HostedCacheServersList = hostedCacheServers.Split('|');
            }

            return profileCommand;
        }

        /// <summary>
        /// Parses the xml.
        /// </summary>
        /// <param name="characteristic">The characteristics.</param>
        /// <returns></returns>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            try
            {
                var p2pBranchCacheSettings = parserHelper.GetProfileSettings(characteristic.Payload);
                return GetProfileEntityFromDictionary(p2pBranchCacheSettings);
            }
            catch (Exception e)
            {
                // The Uuid is logged to identify the failing characteristic before the exception
                // is rethrown.
                logger.LogError(e, "Unable to parse P2P BranchCache profile. UUID: {Uuid}", characteristic.Uuid);
                throw;
            }
        }
    }
}

/*
 * Maps a firewall profile payload onto a FirewallProfileEntity holding raw string settings for
 * private and public networks. ParseXml gets a key/value dictionary from the injected
 * IParserHelper and logs and rethrows any failure. GetProfileEntityFromDictionary then copies nine
 * settings from it, logging but not rethrowing copy errors, so a partly filled entity can still be
 * returned.
 */
namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Parsers
{
    using System;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
    using VELVEREN.Win32.Agent.Entity.Profiles;

    /// <summary> 
    /// Firewall profile parser.
    /// </summary> 
    public class FirewallProfileParser : IProfileParser
    {
        private readonly IParserHelper parserHelper;

        private readonly ILogger<FirewallProfileParser> logger;

        public FirewallProfileParser(IParserHelper parserHelper, ILogger<FirewallProfileParser> logger)
        {
            this.parserHelper = parserHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Parses the xml.
        /// </summary>
        /// <param name="characteristic">The command setting.</param>
        /// <returns></returns>
        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            try
            {
                var profileSettings = this.parserHelper.GetProfileSettings(characteristic.Payload);
                return this.GetProfileEntityFromDictionary(profileSettings);
            }
            catch (Exception e)
            {
                this.logger.LogError(e, "Unable to parse Firewall profile.");
                throw;
            }
        }

        public BaseProfileEntity GetProfileEntityFromDictionary(
            System.Collections.Generic.IDictionary<string, string> dictionary)
        {
            var firewall = new FirewallProfileEntity();
            try
            {
                // The out variable declared here is reused for every key; a missing key sets it to
                // null, so the matching property becomes null.
                dictionary.TryGetValue("UseWindowsRecommendedSettings", out string value);
                firewall.UseWindowsRecommendedSettings = value;
                dictionary.TryGetValue("EnableFirewallForPrivateNetwork", out value);
                firewall.EnableFirewallForPrivateNetwork = value;
                dictionary.TryGetValue("EnableFirewallForPublicNetwork", out value);
                firewall.EnableFirewallForPublicNetwork = value;
                // The private-network notification setting accepts two key spellings: the
                // NotifyUser... key is tried first, and the NotifyWhen... key is read only if that
                // one is absent. If both are present the first wins, and if neither is, the
                // property is null.
                if (!dictionary.TryGetValue("NotifyUserWhenFirewallBlocksNewAppForPrivateNetwork", out value))
                {
                    dictionary.TryGetValue("NotifyWhenFirewallBlocksNewAppForPrivateNetwork", out value);
                }
                firewall.NotifyUserWhenFirewallBlocksNewAppForPrivateNetwork = value;
                // The public-network notification setting has only this one key, with no alternate
                // spelling.
                dictionary.TryGetValue("NotifyUserWhenFirewallBlocksNewAppForPublicNetwork", out value);
                firewall.NotifyUserWhenFirewallBlocksNewAppForPublicNetwork = value;
                dictionary.TryGetValue("BlockAllConnectionsToAllAppsForPrivateNetwork", out value);
                firewall.BlockAllConnectionsToAllAppsForPrivateNetwork = value;
                dictionary.TryGetValue("BlockAllConnectionsToAllAppsForPublicNetwork", out value);
                firewall.BlockAllConnectionsToAllAppsForPublicNetwork = value;
                dictionary.TryGetValue("BlockConnectionsNotInAllowedListForPrivateNetwork", out value);
                firewall.BlockConnectionsNotInAllowedListForPrivateNetwork = value;
                dictionary.TryGetValue("BlockConnectionsNotInAllowedListForPublicNetwork", out value);
                firewall.BlockConnectionsNotInAllowedListForPublicNetwork = value;
            }
            catch (Exception exception)
            {
                // Logged without rethrowing, so ParseXml returns the entity even if copying
                // stopped partway.
                this.logger.LogError(exception, "Unable to fetch Firewall profile.");
            }

            return firewall;
        }
    }
}

/*
 * Holds format templates for SyncML Delete commands that remove VPN profiles.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant
{
    public static class VpnPayloadConstants
    {
        /// <summary>
        /// {1} and {2} sit inside %22-encoded quotes; %3D encodes the equals sign.
        /// </summary>
        public const string CommandToRemoveVpnProfile = @"<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./cimv2/MSFT_VpnConnection/MSFT_VpnConnection.Name%3D%22{1}%22,AllUserConnection=%22{2}%22</LocURI></Target></Item></Delete>";
        public const string CommandToRemoveVpnV2Profile = @"<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./{1}/Vendor/MSFT/VPNv2/{2}</LocURI></Target></Item></Delete>";
    }
}

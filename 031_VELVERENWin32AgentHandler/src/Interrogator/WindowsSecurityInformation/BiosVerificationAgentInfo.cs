/*
 * Locates the external BIOS verification executable. It asks the helper for the install folder of
 * two installed-software identifiers, preferring the production one and falling back to the
 * development one. Instances are created only through GetInfo and report whether a folder was
 * found, together with the full executable path.
 */
using VELVEREN.Win32.Utilities.GenericHelper;
using System.IO;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation;

/// <summary>
/// This class is used to get the Dell BIOS verification agent path.
/// </summary>
internal class BiosVerificationAgentInfo {
    /// <summary>
    /// Each identifier is paired with its own executable name below; the production pair is checked
    /// first.
    /// </summary>
    private const string DELL_BV_PATH_GUID = "{0B0C1830-AEDB-481E-A54A-E473DE7DD2A3}";
    private const string DELL_BV_DEV_PATH_GUID = "{ABA4A047-863B-4CE0-8643-D6E4EF4ED6CA}";
    private const string DellBiosAttestationExecutableProd = "Dell.TrustedDevice.Service.Console.exe";
    private const string DellBiosAttestationExecutableDev = "Dell.SecurityCenter.Agent.Console.exe";

    private BiosVerificationAgentInfo() {
    }

    public bool Found {
        get;
        set;
    }

    public string BiosVerificationAgentPath {
        get;
        set;
    }

    /// <summary>
    /// When neither lookup returns a non-blank folder, Found is false and the path is an empty
    /// string. A found folder is combined with the matching executable name without checking that
    /// the file exists.
    /// </summary>
    public static BiosVerificationAgentInfo GetInfo(IHelper helper) {
        var found = false;
        var exePath = string.Empty;

        // Get the BIOS Verification Agent path via helper
        var biosVerificationAgentProdPath = helper.GetPathOfInstalledSoftware(DELL_BV_PATH_GUID);
        if (!string.IsNullOrWhiteSpace(biosVerificationAgentProdPath))
        {
            found = true;
            exePath = Path.Combine(biosVerificationAgentProdPath, DellBiosAttestationExecutableProd);
        }
        else
        {
            var biosVerificationAgentDevPath = helper.GetPathOfInstalledSoftware(DELL_BV_DEV_PATH_GUID);
            if (!string.IsNullOrWhiteSpace(biosVerificationAgentDevPath))
            {
                found = true;
                exePath = Path.Combine(biosVerificationAgentDevPath, DellBiosAttestationExecutableDev);
            }
        }

        return new BiosVerificationAgentInfo
        {
            Found = found,
            BiosVerificationAgentPath = exePath,
        };
    }
}

/*
 * Reports whether Dell Data Protection encryption is active through IsDdpeEnabled;
 * PrepareSamplesAsync builds no sample and completes with null. The State value under the Dell
 * Data Protection key decides on its own when present. Otherwise the CmgShield service must exist,
 * and its running state, the Winlogon DCID value and the file-and-folder encryption flag are
 * combined into one status. Exceptions are logged and give Na.
 */
using VELVEREN.Win32.AgentHandler.Common;
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Sample;
using System.ServiceProcess;
using VELVEREN.Win32.AgentHandler.Interrogator;

namespace VELVEREN.Win32.AgentHandler.Interrogator;

public class DellDdpeSample : IDellDdpeSample
{
    private static readonly string DDPE_REG_KEY = "Software\\Dell\\Dell Data Protection";
    private static readonly string DDPE_REG_VALUE_NAME = "State";
    private static readonly string SERVICE_NAME = "CmgShield";
    private static readonly string CMG_SHIELD_VALUE_NAME = "DCID";
    private static readonly string CMG_SHIELD_REG_KEY =
        "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Winlogon\\CMGShield\\";
    private static readonly string FILE_FOLDER_REG_KEY = "SOFTWARE\\Credant\\CMGShield\\";
    private static readonly string FILE_FOLDER_VALUE_NAME = "FileFolderEncryptionActivated";
    private readonly IRegistryHelper registryHelper;
    private readonly ILogger<DellDdpeSample> logger;

    public object SampleObject { get; set; }

    public DellDdpeSample(IRegistryHelper registryHelper, ILogger<DellDdpeSample> logger)
    {
        this.registryHelper = registryHelper;
        this.logger = logger;
    }

    public Task<SampleMessageEntity> PrepareSamplesAsync()
    {
        return Task.FromResult((SampleMessageEntity)null);
    }

    public DellDdpeStatus IsDdpeEnabled()
    {
        try
        {
            string isDdpeEnabled = registryHelper.GetValueFromRegistry(DDPE_REG_KEY, DDPE_REG_VALUE_NAME);
            // Any non-null State value, even an unexpected one, ends the check here; the service
            // and the other registry values are consulted only when State is absent.
            if (isDdpeEnabled != null)
            {
                return GetDellDdpeStatus(isDdpeEnabled);
            }

            // Without the CmgShield service, Na is returned before a ServiceController is created
            // or any further registry values are read.
            ServiceController[] services = ServiceController.GetServices();
            if (services.FirstOrDefault(s => s.ServiceName == SERVICE_NAME) == null)
            {
                return DellDdpeStatus.Na;
            }

            using (ServiceController sc = new ServiceController(SERVICE_NAME))
            {
                DellDdpeStatus xServiceStatus = GetxServiceStatus(sc);
                DellDdpeStatus yShieldStatus = GetyShieldStatus();
                DellDdpeStatus zFileFolderEncryptionStatus = GetZFileFolderEncryptionStatus();

                // Precedence: any Invalid wins, then a Disabled file-folder flag, then all three
                // Enabled. Only the file-folder check can return Disabled, so a running service, a
                // valid DCID and a flag of "0" give Disabled. The service and DCID checks give
                // only Enabled or Invalid, so past the first two tests all three are Enabled and
                // the last test returns.
                if (xServiceStatus == DellDdpeStatus.Invalid || yShieldStatus == DellDdpeStatus.Invalid ||
                    zFileFolderEncryptionStatus == DellDdpeStatus.Invalid)
                {
                    return DellDdpeStatus.Invalid;
                }

                if (zFileFolderEncryptionStatus == DellDdpeStatus.Disabled)
                {
                    return DellDdpeStatus.Disabled;
                }

                if (xServiceStatus == DellDdpeStatus.Enabled && yShieldStatus == DellDdpeStatus.Enabled &&
                    zFileFolderEncryptionStatus == DellDdpeStatus.Enabled)
                {
                    return DellDdpeStatus.Enabled;
                }
            }
        }
        catch (Exception e)
        {
            logger.LogError(e, "IsDdpeEnabled");
        }

        // Reached only after an exception has been caught and logged.
        return DellDdpeStatus.Na;
    }

    private DellDdpeStatus GetZFileFolderEncryptionStatus()
    {
        DellDdpeStatus status;
        // "1" means Enabled and "0" means Disabled; a missing value or anything else, e.g. "2", is
        // Invalid.
        string fileEnabled = registryHelper.GetValueFromRegistry(FILE_FOLDER_REG_KEY, FILE_FOLDER_VALUE_NAME);
        if (fileEnabled == null)
        {
            logger.LogDebug("DDPE Disabled. File and Folder Encryption value has no value set.");
            status = DellDdpeStatus.Invalid;
        }
        else if (fileEnabled.Equals("1", StringComparison.OrdinalIgnoreCase))
        {
            status = DellDdpeStatus.Enabled;
        }
        else if (fileEnabled.Equals("0", StringComparison.OrdinalIgnoreCase))
        {
            status = DellDdpeStatus.Disabled;
        }
        else
        {
            status = DellDdpeStatus.Invalid;
        }

        return status;
    }

    private DellDdpeStatus GetyShieldStatus()
    {
        DellDdpeStatus status;
        // Only the length of DCID is checked: exactly 8 characters, e.g. "ABCD1234", counts as
        // Enabled, while a missing value or any other length is Invalid.
        string dcid = registryHelper.GetValueFromRegistry(CMG_SHIELD_REG_KEY, CMG_SHIELD_VALUE_NAME);
        if (dcid == null)
        {
            logger.LogDebug("DDPE unknown. DCID does not exist");
            status = DellDdpeStatus.Invalid;
        }
        else if (dcid.Length != 8)
        {
            logger.LogDebug("DDPE Disabled. DCID value invalid.");
            status = DellDdpeStatus.Invalid;
        }
        else
        {
            status = DellDdpeStatus.Enabled;
        }

        return status;
    }

    private DellDdpeStatus GetxServiceStatus(ServiceController sc)
    {
        DellDdpeStatus status;
        // Any state other than Running, including start pending, stop pending and paused, counts
        // as Invalid rather than Disabled.
        if (sc.Status !=
#pragma warning disable CA1416
            ServiceControllerStatus.Running)
#pragma warning restore CA1416
        {
            logger.LogDebug("DDPE Disabled. CmgShield Service is not running.");
            status = DellDdpeStatus.Invalid;
        }
        else
        {
            status = DellDdpeStatus.Enabled;
        }

        return status;
    }

    private DellDdpeStatus GetDellDdpeStatus(string isDdpeEnabled)
    {
        // Same mapping as the file-folder flag, except that a missing value never arrives here
        // because the caller handles null.
        if (isDdpeEnabled.Equals("1", StringComparison.OrdinalIgnoreCase))
        {
            logger.LogDebug("DDPE Enabled. From DDPE key");
            return DellDdpeStatus.Enabled;
        }

        if (isDdpeEnabled.Equals("0", StringComparison.OrdinalIgnoreCase))
        {
            logger.LogDebug("DDPE Disabled. From DDPE key");
            return DellDdpeStatus.Disabled;
        }

        logger.LogDebug("DDPE Invalid. From DDPE key");
        return DellDdpeStatus.Invalid;
    }

    
}

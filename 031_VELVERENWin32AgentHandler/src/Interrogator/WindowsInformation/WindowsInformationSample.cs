/*
 * Builds one Windows device report and posts it through the collection sender, but only after
 * three gates pass: a feature flag, the agent behaviour and a minimum server version.
 * SendSampleAsync fetches the mobile broadband interfaces and the network interfaces once and
 * shares them between the builders. The builders read the registry, device information providers
 * and OS network and power APIs, and each returns model objects that are added to a single
 * InterrogatorCollection. Failures inside a single broadband interface are logged and skipped. Any
 * other exception, including one thrown while the lazy network queries are enumerated, ends in the
 * outer catch and a false result.
 */
using LanvaRen.UEM.DeviceSampling.Models;
using LanvaRen.UEM.DeviceSampling.Models.V2;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DeviceDetails;
using VELVEREN.Win32.AgentHandler.Interrogator.Sender;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.Cellular;
using VELVEREN.Win32.Utilities.DeviceInformationProvider;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.NetworkHelper;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Samples;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using MbnApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using EvviNo.Hub.Device.Management.Models;

namespace VELVEREN.Win32.AgentHandler.Interrogator.WindowsInformation
{
    /// <summary>
    /// Defines an interrogator sample that gathers general information for the Windows device.
    /// </summary>
    public class WindowsInformationSample : ISample
    {
        private readonly IRegistryManager registryManager;
        private readonly IInterrogatorCollectionSender sender;
        private readonly IDeviceInformationProvider deviceInformationProvider;
        private readonly INetworkHelper networkHelper;
        private readonly IDeviceInformationHelper deviceInformationHelper;
        private readonly IUnifiedHandler unifiedHandler;
        /// <summary>
        /// Read only through GetBroadbandInterfaces, whose result may be null or empty; every
        /// caller guards for both.
        /// </summary>
        private readonly IManageMbn mbnManager;
        private readonly IFeatureHelper featureHelper;
        private readonly IHelper helper;
        private readonly ILogger<WindowsInformationSample> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="WindowsInformationSample"/> class.
        /// </summary>
        /// <param name="registryManager">The registry manager.</param>
        /// <param name="sender">The interrogator sender.</param>
        /// <param name="deviceInformationProvider">The device information provider.</param>
        /// <param name="networkHelper">The network helper.</param>
        /// <param name="deviceInformationHelper">The device information helper.</param>
        /// <param name="unifiedHandler">The unified handler.</param>
        /// <param name="mbnManager">The mobile broadband manager</param>
        /// <param name="featureHelper">The FeatureHelper instance..</param>
        /// <param name="helper">The helper.</param>
        /// <param name="logger">The logger.</param>
        public WindowsInformationSample(
            IRegistryManager registryManager,
            IInterrogatorCollectionSender sender,
            IDeviceInformationProvider deviceInformationProvider,
            INetworkHelper networkHelper,
            IDeviceInformationHelper deviceInformationHelper,
            IUnifiedHandler unifiedHandler,
            IManageMbn mbnManager,
            IFeatureHelper featureHelper,
            IHelper helper,
            ILogger<WindowsInformationSample> logger)
        {
            this.registryManager = registryManager;
            this.sender = sender;
            this.deviceInformationProvider = deviceInformationProvider;
            this.networkHelper = networkHelper;
            this.deviceInformationHelper = deviceInformationHelper;
            this.unifiedHandler = unifiedHandler;
            this.mbnManager = mbnManager;
            this.featureHelper = featureHelper;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Collects and sends Windows Information sample.
        /// </summary>
        /// <returns>true if the sample was collected and sent successfully, false otherwise.</returns>
        public async Task<bool> SendSampleAsync()
        {
            try
            {
                // The flag defaults to false, so a missing feature key disables the sample just as
                // an explicit false does.
                if (!featureHelper.GetFeatureKeyValue("ServerManagement", false))
                {
                    logger.LogWarning("ServerManagement feature is not enabled, skipping Windows Information sample.");
                    return false;
                }

                // Every behaviour other than HubOnly, including an unknown one, skips the sample
                // with a false result.
                var agentBehaviourType = await unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);
                if (agentBehaviourType != AgentBehaviourType.HubOnly)
                {
                    logger.LogDebug("Agent behavior is {agentBehaviour}. Skipping Windows Information sample.", agentBehaviourType);
                    return false;
                }

                // The local checks run first, so the server is only queried once the feature and
                // behaviour gates have passed.
                var serverVersion = await helper.GetServerVersionAsync().ConfigureAwait(false);
                if (!serverVersion.IsVersionGreaterOrEqual("25.02.0.0"))
                {
                    logger.LogDebug("Server version is {serverVersion} which is less than required {serverVersion2502}. Skipping Windows Information sample.", serverVersion, "25.02.0.0");
                    return false;
                }

                // Fetched once so that the system sample (IMEI from the first interface) and the
                // cell samples read the same set of interfaces.
                var mbnInterfaces = GetBroadbandInterfaces();

                // The same array feeds both the adapter and the WLAN builders, so both describe
                // one snapshot of the interfaces.
                var networkInterfaces = networkHelper.GetAllNetworkInterfaces();

                var interrogatorCollection = new InterrogatorCollection
                {
                    DeviceType = "WIN_RT"
                };

                // Order in the collection is information, system, power, adapters, WLANs, then
                // cells; the cell entries are added only when broadband interfaces exist.
                interrogatorCollection.Add(GetInformationSampleData());

                interrogatorCollection.Add(GetSystemSampleData(mbnInterfaces));

                foreach (var powerSampleData in GetPowerSamplesData())
                {
                    interrogatorCollection.Add(powerSampleData);
                }

                // GetNetworkAdaptersSampleData is lazy, so GetIPProperties runs here during
                // enumeration, and an exception it throws reaches the outer catch rather than a
                // per-adapter handler.
                foreach (var networkAdapterSampleData in GetNetworkAdaptersSampleData(networkInterfaces))
                {
                    interrogatorCollection.Add(networkAdapterSampleData);
                }

                foreach (var networkWlanSampleData in GetNetworkWlansSampleData(networkInterfaces))
                {
                    interrogatorCollection.Add(networkWlanSampleData);
                }

                // The same null-or-empty guard as in GetSystemSampleData; without it, a null array
                // would throw inside GetCellInformationSampleData's foreach.
                if (mbnInterfaces != null && mbnInterfaces.Length > 0)
                {
                    foreach (var cellInformationSampleData in GetCellInformationSampleData(mbnInterfaces))
                    {
                        interrogatorCollection.Add(cellInformationSampleData);
                    }
                }

                // Nothing is queued: a failed post returns false and the next collection sends a new
                // sample.
                return await sender.SendSampleAsync(interrogatorCollection, false).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception while collecting or sending Windows Information sample.");
            }

            // Reached only through the catch, since every successful path returns earlier.
            return false;
        }

        /// <summary>
        /// Fully qualified because this class shares the name WindowsInformationSample with the V2
        /// model type it builds.
        /// </summary>
        private LanvaRen.UEM.DeviceSampling.Models.V2.WindowsInformationSample GetInformationSampleData()
        {
            // Module capacities are summed as double, so an empty module list gives 0; two
            // 8589934592-byte modules give 17179869184.
            var totalPhysicalMemory = deviceInformationProvider.GetPhysicalMemory().Sum(mod => (double)mod.Capacity);
            var firstProcessor = deviceInformationProvider.GetProcessors().FirstOrDefault();
            // Null when no processor is reported, which leaves ProcessorAddressWidth null rather
            // than a string.
            var addressWidth = firstProcessor?.AddressWidth;

            return new LanvaRen.UEM.DeviceSampling.Models.V2.WindowsInformationSample
            {
                TotalPhysicalMemory = totalPhysicalMemory,
                ProcessorAddressWidth = addressWidth.HasValue ? addressWidth.Value.ToString() : null,
                InstallationType = GetInstallationType(),
                OperatingSystemSku = GetOperatingSystemSku()
            };
        }

        private SystemSampleV6 GetSystemSampleData(IMbnInterface[] mbnInterfaces)
        {
            Version osVersion = Environment.OSVersion.Version;
            ICollection<IProcessor> processors = deviceInformationProvider.GetProcessors();
            IComputerSystem computerSystem = deviceInformationProvider.GetComputerSystem();
            DeviceDetail deviceDetail = deviceInformationProvider.GetDeviceDetail();
            // UBR is the update build revision, kept as the registry's string form and sent as
            // BuildVersion.
            string buildVersion = registryManager.GetLocalMachineRegistrySettingValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "UBR");

            string osDisplayName = FormatProductName(deviceDetail.OperatingSystemName);
            DateTime lastBootTime = helper.GetBootTime();

            // The using declarations keep both keys open until the method returns, and they are
            // disposed in reverse order.
            using var administratorRegistryKey = registryManager.OpenBaseKey();
            using var sessionManagerKey = registryManager.OpenSubKey(administratorRegistryKey, @"SYSTEM\CurrentControlSet\Control\Session Manager");
            // Three indicators are checked in turn. A later one is read only while rebootRequired
            // is still false, so the first one found decides the value.
            bool rebootRequired = registryManager.GetValue(sessionManagerKey, "PendingFileRenameOperations") != null;

            if (!rebootRequired)
            {
                // Only the key's existence matters here; an existing RebootPending key with no
                // values still counts as a pending reboot.
                using (var registryKey = registryManager.LocalMachineOpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Component Based Servicing\RebootPending"))
                {
                    rebootRequired = registryKey != null;
                }
            }

            if (!rebootRequired)
            {
                using (var registryKey = registryManager.LocalMachineOpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired"))
                {
                    rebootRequired = registryKey != null;
                }
            }

            // Stays null when there is no broadband interface or the capability query throws, so
            // HardwareIdentifier is sent as null.
            string imei = null;
            if (mbnInterfaces != null && mbnInterfaces.Length > 0)
            {
                try
                {
                    // Only the first interface is queried, so on a device with several modems the
                    // IMEI comes from mbnInterfaces[0].
                    imei = mbnInterfaces[0].GetInterfaceCapability().deviceID;
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to fetch IMEI from MBN interface.");
                }
            }

            // OEMInfo and Manufacturer carry the same value, and both are null when
            // GetComputerSystem returns null.
            var data = new SystemSampleV6
            {
                OSVersionMajor = (uint?)osVersion.Major,
                OSVersionMinor = (uint?)osVersion.Minor,
                OSVersionBuild = (uint?)osVersion.Build,
                ProcessorArchitecture = processors.FirstOrDefault()?.Architecture,
                OEMInfo = computerSystem?.Manufacturer,
                HardwareIdentifier = imei,
                DeviceName = deviceDetail.DeviceReportedName,
                SerialNumber = deviceDetail.SerialNumber,
                DeviceHardwareID = deviceDetail.HardwareIdentifier,
                DisplayModel = deviceDetail.DeviceModelName,
                BuildVersion = buildVersion,
                Manufacturer = computerSystem?.Manufacturer,
                OsDisplayName = osDisplayName,
                OsVersionDisplayName = deviceDetail.OsVersionDisplayName,
                LastRebootTime = lastBootTime,
                RebootPending = rebootRequired
            };

            return data;
        }

        private IEnumerable<PowerSample> GetPowerSamplesData()
        {
            // The result is wrapped in a one-element list so the caller can add it with the same
            // foreach pattern as the multi-item builders.
            SystemPowerStatus systemPowerStatus = deviceInformationHelper.GetSystemPowerStatus();

            return new List<PowerSample>
            {
                new PowerSample
                {
                    ACLineStatus = (byte)systemPowerStatus.AcLineStatus,
                    BatteryLifePercent = systemPowerStatus.BatteryLifePercent,
                    BatteryLifeTime = (uint)systemPowerStatus.BatteryLifeTime,
                }
            };
        }

        private IEnumerable<NetworkAdapterSample> GetNetworkAdaptersSampleData(NetworkInterface[] networkInterfaces)
        {
            // Loopback is excluded, so every other interface is reported whatever its operational
            // status, unlike the WLAN builder below.
            return networkInterfaces
                .Where(networkInterface => networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(networkInterface =>
                {
                    UnicastIPAddressInformationCollection ipAddresses = networkInterface.GetIPProperties().UnicastAddresses;
                    string ipAddress = ipAddresses.FirstOrDefault(addressInfo => addressInfo.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString();
                    if (string.IsNullOrEmpty(ipAddress))
                    {
                        ipAddress = ipAddresses.FirstOrDefault(addressInfo => addressInfo.Address.AddressFamily == AddressFamily.InterNetworkV6)?.Address.ToString();
                    }

                    // With no unicast address at all, CurrentIPAddress becomes an empty string and
                    // IPAddresses is null. Otherwise IPAddresses holds just the one chosen
                    // address.
                    var data = new NetworkAdapterSample
                    {
                        Type = (uint)networkInterface.NetworkInterfaceType,
                        HaveWINS = (ushort)0,
                        MacAddress = networkInterface.GetPhysicalAddress().ToString(),
                        CurrentIPAddress = ipAddress ?? string.Empty,
                        AdapterName = networkInterface.Name,
                        IPAddresses = ipAddress != null ? new List<AdapterIPAddress> { new AdapterIPAddress { IPAddress = ipAddress } } : null
                    };

                    return data;
                });
        }

        private IEnumerable<NetworkWlanSampleV2> GetNetworkWlansSampleData(NetworkInterface[] networkInterfaces)
        {
            // Only Wi-Fi adapters that are operationally Up are reported, so a disconnected
            // wireless card produces no WLAN entry.
            return networkInterfaces
                .Where(networkInterface => networkInterface.OperationalStatus == OperationalStatus.Up && networkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                .Select(networkInterface =>
                {
                    var data = new NetworkWlanSampleV2
                    {
                        MACAddress = networkInterface.GetPhysicalAddress().ToString(),
                        AdapterName = networkInterface.Name
                    };

                    return data;
                });
        }

        private IEnumerable<CellInformationSample> GetCellInformationSampleData(IMbnInterface[] mbnInterfaces)
        {
            var list = new List<CellInformationSample>();

            bool? isRoamingDisabledByGroupPolicy = null;
            // The policy value is read once and applied to every interface in the loop below.
            var roamingBlockedStr = registryManager.GetLocalMachineRegistrySettingValue(@"SOFTWARE\Policies\Microsoft\Windows\WcmSvc\GroupPolicy", "fRoamingBlocked");
            if (int.TryParse(roamingBlockedStr, out int roamingBlocked))
            {
                // Only 1 and 0 map to a policy decision. Any other integer, a missing value or a
                // non-numeric string leaves it null, so GetRoamingStatuses falls back to
                // per-interface settings.
                isRoamingDisabledByGroupPolicy = roamingBlocked switch
                {
                    1 => true,
                    0 => false,
                    _ => null
                };
            }

            foreach (var mbnInterface in mbnInterfaces)
            {
                // Each interface has its own try, so one failing modem is logged and skipped while
                // the others are still reported.
                try
                {
                    var mbnSubscriberInformation = mbnInterface.GetSubscriberInformation();
                    // An interface with no subscriber information adds no entry, so the list can
                    // be shorter than mbnInterfaces.
                    if (mbnSubscriberInformation != null)
                    {
                        // The as cast gives null when the object does not implement
                        // IMbnRegistration. The carrier then stays null, and GetRoamingStatuses
                        // logs a warning and leaves isRoaming null.
                        var mbnRegistration = mbnInterface as IMbnRegistration;

                        string currentCarrier = null;
                        // This separate try lets a failing GetProviderName leave only the carrier
                        // null while the rest of the entry is still built.
                        try
                        {
                            currentCarrier = mbnRegistration?.GetProviderName();
                        }
                        catch (Exception ex)
                        {
                            logger.LogError(ex, "Exception occurred when calling IMbnRegistration.GetProviderName().");
                        }

                        (bool? dataRoamingEnabled, bool? isRoaming) = GetRoamingStatuses(
                            isRoamingDisabledByGroupPolicy,
                            mbnInterface,
                            mbnRegistration);

                        list.Add(new CellInformationSample
                        {
                            SubscriberID = mbnSubscriberInformation.SubscriberID,
                            CardID = mbnSubscriberInformation.SimIccID,
                            PhoneNumber = mbnSubscriberInformation.TelephoneNumbers?.FirstOrDefault(),
                            CurrentCarrier = currentCarrier,
                            DataRoamingEnabled = dataRoamingEnabled,
                            IsRoaming = isRoaming,
                        });
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to fetch SubscriberInformation from MBN interface.");
                }
            }

            return list;
        }

        /// <summary>
        /// Gets the operating system installation type.
        /// </summary>
        /// <returns>The installation type.</returns>
        private OperatingSystemInstallationType GetInstallationType()
        {
            // The value is compared case-insensitively against four known strings, so "server
            // core" maps to ServerCore. Any other non-null text is logged and reported as Unknown.
            var installationType = registryManager.GetLocalMachineRegistrySettingValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "InstallationType");
            if (installationType == null)
            {
                return OperatingSystemInstallationType.Unknown;
            }

            if (installationType.Equals("Client", StringComparison.OrdinalIgnoreCase))
            {
                return OperatingSystemInstallationType.Client;
            }

            if (installationType.Equals("Server", StringComparison.OrdinalIgnoreCase))
            {
                return OperatingSystemInstallationType.Server;
            }

            if (installationType.Equals("Server Core", StringComparison.OrdinalIgnoreCase))
            {
                return OperatingSystemInstallationType.ServerCore;
            }

            if (installationType.Equals("Nano Server", StringComparison.OrdinalIgnoreCase))
            {
                return OperatingSystemInstallationType.NanoServer;
            }

            logger.LogError("Unknown installation type: {InstallationType}. Unable to determine Windows Operating System installation type.", installationType);

            return OperatingSystemInstallationType.Unknown;
        }

        /// <summary>
        /// Gets the operating system SKU type based on the device's product ID number.
        /// </summary>
        /// <returns>The operating system SKU type.</returns>
        private WindowsOperatingSystemSkuType GetOperatingSystemSku()
        {
            // The number is accepted only when WindowsOperatingSystemSkuType defines it. Otherwise
            // it is logged and Unknown is returned.
            int productIdNumber = deviceInformationHelper.GetProductIdNumber();

            if (Enum.IsDefined(typeof(WindowsOperatingSystemSkuType), (uint)productIdNumber))
            {
                return (WindowsOperatingSystemSkuType)productIdNumber;
            }

            logger.LogError("Unknown product ID number: {ProductIdNumber}. Unable to determine Windows Operating System SKU type.", productIdNumber);

            return WindowsOperatingSystemSkuType.Unknown;
        }

        /// <summary>
        /// Tries to get the roaming statuses.
        /// </summary>
        /// <param name="isRoamingDisabledByGroupPolicy">A value indicating if roaming is disabled by group policy.</param>
        /// <param name="mbnInterface">The MBN interface.</param>
        /// <param name="mbnRegistration">The MBN registration.</param>
        /// <returns>A tuple with the data roaming enabled status and is roaming status.</returns>
        private (bool? dataRoamingEnabled, bool? isRoaming) GetRoamingStatuses(bool? isRoamingDisabledByGroupPolicy, IMbnInterface mbnInterface, IMbnRegistration mbnRegistration)
        {
            // Group policy takes precedence. The per-interface registry value is consulted only
            // when no policy value was parsed.
            bool? dataRoamingEnabled = null;

            if (isRoamingDisabledByGroupPolicy is null)
            {
                // The key path includes the interface's InterfaceID, so each modem is read from
                // its own subkey.
                var internetAlwaysOnStr = registryManager.GetLocalMachineRegistrySettingValue($@"SOFTWARE\Microsoft\WwanSvc\RoamingPolicyForPhone\{mbnInterface.InterfaceID}", "InternetAlwaysOn");
                if (int.TryParse(internetAlwaysOnStr, out int internetAlwaysOn))
                {
                    // Only the bit with value 2 is tested: "3" gives 3 & 2 = 2, so true; "1" gives
                    // 0, so false. A missing or non-numeric value leaves null.
                    dataRoamingEnabled = (internetAlwaysOn & 2) == 2;
                }
            }
            else
            {
                // Negating a non-null bool? yields the opposite bool, so policy value 1 (disabled)
                // gives false here.
                dataRoamingEnabled = !isRoamingDisabledByGroupPolicy;
            }

            bool? isRoaming = null;

            if (mbnRegistration is not null)
            {
                try
                {
                    var state = mbnRegistration.GetRegisterState();
                    // Both roaming and partner registration count as roaming; any other state
                    // gives false, not null.
                    isRoaming = state is MBN_REGISTER_STATE.MBN_REGISTER_STATE_ROAMING or MBN_REGISTER_STATE.MBN_REGISTER_STATE_PARTNER;
                    // When the modem is roaming and no setting said otherwise, data roaming is
                    // reported as enabled. An explicit false from policy or registry is left
                    // unchanged.
                    if (isRoaming.GetValueOrDefault(false) && dataRoamingEnabled is null)
                    {
                        dataRoamingEnabled = true;
                    }
                }
                catch (Exception ex)
                {
                    // If the register state cannot be read, isRoaming stays null and
                    // dataRoamingEnabled keeps whatever was derived above.
                    logger.LogError(ex, "Failed to fetch Register State from MBN Registration interface.");
                }
            }
            else
            {
                logger.LogWarning("Failed to cast IMbnInterface to IMbnRegistration.");
            }

            return (dataRoamingEnabled, isRoaming);
        }

        /// <summary>
        /// Gets the broadband interfaces.
        /// </summary>
        /// <returns>Broadband interfaces.</returns>
        private IMbnInterface[] GetBroadbandInterfaces()
        {
            return mbnManager.GetMbnInterfaces();
        }

        /// <summary>
        /// The lazy prefix stops at the first whitespace-and-number run: "Windows 10 Pro" gives
        /// "Windows 10" and "Windows Server 2019 Datacenter" gives "Windows Server 2019". A match
        /// running past 100 ms throws RegexMatchTimeoutException, which ends in SendSampleAsync's
        /// catch.
        /// </summary>
        private readonly static Regex ProductNameRegex = new Regex(@"^.*?\s\d+(\.\d+)?", RegexOptions.Compiled, TimeSpan.FromMilliseconds(100));

        /// <summary>
        /// Formats the product name.
        /// </summary>
        /// <param name="operatingSystemName">The name of the operating system.</param>
        /// <returns>The formatted product name.</returns>
        private string FormatProductName(string operatingSystemName)
        {
            // Null, empty or whitespace input is returned unchanged rather than being matched.
            if (string.IsNullOrWhiteSpace(operatingSystemName))
            {
                return operatingSystemName;
            }

            Match match = ProductNameRegex.Match(operatingSystemName);

            if (match.Success)
            {
                string tempProductName = match.Value.Trim();
                // Only an exact case-insensitive "Windows 10" result triggers the build check;
                // every other matched name is returned as cut by the regex.
                if (tempProductName.Equals("Windows 10", StringComparison.OrdinalIgnoreCase))
                {
                    // A missing CurrentBuild yields the default 0, which keeps the name as
                    // "Windows 10".
                    int currentBuild = registryManager.GetValue<int>(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "CurrentBuild", default);
                    // For example, build 22621 is reported as "Windows 11", while build 19045
                    // stays "Windows 10".
                    if (currentBuild >= 22000)
                    {
                        return "Windows 11";
                    }
                }

                return tempProductName;
            }
            else
            {
                // Text with no whitespace followed by digits, such as a bare "Windows", is
                // returned as is.
                return operatingSystemName;
            }
        }
    }
}

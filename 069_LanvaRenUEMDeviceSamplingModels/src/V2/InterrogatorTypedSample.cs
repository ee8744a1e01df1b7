/*
 * Defines the abstract base for typed device samples and registers the concrete sample classes
 * with System.Text.Json. A value held as InterrogatorTypedSample is written with a string
 * discriminator naming its concrete type, and that string picks the class when the value is read
 * back. The base passes a fixed set of property names (the two timestamps, HashCode and
 * IsComparable) to BaseSample's constructor and makes each subclass report a SampleTypes value.
 * IpcSample carries five optional printer payloads. It builds hash input by appending its sample
 * type and then each present payload's fields in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DeviceSampling.Models.V2.Asset;
using LanvaRen.UEM.DeviceSampling.Models.V2.Content;
using LanvaRen.UEM.DeviceSampling.Models.V2.LocalUsersAndGroups;
using LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ZebraPrinter;
using LanvaRen.UEM.DeviceSampling.Models.V2.Resource;
using LanvaRen.UEM.DeviceSampling.Models.V2.SystemUpdates;
using LanvaRen.UEM.DeviceSampling.Models.V2.Workflow;
using LanvaRen.UEM.DeviceSampling.Models.V2.MdmAgent;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    // This attribute list is the System.Text.Json contract for the hierarchy: the discriminator of
    // the runtime type is written with its properties and selects the class on reading. A new
    // sample class needs its own entry with a distinct discriminator. Without one,
    // FallBackToNearestAncestor serializes it with the nearest listed ancestor's contract, so its
    // discriminator and subclass-only properties are not written. Changing an existing
    // discriminator changes the JSON that readers of earlier output expect.
    [Serializable]
    [JsonDerivedType(typeof(InterrogatorTypedSample), "interrogatorTypedSample")]
    [JsonDerivedType(typeof(ProfileListSample), "profileListSample")]
    [JsonDerivedType(typeof(ActivationLockBypassCodeSample), "activationLockBypassCodeSample")]
    [JsonDerivedType(typeof(ApplicationListSample), "applicationListSample")]
    [JsonDerivedType(typeof(SelectiveApplicationListSample), "selectiveApplicationListSample")]
    [JsonDerivedType(typeof(AssetListSample), "assetListSample")]
    [JsonDerivedType(typeof(AvailableOSUpdatesListSample), "availableOSUpdatesListSample")]
    [JsonDerivedType(typeof(BaselineSample), "baselineSample")]
    [JsonDerivedType(typeof(BaselineV2Sample), "baselineV2Sample")]
    [JsonDerivedType(typeof(BiosSample), "biosSample")]
    [JsonDerivedType(typeof(BluetoothInformationSample), "bluetoothInformationSample")]
    [JsonDerivedType(typeof(CallLogSample), "callLogSample")]
    [JsonDerivedType(typeof(CellInformationSample), "cellInformationSample")]
    [JsonDerivedType(typeof(CellSignalQualitySample), "cellSignalQualitySample")]
    [JsonDerivedType(typeof(CellSignalQualitySampleV2), "cellSignalQualitySampleV2")]
    [JsonDerivedType(typeof(CertificateListSample), "certificateListSample")]
    [JsonDerivedType(typeof(CertificateListSampleV2), "certificateListSampleV2")]
    [JsonDerivedType(typeof(CollectedMetricsSample), "collectedMetricsSample")]
    [JsonDerivedType(typeof(ComplianceLogSample), "complianceLogSample")]
    [JsonDerivedType(typeof(ContentStatusSample), "contentStatusSample")]
    [JsonDerivedType(typeof(DataMaxPrinterSample), "dataMaxPrinterSample")]
    [JsonDerivedType(typeof(DeviceCapabilitySample), "deviceCapabilitySample")]
    [JsonDerivedType(typeof(DeviceComplianceAttributeSample), "deviceComplianceAttributeSample")]
    [JsonDerivedType(typeof(DeviceCustomAttributeListSample), "deviceCustomAttributeListSample")]
    [JsonDerivedType(typeof(DeviceIBeaconAreaSample), "deviceIBeaconAreaSample")]
    [JsonDerivedType(typeof(DeviceLocationSample), "deviceLocationSample")]
    [JsonDerivedType(typeof(DeviceProfileDevicePoolSample), "deviceProfileDevicePoolSample")]
    [JsonDerivedType(typeof(DeviceTrustPolicySample), "deviceTrustPolicySample")]
    [JsonDerivedType(typeof(DiskEncryptionSample), "diskEncryptionSample")]
    [JsonDerivedType(typeof(DiskEncryptionV3Sample), "diskEncryptionV3Sample")]
    [JsonDerivedType(typeof(EasSample), "easSample")]
    [JsonDerivedType(typeof(EnterpriseContentSample), "enterpriseContentSample")]
    [JsonDerivedType(typeof(EpsonPrinterSample), "epsonPrinterSample")]
    [JsonDerivedType(typeof(EventActionListSample), "eventActionListSample")]
    [JsonDerivedType(typeof(FileActionListSample), "fileActionListSample")]
    [JsonDerivedType(typeof(GpsCoordinateSample), "gpsCoordinateSample")]
    [JsonDerivedType(typeof(HealthAttestationSample), "healthAttestationSample")]
    [JsonDerivedType(typeof(IntelEmaDeviceAttributesSample), "intelEmaDeviceAttributesSample")]
    [JsonDerivedType(typeof(InterdependentSample), "interdependentSample")]
    [JsonDerivedType(typeof(IpcSample), "ipcSample")]
    [JsonDerivedType(typeof(ManagedApplicationFeedbackSample), "managedApplicationFeedbackSample")]
    [JsonDerivedType(typeof(SelectiveManagedApplicationFeedbackSample), "selectiveManagedApplicationFeedbackSample")]
    [JsonDerivedType(typeof(ManagedApplicationListSample), "managedApplicationListSample")]
    [JsonDerivedType(typeof(SelectiveManagedApplicationListSample), "selectiveManagedApplicationListSample")]
    [JsonDerivedType(typeof(SelectiveManagedMediaListSample), "selectiveManagedMediaListSample")]
    [JsonDerivedType(typeof(ManagedLicenseListSample), "managedLicenseListSample")]
    [JsonDerivedType(typeof(ManagedLicenseListSampleV2), "managedLicenseListSampleV2")]
    [JsonDerivedType(typeof(ManagedMediaListSample), "managedMediaListSample")]
    [JsonDerivedType(typeof(MemorySample), "memorySample")]
    [JsonDerivedType(typeof(MobileDataUsageSample), "mobileDataUsageSample")]
    [JsonDerivedType(typeof(NetworkAdapterSample), "networkAdapterSample")]
    [JsonDerivedType(typeof(NetworkSample), "networkSample")]
    [JsonDerivedType(typeof(NetworkWlanSample), "networkWlanSample")]
    [JsonDerivedType(typeof(OemUpdateListSample), "oemUpdateListSample")]
    [JsonDerivedType(typeof(OnDeviceComplianceSample), "onDeviceComplianceSample")]
    [JsonDerivedType(typeof(OsUpdateStatusListSample), "osUpdateStatusListSample")]
    [JsonDerivedType(typeof(PolicyEventActionListSample), "policyEventActionListSample")]
    [JsonDerivedType(typeof(PolicyListSample), "policyListSample")]
    [JsonDerivedType(typeof(PolicyProductListSample), "policyProductListSample")]
    [JsonDerivedType(typeof(PowerSample), "powerSample")]
    [JsonDerivedType(typeof(ProductJobListSample), "productJobListSample")]
    [JsonDerivedType(typeof(ProvisioningProfileListSample), "provisioningProfileListSample")]
    [JsonDerivedType(typeof(ResourceStatusMessageSample), "resourceStatusMessageSample")]
    [JsonDerivedType(typeof(RestrictionsSample), "restrictionsSample")]
    [JsonDerivedType(typeof(ScheduleOsUpdateResultsListSample), "scheduleOsUpdateResultsListSample")]
    [JsonDerivedType(typeof(ScheduleOsUpdateResultsSample), "scheduleOsUpdateResultsSample")]
    [JsonDerivedType(typeof(ScriptSample), "scriptSample")]
    [JsonDerivedType(typeof(SensorListSample), "sensorListSample")]
    [JsonDerivedType(typeof(SmsLogSample), "smsLogSample")]
    [JsonDerivedType(typeof(SystemSample), "systemSample")]
    [JsonDerivedType(typeof(SystemSampleV2), "systemSampleV2")]
    [JsonDerivedType(typeof(SystemSampleV3), "systemSampleV3")]
    [JsonDerivedType(typeof(SystemSampleV4), "systemSampleV4")]
    [JsonDerivedType(typeof(SystemSampleV6), "systemSampleV6")]
    [JsonDerivedType(typeof(SystemSampleV7), "systemSampleV7")]
    [JsonDerivedType(typeof(SystemSampleV8), "systemSampleV8")]
    [JsonDerivedType(typeof(SystemSampleV9), "systemSampleV9")]
    [JsonDerivedType(typeof(SystemSampleV10), "systemSampleV10")]
    [JsonDerivedType(typeof(SystemUpdateSample), "systemUpdateSample")]
    [JsonDerivedType(typeof(TimeWindowSample), "timeWindowSample")]
    [JsonDerivedType(typeof(ToshibaPrinterSample), "toshibaPrinterSample")]
    [JsonDerivedType(typeof(UserDataSample), "userDataSample")]
    [JsonDerivedType(typeof(UserListSample), "userListSample")]
    [JsonDerivedType(typeof(VMInstanceList), "vmInstanceList")]
    [JsonDerivedType(typeof(WindowsDeviceStatusSample), "windowsDeviceStatusSample")]
    [JsonDerivedType(typeof(WindowsInformationSample), "windowsInformationSample")]
    [JsonDerivedType(typeof(WindowsSecurityInformationSample), "windowsSecurityInformationSample")]
    [JsonDerivedType(typeof(WindowsSecurityInformationSampleV2), "windowsSecurityInformationSampleV2")]
    [JsonDerivedType(typeof(WindowsWmiSample), "windowsWmiSample")]
    [JsonDerivedType(typeof(WorkflowStatusMessageSample), "workflowStatusMessageSample")]
    [JsonDerivedType(typeof(WorkflowStepStatusMessageSample), "workflowStepStatusMessageSample")]
    [JsonDerivedType(typeof(LocalUsersAndGroupsListSample), "localUsersAndGroupsListSample")]
    [JsonDerivedType(typeof(ZebraPrinterSample), "zebraPrinterSample")]
    [JsonPolymorphic(UnknownDerivedTypeHandling = JsonUnknownDerivedTypeHandling.FallBackToNearestAncestor)]
    public abstract class InterrogatorTypedSample : BaseSample
    {
        // One static set shared by all instances and handed to the base constructor. Because the
        // entries use nameof, renaming one of these four properties keeps the set in step instead
        // of leaving a stale string.
        private static readonly HashSet<string> IgnoredProperties = new HashSet<string>
        {
            nameof(TransmitTime),
            nameof(SampleTime),
            nameof(HashCode),
            nameof(IsComparable)
        };

        // Each concrete sample returns a fixed value here. The GetSampleValueToComputeHash
        // overrides in IpcSample and the managed-application samples append it first, so payload
        // text is always preceded by the kind's enum name.
        public abstract SampleTypes SampleType { get; }

        // Protected and the only constructor, so every subclass chains here and passes the same
        // IgnoredProperties set to BaseSample without supplying its own.
        protected InterrogatorTypedSample() : base(IgnoredProperties)
        {
        }

        // Neither timestamp is appended by the GetSampleValueToComputeHash overrides in these
        // samples. Two samples that differ only in when they were taken or sent therefore give the
        // same hash input.
        public DateTime SampleTime { get; set; }

        public DateTime TransmitTime { get; set; }

        // Virtual, like HashCode, so a subclass may override how the flag is stored. Both names
        // sit in IgnoredProperties.
        public virtual bool IsComparable { get; set; }

        // None of the hash-input builders here append this value, so the stored hash never feeds
        // into its own input.
        public virtual string HashCode { get; set; }
    }

    /// <summary>
    /// The five payload properties are marked [DataMember] for DataContract serialization. Any
    /// payload left null is skipped when the hash input is built.
    /// </summary>
    [Serializable]
    [DataContract]
    public class IpcSample : InterrogatorTypedSample
    {
        [DataMember]
        public MirrorPayload Mirror { get; set; }

        /// <summary>
        /// Named "Wi-Fi" under both DataContract and System.Text.Json, so the wire key differs from
        /// the C# name. Renaming the property leaves the key unchanged, but editing either
        /// attribute changes that serializer's format.
        /// </summary>
        [DataMember(Name = "Wi-Fi")]
        [JsonPropertyName("Wi-Fi")]
        public WifiPayload WiFi { get; set; }

        [DataMember]
        public PowerPayload Power { get; set; }

        [DataMember]
        public DevicePayload Device { get; set; }

        [DataMember]
        public WebLinkPayload WebLink { get; set; }

        /// <summary>
        /// Reports SampleTypes.Unknown, so the hash input always begins with that member's name,
        /// "Unknown".
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.Unknown;

        /// <summary>
        /// Appends to the caller's builder the sample type, then each non-null payload's fields in
        /// the order Mirror, Wi-Fi, Power, Device, WebLink. Values are joined with no separators,
        /// so the result depends on that order, and reordering or inserting a field changes the
        /// string for unchanged data. For example, with all five payloads null and an empty builder
        /// the result is just "Unknown".
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);

            // A null payload adds no text. StringBuilder.Append adds nothing for a null string, so
            // a present payload whose strings are all null adds only its non-string values.
            if (Mirror != null)
            {
                stringBuilder.Append(Mirror.IpMirrorAuto);
                stringBuilder.Append(Mirror.IpMirrorUsername);
                stringBuilder.Append(Mirror.IpMirrorPassword);
                stringBuilder.Append(Mirror.IpMirrorServer);
                stringBuilder.Append(Mirror.IpMirrorpath);
                stringBuilder.Append(Mirror.IpMirrorFeedbackAuto);
                stringBuilder.Append(Mirror.IpMirrorFeedbackPath);
                stringBuilder.Append(Mirror.IpMirrorMode);
                stringBuilder.Append(Mirror.IpMirrorSuccess);
                stringBuilder.Append(Mirror.IpMirrorLastError);
            }

            // All twenty Wi-Fi fields are appended, including the credential and certificate
            // fields, so a change to any of them changes the hash input.
            if (WiFi != null)
            {
                stringBuilder.Append(WiFi.WlanEssid);
                stringBuilder.Append(WiFi.IpDhcpEnable);
                stringBuilder.Append(WiFi.InterfaceNetworkActiveIpAddr);
                stringBuilder.Append(WiFi.InterfaceNetworkActiveProtocol);
                stringBuilder.Append(WiFi.WlanIpPort);
                stringBuilder.Append(WiFi.WlanIpTimeoutEnable);
                stringBuilder.Append(WiFi.WlanIpTimeoutValue);
                stringBuilder.Append(WiFi.WlanIpPortAlternate);
                stringBuilder.Append(WiFi.WlanIpSgdJsonPort);
                stringBuilder.Append(WiFi.SecurityType);
                stringBuilder.Append(WiFi.UserID);
                stringBuilder.Append(WiFi.Password);
                stringBuilder.Append(WiFi.IdentityCertificate);
                stringBuilder.Append(WiFi.RootCertificate);
                stringBuilder.Append(WiFi.InterfaceNetworkActivePrintserver);
                stringBuilder.Append(WiFi.InterfaceNetworkActiveNetmask);
                stringBuilder.Append(WiFi.InterfaceNetworkActiveGateway);
                stringBuilder.Append(WiFi.InterfaceNetworkActiveServerAddress);
                stringBuilder.Append(WiFi.IpDiscoveryEnable);
                stringBuilder.Append(WiFi.IpDiscoveryPort);
            }

            // Nine Power fields follow, from the timeout settings through PercentFull, Status,
            // PowerOnCycles and Health.
            if (Power != null)
            {
                stringBuilder.Append(Power.PowerLowBatteryTimeout);
                stringBuilder.Append(Power.PowerInactivityTimeout);
                stringBuilder.Append(Power.PowerLowBatteryAudioAlert);
                stringBuilder.Append(Power.PowerCradleShutdownTimeout);
                stringBuilder.Append(Power.PowerLabelQueueShutdown);
                stringBuilder.Append(Power.PercentFull);
                stringBuilder.Append(Power.Status);
                stringBuilder.Append(Power.PowerOnCycles);
                stringBuilder.Append(Power.Health);
            }

            // Twenty Device fields follow. Blocks are appended back to back with no markers, so
            // the string alone does not show where one block ends and the next begins.
            if (Device != null)
            {
                stringBuilder.Append(Device.DeviceLocation);
                stringBuilder.Append(Device.DeviceIdleDisplayFormat);
                stringBuilder.Append(Device.DeviceIdleDisplayValue);
                stringBuilder.Append(Device.DeviceCphEnable);
                stringBuilder.Append(Device.DeviceCphInterval);
                stringBuilder.Append(Device.DeviceUserP1);
                stringBuilder.Append(Device.DeviceUserP2);
                stringBuilder.Append(Device.DeviceDownloadConnectionTimeout);
                stringBuilder.Append(Device.MediaSpeed);
                stringBuilder.Append(Device.PrintTone);
                stringBuilder.Append(Device.ApplName);
                stringBuilder.Append(Device.ProductName);
                stringBuilder.Append(Device.UniqueId);
                stringBuilder.Append(Device.PnpString);
                stringBuilder.Append(Device.HostIdentification);
                stringBuilder.Append(Device.HostStatus);
                stringBuilder.Append(Device.InputCapture);
                stringBuilder.Append(Device.UsbConnected);
                stringBuilder.Append(Device.MediaStatus);
                stringBuilder.Append(Device.FriendlyName);
            }

            // Both WebLink connection groups contribute their location, proxy and authentication
            // entries, in that order.
            if (WebLink != null)
            {
                stringBuilder.Append(WebLink.IpConn1Location);
                stringBuilder.Append(WebLink.IpConn1Proxy);
                stringBuilder.Append(WebLink.IpConn1AuthenticationEntries);
                stringBuilder.Append(WebLink.IpConn2Location);
                stringBuilder.Append(WebLink.IpConn2Proxy);
                stringBuilder.Append(WebLink.IpConn2AuthenticationEntries);
            }

            // ToString returns the whole builder, so any text the caller put in before the call
            // becomes a prefix of the result. A fresh builder yields only this sample's text.
            return stringBuilder.ToString();
        }
    }
}

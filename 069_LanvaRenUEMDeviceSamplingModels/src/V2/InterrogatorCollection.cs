/*
 * Stores samples in one list per exact generic type and exposes each list through a typed property
 * that returns null when that type is absent. Add and AddRange put each sample into the list keyed
 * by typeof(T), creating the list on first use. Every property getter reads that list back through
 * GetSampleListFromCollection, so callers get the stored list itself and not a snapshot.
 * AddInterdependentSample instead routes samples whose SampleType appears in
 * InterdependentSamplesMap into one shared InterdependentSample per group mask, and registers each
 * new group through Add. Enumeration yields every stored list as a list of the base sample type,
 * with SampleCollections and InterdependentSamplesDictionary as the shared state behind all of
 * these.
 */
using LanvaRen.UEM.Extensions.Json;
using LanvaRen.UEM.DeviceSampling.Models.V2.MdmAgent;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WorkflowSample = LanvaRen.UEM.DeviceSampling.Models.V2.Workflow.WorkflowStatusMessageSample;
using WorkflowStepSample = LanvaRen.UEM.DeviceSampling.Models.V2.Workflow.WorkflowStepStatusMessageSample;
using System.Text.Json.Serialization;
using JsonConverterAttribute = System.Text.Json.Serialization.JsonConverterAttribute;
using JsonIgnoreAttribute = System.Text.Json.Serialization.JsonIgnoreAttribute;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// The using aliases make JsonConverter and JsonIgnore resolve to the System.Text.Json
    /// attributes, while JsonObject and NullValueHandling come from Newtonsoft.Json. The type
    /// therefore carries settings for both serializers: Newtonsoft.Json is told to drop null items,
    /// and System.Text.Json is pointed at CustomCollectionConverter for the whole collection.
    /// </summary>
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    [JsonConverter(typeof(CustomCollectionConverter<InterrogatorCollection>))]
    public class InterrogatorCollection : SampleCollection, IEnumerable<IList<InterrogatorTypedSample>>
    {
        #region Interdependent Samples

        /// <summary>
        /// Maps a sample's SampleType to a flag mask naming its group, paired with a Type for that
        /// key. The seven list-style keys share one identical mask and the two workflow keys share
        /// a second, so the mask, not the key, decides which samples end up together. For example,
        /// samples typed ProfileListSamples and ManagedAppList both resolve to the seven-flag mask
        /// and land in the same group. A new key joins an existing group only if its mask equals
        /// that group's mask bit for bit; any other mask starts a separate group.
        /// </summary>
        public static readonly IReadOnlyDictionary<SampleTypes, (SampleTypes types, Type baseSampleType)> InterdependentSamplesMap = 
            new Dictionary<SampleTypes, (SampleTypes types, Type baseSampleType)>
            {
                { SampleTypes.ApplicationListSamples, (SampleTypes.ApplicationListSamples | 
                                                        SampleTypes.ProfileListSamples | 
                                                        SampleTypes.PolicyProductListSamples | 
                                                        SampleTypes.PolicyEventActionListSample | 
                                                        SampleTypes.DeviceCustomAttribute | 
                                                        SampleTypes.ManagedAppList | 
                                                        SampleTypes.PolicyList, typeof(ApplicationListSample)) },
                { SampleTypes.ManagedAppList, (SampleTypes.ApplicationListSamples | 
                                                SampleTypes.ProfileListSamples | 
                                                SampleTypes.PolicyProductListSamples | 
                                                SampleTypes.PolicyEventActionListSample | 
                                                SampleTypes.DeviceCustomAttribute | 
                                                SampleTypes.ManagedAppList | 
                                                SampleTypes.PolicyList, typeof(ManagedApplicationListSample)) },
                { SampleTypes.PolicyProductListSamples, (SampleTypes.ApplicationListSamples | 
                                                        SampleTypes.ProfileListSamples | 
                                                        SampleTypes.PolicyProductListSamples | 
                                                        SampleTypes.PolicyEventActionListSample | 
                                                        SampleTypes.DeviceCustomAttribute | 
                                                        SampleTypes.ManagedAppList | 
                                                        SampleTypes.PolicyList, typeof(PolicyProductListSample)) },
                { SampleTypes.PolicyList, (SampleTypes.ApplicationListSamples | 
                                            SampleTypes.ProfileListSamples | 
                                            SampleTypes.PolicyProductListSamples | 
                                            SampleTypes.PolicyEventActionListSample | 
                                            SampleTypes.DeviceCustomAttribute | 
                                            SampleTypes.ManagedAppList | 
                                            SampleTypes.PolicyList, typeof(PolicyListSample)) },
                { SampleTypes.ProfileListSamples, (SampleTypes.ApplicationListSamples | 
                                                    SampleTypes.ProfileListSamples | 
                                                    SampleTypes.PolicyProductListSamples | 
                                                    SampleTypes.PolicyEventActionListSample | 
                                                    SampleTypes.DeviceCustomAttribute | 
                                                    SampleTypes.ManagedAppList | 
                                                    SampleTypes.PolicyList, typeof(ProfileListSample)) },
                { SampleTypes.DeviceCustomAttribute, (SampleTypes.ApplicationListSamples | 
                                                        SampleTypes.ProfileListSamples | 
                                                        SampleTypes.PolicyProductListSamples | 
                                                        SampleTypes.PolicyEventActionListSample | 
                                                        SampleTypes.DeviceCustomAttribute | 
                                                        SampleTypes.ManagedAppList | 
                                                        SampleTypes.PolicyList, typeof(DeviceCustomAttributeListSample)) },
                { SampleTypes.PolicyEventActionListSample, (SampleTypes.ApplicationListSamples | 
                                                            SampleTypes.ProfileListSamples | 
                                                            SampleTypes.PolicyProductListSamples | 
                                                            SampleTypes.PolicyEventActionListSample | 
                                                            SampleTypes.DeviceCustomAttribute | 
                                                            SampleTypes.ManagedAppList | 
                                                            SampleTypes.PolicyList, typeof(PolicyEventActionListSample)) },
                { SampleTypes.WorkflowStatus, (SampleTypes.WorkflowStatus | SampleTypes.WorkflowStepStatus, typeof(WorkflowSample)) },
                { SampleTypes.WorkflowStepStatus, (SampleTypes.WorkflowStatus | SampleTypes.WorkflowStepStatus, typeof(WorkflowStepSample)) }
            };

        #endregion Interdependent Samples

        #region Interrogator Samples

        /// <summary>
        /// Each getter below looks up the list stored under its exact element type and returns it,
        /// or null when nothing of that type has been added. The WhenWritingNull setting lets
        /// System.Text.Json leave absent types out of its output. The getter hands back the live
        /// stored list, so adding to the returned list changes the collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<CellSignalQualitySample> CellSignalQualitySamples => GetSampleListFromCollection<CellSignalQualitySample>();

        /// <summary>
        /// Versioned types such as this V2 have their own key. A CellSignalQualitySampleV2 added
        /// with Add shows up here and not in CellSignalQualitySamples, because the dictionary
        /// lookup matches the Type exactly and takes no account of inheritance.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<CellSignalQualitySampleV2> CellSignalQualitySamplesV2 => GetSampleListFromCollection<CellSignalQualitySampleV2>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<GpsCoordinateSample> GPSCoordinateSamples => GetSampleListFromCollection<GpsCoordinateSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<GpsExtendedCoordinateSample> GPSExtendedCoordinateSamples => GetSampleListFromCollection<GpsExtendedCoordinateSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<MemorySample> MemorySamples => GetSampleListFromCollection<MemorySample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<NetworkAdapterSample> NetworkAdapterSamples => GetSampleListFromCollection<NetworkAdapterSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<NetworkWlanSample> NetworkWLANSamples => GetSampleListFromCollection<NetworkWlanSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<NetworkWlanSampleV2> NetworkWLANSamplesV2 => GetSampleListFromCollection<NetworkWlanSampleV2>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<PowerSample> PowerSamples => GetSampleListFromCollection<PowerSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<PowerSampleV2> PowerSamplesV2 => GetSampleListFromCollection<PowerSampleV2>();

        /// <summary>
        /// SystemSamples and its V2 to V10 siblings are ten separate keys, so each property reads
        /// only its own list; a caller wanting every system sample has to read all ten.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SystemSample> SystemSamples => GetSampleListFromCollection<SystemSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SystemSampleV2> SystemSamplesV2 => GetSampleListFromCollection<SystemSampleV2>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SystemSampleV3> SystemSamplesV3 => GetSampleListFromCollection<SystemSampleV3>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SystemSampleV4> SystemSamplesV4 => GetSampleListFromCollection<SystemSampleV4>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SystemSampleV5> SystemSamplesV5 => GetSampleListFromCollection<SystemSampleV5>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SystemSampleV6> SystemSamplesV6 => GetSampleListFromCollection<SystemSampleV6>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SystemSampleV7> SystemSamplesV7 => GetSampleListFromCollection<SystemSampleV7>();
        
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SystemSampleV8> SystemSamplesV8 => GetSampleListFromCollection<SystemSampleV8>();
        
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SystemSampleV9> SystemSamplesV9 => GetSampleListFromCollection<SystemSampleV9>();
        
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SystemSampleV10> SystemSamplesV10 => GetSampleListFromCollection<SystemSampleV10>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<CallLogSample> CallLogSamples => GetSampleListFromCollection<CallLogSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SmsLogSample> SMSLogSamples => GetSampleListFromCollection<SmsLogSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<CellInformationSample> CellInformationSamples => GetSampleListFromCollection<CellInformationSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<BluetoothInformationSample> BluetoothInformationSamples => GetSampleListFromCollection<BluetoothInformationSample>();

        /// <summary>
        /// Add and AddRange with ApplicationListSample as T fill this list. AddInterdependentSample
        /// does not, because it keeps such samples inside an InterdependentSample group.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ApplicationListSample> ApplicationListSamples => GetSampleListFromCollection<ApplicationListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SelectiveApplicationListSample> SelectiveApplicationListSamples => GetSampleListFromCollection<SelectiveApplicationListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<CertificateListSample> CertificateListSamples => GetSampleListFromCollection<CertificateListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SecurityInformationSample> SecurityInformationSamples => GetSampleListFromCollection<SecurityInformationSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<WindowsInformationSample> WindowsInformationSamples => GetSampleListFromCollection<WindowsInformationSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<EasSample> EasSamples => GetSampleListFromCollection<EasSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ProfileListSample> ProfileListSamples => GetSampleListFromCollection<ProfileListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<RestrictionsSample> RestrictionsSamples => GetSampleListFromCollection<RestrictionsSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ProvisioningProfileListSample> ProvisioningProfileListSamples => GetSampleListFromCollection<ProvisioningProfileListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ManagedApplicationListSample> ManagedApplicationListSamples => GetSampleListFromCollection<ManagedApplicationListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SelectiveManagedApplicationListSample> SelectiveManagedApplicationListSamples => GetSampleListFromCollection<SelectiveManagedApplicationListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SelectiveManagedMediaListSample> SelectiveManagedMediaListSamples => GetSampleListFromCollection<SelectiveManagedMediaListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<P2PBranchCacheSample> P2PBranchCacheSamples => GetSampleListFromCollection<P2PBranchCacheSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ManagedMediaListSample> ManagedMediaListSamples => GetSampleListFromCollection<ManagedMediaListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<MobileDataUsageSample> MobileDataUsageSamples => GetSampleListFromCollection<MobileDataUsageSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<VMInstanceList> VMInstanceList => GetSampleListFromCollection<VMInstanceList>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<DeviceCapabilitySample> DeviceCapabilitySamples => GetSampleListFromCollection<DeviceCapabilitySample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<DiskEncryptionSample> DiskEncryptionSamples => GetSampleListFromCollection<DiskEncryptionSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<DiskEncryptionV2Sample> DiskEncryptionV2Samples => GetSampleListFromCollection<DiskEncryptionV2Sample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<DiskEncryptionV3Sample> DiskEncryptionV3Samples => GetSampleListFromCollection<DiskEncryptionV3Sample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ManagedApplicationFeedbackSample> ManagedApplicationFeedbackSamples => GetSampleListFromCollection<ManagedApplicationFeedbackSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SelectiveManagedApplicationFeedbackSample> SelectiveManagedApplicationFeedbackSamples => GetSampleListFromCollection<SelectiveManagedApplicationFeedbackSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<PolicyListSample> PolicyListSamples => GetSampleListFromCollection<PolicyListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<PolicyProductListSample> PolicyProductListSamples => GetSampleListFromCollection<PolicyProductListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<CollectedMetricsSample> CollectedMetricsSamples => GetSampleListFromCollection<CollectedMetricsSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ActivationLockBypassCodeSample> ActivationLockBypassCodeSamples => GetSampleListFromCollection<ActivationLockBypassCodeSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<DeviceCustomAttributeListSample> DeviceCustomAttributeListSamples => GetSampleListFromCollection<DeviceCustomAttributeListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SensorListSample> SensorListSamples => GetSampleListFromCollection<SensorListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<WindowsWmiSample> WindowsWmiSamples => GetSampleListFromCollection<WindowsWmiSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<AvailableOSUpdatesListSample> AvailableOsUpdatesListSamples => GetSampleListFromCollection<AvailableOSUpdatesListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ScheduleOsUpdateResultsListSample> ScheduleOsUpdateResultsListSamples => GetSampleListFromCollection<ScheduleOsUpdateResultsListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ScheduleOsUpdateResultsSample> ScheduleOsUpdateResultsSamples => GetSampleListFromCollection<ScheduleOsUpdateResultsSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<OsUpdateStatusListSample> OsUpdateStatusListSamples => GetSampleListFromCollection<OsUpdateStatusListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<HealthAttestationSample> HealthAttestationSample => GetSampleListFromCollection<HealthAttestationSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ManagedLicenseListSample> ManagedLicenseListSamples => GetSampleListFromCollection<ManagedLicenseListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ManagedLicenseListSampleV2> ManagedLicenseListSamplesV2 => GetSampleListFromCollection<ManagedLicenseListSampleV2>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<UserListSample> UserListSamples => GetSampleListFromCollection<UserListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<PolicyEventActionListSample> PolicyEventActionListSample => GetSampleListFromCollection<PolicyEventActionListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<FileActionListSample> FileActionListSamples => GetSampleListFromCollection<FileActionListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<EventActionListSample> EventActionListSamples => GetSampleListFromCollection<EventActionListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ProductJobListSample> ProductJobListSamples => GetSampleListFromCollection<ProductJobListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<BiosSample> BiosSamples => GetSampleListFromCollection<BiosSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<UserDataSample> UserDataSamples => GetSampleListFromCollection<UserDataSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<OemUpdateListSample> OemUpdateListSamples => GetSampleListFromCollection<OemUpdateListSample>();

        /// <summary>
        /// Holds the groups created by AddInterdependentSample, one per distinct mask, in creation
        /// order. After one sample from each of the two mask groups, it has two entries, provided
        /// nothing else has added an InterdependentSample through Add.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<InterdependentSample> InterdependentSamples => GetSampleListFromCollection<InterdependentSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<WindowsSecurityInformationSample> WindowsSecurityInformationSample => GetSampleListFromCollection<WindowsSecurityInformationSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<WindowsSecurityInformationSampleV2> WindowsSecurityInformationSampleV2 => GetSampleListFromCollection<WindowsSecurityInformationSampleV2>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<BaselineSample> BaselineSample => GetSampleListFromCollection<BaselineSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<DeviceComplianceAttributeSample> DeviceComplianceAttributeSamples => GetSampleListFromCollection<DeviceComplianceAttributeSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ComplianceLogSample> ComplianceLogSample => GetSampleListFromCollection<ComplianceLogSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<DeviceIBeaconAreaSample> DeviceIBeaconAreaSample => GetSampleListFromCollection<DeviceIBeaconAreaSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<DeviceLocationSample> DeviceLocationSample => GetSampleListFromCollection<DeviceLocationSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<DeviceProfileDevicePoolSample> DeviceProfileDevicePoolSample => GetSampleListFromCollection<DeviceProfileDevicePoolSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<OnDeviceComplianceSample> OnDeviceComplianceSamples => GetSampleListFromCollection<OnDeviceComplianceSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<WindowsDeviceStatusSample> WindowsDeviceStatusSample => GetSampleListFromCollection<WindowsDeviceStatusSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<WindowsSecurityInformationSampleV3> WindowsSecurityInformationSampleV3 => GetSampleListFromCollection<WindowsSecurityInformationSampleV3>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<TimeWindowSample> TimeWindowSamples => GetSampleListFromCollection<TimeWindowSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ScriptSample> ScriptSamples => GetSampleListFromCollection<ScriptSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<DataMaxPrinterSample> DataMaxPrinterSamples => GetSampleListFromCollection<DataMaxPrinterSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ZebraPrinterSample> ZebraPrinterSamples => GetSampleListFromCollection<ZebraPrinterSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<IpcSample> IpcSamples => GetSampleListFromCollection<IpcSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<EpsonPrinterSample> EpsonPrinterSamples => GetSampleListFromCollection<EpsonPrinterSample>();

        /// <summary>
        /// Qualified types such as Resource.ResourceStatusMessageSample key their lists in the same
        /// way, with the qualified Type itself as the key.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<Resource.ResourceStatusMessageSample> ResourceStatusMessageSamples => GetSampleListFromCollection<Resource.ResourceStatusMessageSample>();

        /// <summary>
        /// WorkflowSample and WorkflowStepSample are the using aliases for the workflow status
        /// message types, the same types paired with the WorkflowStatus and WorkflowStepStatus keys
        /// in InterdependentSamplesMap.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<WorkflowSample> WorkflowStatusMessageSamples => GetSampleListFromCollection<WorkflowSample>();

        /// <summary>
        /// Workflow samples sent through AddInterdependentSample go into the shared workflow group,
        /// so they are not visible here or in WorkflowStatusMessageSamples.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<WorkflowStepSample> WorkflowStepStatusMessageSamples => GetSampleListFromCollection<WorkflowStepSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<SystemUpdates.SystemUpdateSample> SystemUpdateSamples => GetSampleListFromCollection<SystemUpdates.SystemUpdateSample>();
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<DeviceTrustPolicySample> DeviceTrustPolicySamples => GetSampleListFromCollection<DeviceTrustPolicySample>();
        
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<ToshibaPrinterSample> ToshibaPrinterSamples => GetSampleListFromCollection<ToshibaPrinterSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<IntelEmaDeviceAttributesSample> IntelEmaDeviceAttributesSamples => GetSampleListFromCollection<IntelEmaDeviceAttributesSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<NetworkSample> NetworkSamples => GetSampleListFromCollection<NetworkSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<EnterpriseContentSample> EnterpriseContentSamples => GetSampleListFromCollection<EnterpriseContentSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<Asset.AssetListSample> AssetListSamples => GetSampleListFromCollection<Asset.AssetListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<WindowsServerFeatureListSample> WindowsServerFeatureListSamples => GetSampleListFromCollection<WindowsServerFeatureListSample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<BaselineV2Sample> BaselineV2Sample => GetSampleListFromCollection<BaselineV2Sample>();

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<TargetedSystemUpdates.TargetedSystemUpdateListSample> TargetedSystemUpdateListSamples => GetSampleListFromCollection<TargetedSystemUpdates.TargetedSystemUpdateListSample>();
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<LocalUsersAndGroups.LocalUsersAndGroupsListSample> LocalUsersAndGroupsListSamples => GetSampleListFromCollection<LocalUsersAndGroups.LocalUsersAndGroupsListSample>();
        /// <summary>
        /// Like the others, this getter has no backing field and repeats the dictionary lookup on
        /// every read, so it reflects samples added after any earlier read.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public override List<WindowsServices.WindowsServiceListSample> WindowsServiceListSamples => GetSampleListFromCollection<WindowsServices.WindowsServiceListSample>();

        #endregion Interrogator Samples

        #region Enumerable

        /// <summary>
        /// Non-generic enumeration delegates to the generic iterator, so foreach over either
        /// interface sees the same lists.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>
        /// As an iterator method, it reads or converts no list until the caller advances, and it
        /// handles each list only when that list is reached. The lists come out in the order
        /// SampleCollections.Values gives them, one per stored type, including the
        /// InterdependentSample list when groups exist. Every stored list must hold
        /// InterrogatorTypedSample elements, since Cast throws InvalidCastException on the first
        /// element that isn't one.
        /// </summary>
        public IEnumerator<IList<InterrogatorTypedSample>> GetEnumerator()
        {
            // Because List<T> is invariant, only a list whose element type is exactly
            // InterrogatorTypedSample passes the as test. A List<MemorySample> is copied instead,
            // so edits made through the yielded list for such a type do not reach the stored
            // samples.
            foreach (IList list in SampleCollections.Values)
            {
                // A list stored with the base element type is exposed as it is; any other list is
                // copied into a new list of the base type.
                yield return list as IList<InterrogatorTypedSample> ?? list.Cast<InterrogatorTypedSample>().ToList();
            }
        }

        #endregion Enumerable

        /// <summary>
        /// Adds a range of Interrogator Samples.
        /// </summary>
        /// <typeparam name="T">Interrogator Sample Type.</typeparam>
        /// <param name="interrogatorSamples">Interrogator Sample List.</param>
        public void AddRange<T>(IEnumerable<T> interrogatorSamples) where T : InterrogatorTypedSample
        {
	        // Items are added one at a time in sequence order, all under the list for the declared
	        // T rather than each item's runtime type. AddRange<InterrogatorTypedSample> over mixed
	        // samples therefore fills a single base-typed list that none of the typed getters
	        // read. A null sequence throws NullReferenceException when foreach starts.
	        foreach (var interrogatorSample in interrogatorSamples)
	        {
		        // T is passed through by inference, so each call uses the same key as the rest of
		        // the batch.
		        Add(interrogatorSample);
	        }
        }

		/// <summary>
		/// Adds an Interrogator Sample.
		/// </summary>
		/// <typeparam name="T">Interrogator Sample Type.</typeparam>
		/// <param name="interrogatorTypedSample">Interrogator Sample.</param>
        public void Add<T>(T interrogatorTypedSample) where T : InterrogatorTypedSample
        {
	        // typeof(T) is the compile-time type argument, not interrogatorTypedSample.GetType().
	        // A ProfileListSample passed as InterrogatorTypedSample is filed under the base type
	        // and does not appear in ProfileListSamples.
	        Type type = typeof(T);

	        // The first sample of a type creates its list. That list is typed List<T> so that the
	        // as List<T> cast in GetSampleListFromCollection succeeds for it later. The append
	        // below relies on the list under typeof(T) being a List<T>, which this branch ensures
	        // for the lists it creates.
	        if (!SampleCollections.ContainsKey(type))
	        {
		        SampleCollections.Add(type, new List<T>());
	        }

	        // The key is passed explicitly, though it equals the default
	        // GetSampleListFromCollection would pick. A null sample is not checked and is stored
	        // as a null entry.
	        GetSampleListFromCollection<T>(type).Add(interrogatorTypedSample);
        }

        /// <summary>
        /// Files a sample into the shared InterdependentSample for its group instead of into its
        /// own typed list. It returns true when the sample's SampleType is a key of
        /// InterdependentSamplesMap, and false otherwise, with nothing stored. Trace: a sample with
        /// SampleType ApplicationListSamples finds no group for the seven-flag mask, so group G is
        /// created, filled and added. A later PolicyList sample maps to the same mask and joins G,
        /// and a WorkflowStatus sample maps to the two-flag mask and starts a second group.
        /// </summary>
        public bool AddInterdependentSample<T>(T interrogatorTypedSample) where T : InterrogatorTypedSample
        {
            // The argument must be non-null, since SampleType is read from it here. The lookup
            // compares the whole SampleType value with the keys, so a value with flags set beyond
            // a single key does not match.
            if (InterdependentSamplesMap.TryGetValue(interrogatorTypedSample.SampleType, out var sampleTuple)) 
            {
                // This is an upcast: it yields the same object, typed as the base class.
                var baseSample = (InterrogatorTypedSample)interrogatorTypedSample;
                if (baseSample != null)
                {
                    // An existing group for this mask is already held in SampleCollections, so
                    // only the sample needs adding.
                    if (InterdependentSamplesDictionary.TryGetValue(sampleTuple.types, out var interdependentSample))
                    {
                        // InterdependentSample is a class, since it derives from
                        // InterrogatorTypedSample. Adding to the instance found here therefore
                        // also changes the one already held in the InterdependentSamples list.
                        interdependentSample.Add(baseSample);
                    }
                    else
                    {
                        // For the first sample with this mask, a fresh group is made and the
                        // sample put in it before the group is registered.
                        interdependentSample = new InterdependentSample();
                        interdependentSample.Add(baseSample);

                        // Both registrations are needed. The dictionary entry lets later samples
                        // with the same mask find this group instead of creating a duplicate. The
                        // Add below files the group under typeof(InterdependentSample) so it shows
                        // in InterdependentSamples and in enumeration.
                        InterdependentSamplesDictionary.Add(sampleTuple.types, interdependentSample);
                        // T is inferred as InterdependentSample here, which selects the key that
                        // the InterdependentSamples getter reads.
                        Add(interdependentSample);
                    }
                    
                    // The sample itself is not added to its own typed list; within this class it
                    // is reachable through its group.
                    return true;
                }
            }
            
            // No list or group is touched on this path.
            return false;
        }

        /// <summary>
        /// This is the shared lookup for Add and every getter. Its constraint is BaseSample, wider
        /// than the InterrogatorTypedSample that Add requires. It returns null both when the key is
        /// missing and when the stored list isn't exactly List&lt;T&gt;, so callers cannot tell the
        /// two cases apart.
        /// </summary>
        private List<T> GetSampleListFromCollection<T>(Type type = null) where T : BaseSample
        {
	        // A caller passes a Type only to override the default; with null the key is T itself.
	        type ??= typeof(T);
	        // The boolean result is not used. On a miss, list stays null and the cast below yields
	        // null.
	        SampleCollections.TryGetValue(type, out IList list);
	        // as returns the same instance, not a copy, which is why the getters expose the live
	        // list.
	        return list as List<T>;
        }
    }
}

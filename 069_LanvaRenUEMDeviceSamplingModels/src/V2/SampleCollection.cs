using LanvaRen.UEM.DeviceSampling.Models.Utilities;
using LanvaRen.UEM.Extensions.Json;
using LanvaRen.UEM.DeviceSampling.Models.V2.MdmAgent;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Collection of samples from one or more devices.
    /// </summary>
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public partial class SampleCollection
    {
        #region error and message contents

        /// <summary>Key for invalid device type error</summary>
        public const string InvalidDeviceTypeErrorKey = "InvalidDeviceType";

        /// <summary>Error message of invalid device type</summary>
        public const string InvalidDeviceTypeError = "Invalid device type in request";

        /// <summary>
        /// Key for empty sample collection error
        /// </summary>
        public const string EmptySampleCollectionErrorKey = "EmptySampleCollection";

        /// <summary>
        /// Error for empty sample collection
        /// </summary>
        public const string EmptySampleCollectionError = "Empty sample collection request.";
        #endregion

        #region Sample Interdependent Types

        /// <summary>
        /// Super set of Samples that may be sent together.
        /// Any Samples that should be batched together can be added to
        /// this list and the processor can processes them together.
        /// Note, if ApplicationList processing needs to comprehend which ProfileList samples 
        /// were processed (or could do some work better if it knew about ProfileList samples),
        /// then those samples would need to be part of the set.
        /// </summary>
        internal const SampleTypes PolicyEngineInterdependentSample =
            SampleTypes.ApplicationListSamples |
            SampleTypes.ProfileListSamples |
            SampleTypes.PolicyProductListSamples |
            SampleTypes.PolicyEventActionListSample |
            SampleTypes.DeviceCustomAttribute |
            SampleTypes.ManagedAppList |
            SampleTypes.PolicyList;

        /// <summary>
        /// Set of workflow Samples that may be sent together.
        /// </summary>
        internal const SampleTypes WorkflowInterdependentSample =
            SampleTypes.WorkflowStatus |
            SampleTypes.WorkflowStepStatus;
        #endregion

        #region Private functions

        /// <summary>
        /// The static constructor runs once per process, before the first instance is created or
        /// any static member is used. All instances share the lookup tables it fills. If
        /// InitializeSampleCollection throws here, the type becomes unusable for the rest of the
        /// process and every later access throws TypeInitializationException.
        /// </summary>
        static SampleCollection()
        {
            // Static field initializers always run before this body, so the dictionaries below
            // already exist when the initializer fills them, even though they are declared later
            // in the file.
            InitializeSampleCollection();
        }
        #endregion

        #region Private functions

        /// <summary>
        /// These three Type-to-PropertyInfo tables are merged by SampleCollectionMapping on every
        /// read. Union removes only identical key/value pairs. If one sample type maps to two
        /// different properties across the tables, ToDictionary throws, so each type may map to
        /// only one property overall.
        /// </summary>
        private static readonly Dictionary<Type, PropertyInfo> InterrogatorSampleCollectionMappingDictionary = new Dictionary<Type, PropertyInfo>();
        /// <summary>
        /// This table is static and shared by every instance. It is written only during type
        /// initialization and is read afterwards.
        /// </summary>
        private static readonly Dictionary<Type, PropertyInfo> BaseSampleCollectionMappingDictionary = new Dictionary<Type, PropertyInfo>();
        /// <summary>
        /// This table is merged into SampleCollectionMapping after the interrogator and base
        /// tables. Duplicate keys follow the same rule as the other two tables.
        /// </summary>
        private static readonly Dictionary<Type, PropertyInfo> DeviceAttributeCollectionMappingDictionary = new Dictionary<Type, PropertyInfo>();
        /// <summary>
        /// Name lookups ignore case, so "SystemSamples" and "systemsamples" resolve to the same
        /// type. Two names that differ only in case cannot both be registered, and a duplicate Add
        /// throws during initialization.
        /// </summary>
        private static readonly Dictionary<string, Type> InterrogatorSampleTypesDictionary = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// This table uses the same case-insensitive ordinal comparison as the interrogator name
        /// table, so it has the same duplicate-name rule.
        /// </summary>
        private static readonly Dictionary<string, Type> BaseSampleTypesDictionary = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Name lookups in this table are case-insensitive and culture-independent.
        /// </summary>
        private static readonly Dictionary<string, Type> DeviceAttributeTypesDictionary = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// This is the reverse lookup from a sample type to its name. It uses default Type
        /// equality, so each concrete type, including each closed generic such as
        /// SelectiveSample&lt;ProfileListSample&gt;, has its own entry.
        /// </summary>
        private static readonly Dictionary<Type, string> SampleTypeToNameDictionary = new Dictionary<Type, string>();
        #endregion

        #region Public Properties

        /// <summary>
        /// Read a dictionary that gives the mapping of Samples to PropertyInfo to get or set sample collections.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public static IReadOnlyDictionary<Type, PropertyInfo> SampleCollectionMapping =>
            InterrogatorSampleCollectionMappingDictionary
                .Union(BaseSampleCollectionMappingDictionary)
                .Union(DeviceAttributeCollectionMappingDictionary)
                .ToDictionary((x) => x.Key, (y) => y.Value);

        /// <summary>
        /// The interrogator sample types this class holds lists of; the validator reports the
        /// failures of those lists under this name.
        /// </summary>
        public static IEnumerable<Type> InterrogatorTypedSamples => InterrogatorSampleCollectionMappingDictionary.Keys;

        /// <summary>
        /// The other sample types this class holds lists of.
        /// </summary>
        public static IEnumerable<Type> BaseSamples => BaseSampleCollectionMappingDictionary.Keys;

        /// <summary>
        /// The device attribute types this class holds, alone or in lists.
        /// </summary>
        public static IEnumerable<Type> DeviceAttributes => DeviceAttributeCollectionMappingDictionary.Keys;

        /// <summary>
        /// Gets or sets the guid that represents the user/owner of the enrollment.
        /// </summary>
        /// <value>
        /// The guid that represents the user/owner of the enrollment.
        /// </value>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public Guid? EnrollmentUserUuid { get; set; }

        /// <summary>
        /// Gets or sets the guid that represents the location group the enrollmnet is a part of.
        /// </summary>
        /// <value>
        /// The guid that represents the location group the enrollmnet is a part of.
        /// </value>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public Guid? OrganizationGroupUuid { get; set; }

        /// <summary>
        /// This value is omitted from System.Text.Json output when null. Unlike TenantUuid and
        /// DeviceUuid, it is nullable, so "not reported" stays distinct from an empty value.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public string ReportedUdid { get; set; }

        /// <summary>
        /// Gets or sets the tenant guid of the request (set by audit middleware).
        /// </summary>
        /// <value>
        /// The tenant uuid from the audit header.
        /// </value>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]

        public Guid TenantUuid { get; set; }

        /// <summary>
        /// Gets or sets the device uuid for the sample collection.
        /// </summary>
        /// <value>
        /// The device uuid for the sample collection.
        /// </value>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]

        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// Gets or sets the location group uuid for the uuids of the parent organization groups of this device
        /// </summary>
        /// <value>
        /// The list of parent organization group uuids is used to update the device attribute  
        /// to be used in IBE client to check if a device is in an organization group in hierarchy
        /// </value>
        [Obsolete("CRSVC-37697 Parent Organization Group Uuids should be updated via DST API")]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public List<Guid> ParentOrganizationGroupUuids { get; set; }

        /// <summary>
        /// Gets or sets the device type in the message
        /// </summary>
        [JsonConverter(typeof(Utilities.SystemTextJsonUpperSnakeCaseConverter))]
        [Newtonsoft.Json.JsonConverter(typeof(Utilities.NewtonSoftUpperSnakeCaseConverter))]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public string DeviceType { get; set; }

        /// <summary>
        /// Gets the total number of samples of all types in the collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.Always)]
        [JsonConverter(typeof(NumberConverter<int>))]

        public int Count
        {
            // There is no setter, and System.Text.Json always ignores this property, so a value in
            // an incoming payload can never set the count.
            get
            {
                // The count is recomputed on every read, so it reflects the lists as they are now.
                // Callers that read it in a loop pay for the full recount each time.
                return this.SampleCount();
            }
        }

        #region Sample Collections

        /// <summary>
        /// Gets or sets the collection of CellSignalQualitySample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<CellSignalQualitySample> CellSignalQualitySamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of CellSignalQualitySample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<CellSignalQualitySampleV2> CellSignalQualitySamplesV2 { get; set; }

        /// <summary>
        /// Gets or sets the collection of GpsCoordinateSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<GpsCoordinateSample> GPSCoordinateSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of GpsExtendedCoordinateSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<GpsExtendedCoordinateSample> GPSExtendedCoordinateSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of MemorySample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<MemorySample> MemorySamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of NetworkAdapterSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<NetworkAdapterSample> NetworkAdapterSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of NetworkWlanSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<NetworkWlanSample> NetworkWLANSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of NetworkWlanSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<NetworkWlanSampleV2> NetworkWLANSamplesV2 { get; set; }

        /// <summary>
        /// Gets or sets the collection of PowerSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<PowerSample> PowerSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of PowerSampleV2 objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<PowerSampleV2> PowerSamplesV2 { get; set; }

        /// <summary>
        /// Gets or sets the collection of SystemSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SystemSample> SystemSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of SystemSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SystemSampleV2> SystemSamplesV2 { get; set; }

        /// <summary>
        /// Gets or sets the collection of SystemSampleV3 objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SystemSampleV3> SystemSamplesV3 { get; set; }

        /// <summary>
        /// Gets or sets the collection of SystemSampleV4 objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SystemSampleV4> SystemSamplesV4 { get; set; }

        /// <summary>
        /// Gets or sets the collection of SystemSampleV5 objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SystemSampleV5> SystemSamplesV5 { get; set; }

        /// <summary>
        /// Gets or sets the collection of SystemSampleV6 objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SystemSampleV6> SystemSamplesV6 { get; set; }

        /// <summary>
        /// Gets or sets the collection of SystemSampleV7 objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SystemSampleV7> SystemSamplesV7 { get; set; }

        /// <summary>
        /// Gets or sets the collection of SystemSampleV8 objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SystemSampleV8> SystemSamplesV8 { get; set; }

        /// <summary>
        /// Gets or sets the collection of SystemSampleV9 objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SystemSampleV9> SystemSamplesV9 { get; set; }

        /// <summary>
        /// Gets or sets the collection of SystemSampleV10 objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SystemSampleV10> SystemSamplesV10 { get; set; }

        /// <summary>
        /// Gets or sets the collection of CallLogSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<CallLogSample> CallLogSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of SmsLogSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SmsLogSample> SMSLogSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of CellInformationSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<CellInformationSample> CellInformationSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of BluetoothInformationSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<BluetoothInformationSample> BluetoothInformationSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of ApplicationListSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ApplicationListSample> ApplicationListSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of SelectiveApplicationListSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SelectiveApplicationListSample> SelectiveApplicationListSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of CertificateListSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<CertificateListSample> CertificateListSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of SecurityInformationSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SecurityInformationSample> SecurityInformationSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of WindowsInformationSamples objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<WindowsInformationSample> WindowsInformationSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of Eas Samples.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<EasSample> EasSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of profile list samples
        /// </summary>

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ProfileListSample> ProfileListSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of selective profile list samples
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SelectiveSample<ProfileListSample>> SelectiveProfileListSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of RestrictionsSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<RestrictionsSample> RestrictionsSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of ProvisioningProfile objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ProvisioningProfileListSample> ProvisioningProfileListSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of ManagedApplicationListSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ManagedApplicationListSample> ManagedApplicationListSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of SelectiveManagedApplicationListSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SelectiveManagedApplicationListSample> SelectiveManagedApplicationListSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of SelectiveManagedMediaSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SelectiveManagedMediaListSample> SelectiveManagedMediaListSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of P2PBranchCacheSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<P2PBranchCacheSample> P2PBranchCacheSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of SelectiveSample of P2PBranchCacheSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SelectiveSample<P2PBranchCacheSample>> P2PBranchCacheSelectiveSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of ManagedMediaListSample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ManagedMediaListSample> ManagedMediaListSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of MobileDataUsage objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<MobileDataUsageSample> MobileDataUsageSamples { get; set; }

        /// <summary>
        /// Gets or sets the collection of VMInstances objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<VMInstanceList> VMInstanceList { get; set; }

        /// <summary>
        /// Gets or sets the collection of DeviceCapabilitySample objects.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<DeviceCapabilitySample> DeviceCapabilitySamples { get; set; }

        /// <summary>
        /// A null list is left out of the output, while an empty list is written as []. This keeps
        /// "not sent" distinct from "sent with no samples".
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<DiskEncryptionSample> DiskEncryptionSamples { get; set; }

        /// <summary>
        /// This collection is separate from DiskEncryptionSamples because it holds a different
        /// element type. Each list is serialized under its own property name and is omitted when
        /// null.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<DiskEncryptionV2Sample> DiskEncryptionV2Samples { get; set; }

        /// <summary>
        /// This is a third, separate disk encryption list with its own element type. It is omitted
        /// from output when null and written as [] when empty.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<DiskEncryptionV3Sample> DiskEncryptionV3Samples { get; set; }

        /// <summary>
        /// Feedback samples are omitted when null. An empty list is still serialized.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ManagedApplicationFeedbackSample> ManagedApplicationFeedbackSamples { get; set; }

        /// <summary>
        /// The selective feedback list is kept apart from ManagedApplicationFeedbackSamples because
        /// the element type differs. It is omitted when null.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SelectiveManagedApplicationFeedbackSample> SelectiveManagedApplicationFeedbackSamples { get; set; }

        /// <summary>
        /// Policy List Sample collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<PolicyListSample> PolicyListSamples { get; set; }

        /// <summary>
        /// Policy Product List Sample collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<PolicyProductListSample> PolicyProductListSamples { get; set; }

        /// <summary>
        /// Collected Metrics Sample collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<CollectedMetricsSample> CollectedMetricsSamples { get; set; }

        /// <summary>
        /// The list is omitted from System.Text.Json output when null. An empty list is still
        /// written.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ActivationLockBypassCodeSample> ActivationLockBypassCodeSamples { get; set; }

        /// <summary>
        /// DeviceCustomAttribute is part of PolicyEngineInterdependentSample, so custom attribute
        /// samples belong to the set that may be batched with application and profile list samples.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<DeviceCustomAttributeListSample> DeviceCustomAttributeListSamples { get; set; }

        /// <summary>
        /// Sensor list samples
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SensorListSample> SensorListSamples { get; set; }

        /// <summary>
        /// Windows Wmi Samples
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<WindowsWmiSample> WindowsWmiSamples { get; set; }

        /// <summary>
        /// Available os updates samples
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<AvailableOSUpdatesListSample> AvailableOsUpdatesListSamples { get; set; }

        /// <summary>
        /// Scheduled Os Update Results samples
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ScheduleOsUpdateResultsListSample> ScheduleOsUpdateResultsListSamples { get; set; }

        /// <summary>
        /// Scheduled Os Update Results samples
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ScheduleOsUpdateResultsSample> ScheduleOsUpdateResultsSamples { get; set; }

        /// <summary>
        /// Scheduled Os Update Results samples
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<SelectiveSample<ScheduleOsUpdateResultsSample>> SelectiveScheduleOsUpdateResultsSamples { get; set; }

        /// <summary>
        /// The list is omitted from output when null. An empty list is written as [], which keeps
        /// it distinct from a collection that never carried this sample kind.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<OsUpdateStatusListSample> OsUpdateStatusListSamples { get; set; }

        /// <summary>
        /// Health Attestation samples
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<HealthAttestationSample> HealthAttestationSample { get; set; }

        /// <summary>
        /// Managed License List Sample Collection
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ManagedLicenseListSample> ManagedLicenseListSamples { get; set; }

        /// <summary>
        /// Managed License List Sample Collection
        /// </summary>

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ManagedLicenseListSampleV2> ManagedLicenseListSamplesV2 { get; set; }

        /// <summary>
        /// User List Sample Collection
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<UserListSample> UserListSamples { get; set; }

        /// <summary>
        /// Policy Event Action List Sample collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<PolicyEventActionListSample> PolicyEventActionListSample { get; set; }

        /// <summary>
        /// File Action List Sample collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<FileActionListSample> FileActionListSamples { get; set; }

        /// <summary>
        /// Event Action List Sample collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<EventActionListSample> EventActionListSamples { get; set; }

        /// <summary>
        /// Product job list sample collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ProductJobListSample> ProductJobListSamples { get; set; }

        /// <summary>
        /// Product compliance entries collection.
        /// </summary>

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ProductComplianceEntity> ProductComplianceEntries { get; set; }

        /// <summary>
        /// BIOS sample collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<BiosSample> BiosSamples { get; set; }

        /// <summary>
        /// User Data Sample collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<UserDataSample> UserDataSamples { get; set; }
        /// <summary>
        /// Oem update list sample collection from samsung L platform devices.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<OemUpdateListSample> OemUpdateListSamples { get; set; }

        /// <summary>
        /// Polymorphic interdependent samples.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(ItemConverterType = typeof(InterdependentSampleConverter))]
        [JsonConverter(typeof(SystemTextJsonInterdependentSampleConverter))]
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<InterdependentSample> InterdependentSamples { get; set; }

        /// <summary>
        /// Windows Security Information collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<WindowsSecurityInformationSample> WindowsSecurityInformationSample { get; set; }

        /// <summary>
        /// Windows V2 Security Information collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<WindowsSecurityInformationSampleV2> WindowsSecurityInformationSampleV2 { get; set; }

        /// <summary>
        /// Compliance Sample Collection
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<BaselineSample> BaselineSample { get; set; }

        /// <summary>
        /// Device Compliance Attribute Sample Collection
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<DeviceComplianceAttributeSample> DeviceComplianceAttributeSamples { get; set; }


        /// <summary>
        /// Compliance log Sample Collection
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ComplianceLogSample> ComplianceLogSample { get; set; }

        /// <summary>
        /// IBeacon Sample Collection
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<DeviceIBeaconAreaSample> DeviceIBeaconAreaSample { get; set; }

        /// <summary>
        /// Device Location Sample Collection
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<DeviceLocationSample> DeviceLocationSample { get; set; }

        /// <summary>
        /// Device Profile Sample Collection
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<DeviceProfileDevicePoolSample> DeviceProfileDevicePoolSample { get; set; }

        /// <summary>
        /// OnDeviceCompliance Sample Collection
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<OnDeviceComplianceSample> OnDeviceComplianceSamples { get; set; }

        /// <summary>
        /// Windows Device Status Samples
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<WindowsDeviceStatusSample> WindowsDeviceStatusSample { get; set; }


        /// <summary>
        /// Windows Security Information collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<WindowsSecurityInformationSampleV3> WindowsSecurityInformationSampleV3 { get; set; }

        /// <summary>
        /// Time Window Samples Collection
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<TimeWindowSample> TimeWindowSamples { get; set; }

        /// <summary>
        /// Script sample collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]

        public virtual List<ScriptSample> ScriptSamples { get; set; }

        /// <summary>
        /// Printer sample collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<DataMaxPrinterSample> DataMaxPrinterSamples { get; set; }
        /// <summary>
        /// Printer sample collection.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<ZebraPrinterSample> ZebraPrinterSamples { get; set; }


        #endregion

        #endregion
    }
}

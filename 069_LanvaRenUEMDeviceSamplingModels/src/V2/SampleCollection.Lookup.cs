/*
 * Holds a device's samples as typed lists and single device attributes, and finds them by element
 * type through static maps built by reflection. InitializeSampleCollection scans the public
 * properties once and sorts them into three groups: lists of InterrogatorTypedSample, lists of
 * BaseSample, and DeviceAttribute properties (single or list). For each group it fills a
 * type-to-PropertyInfo map and a short-name-to-type map, and it fills one shared
 * type-to-property-name map. The instance lookups, enumerators and SampleCount read properties
 * through these maps, so they find nothing until the maps are filled. Validation runs the shared
 * Validator instance over the whole object and then either throws or groups the failures by key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DeviceSampling.Models.V2.Application;
using LanvaRen.UEM.DeviceSampling.Models.V2.Asset;
using LanvaRen.UEM.DeviceSampling.Models.V2.Content;
using LanvaRen.UEM.DeviceSampling.Models.V2.Resource;
using LanvaRen.UEM.DeviceSampling.Models.V2.Workflow;
using LanvaRen.UEM.DeviceSampling.Models.V2.Notifications;
using LanvaRen.UEM.DeviceSampling.Models.V2.SystemUpdates;
using LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    public partial class SampleCollection
    {
        /// <summary>
        /// WhenWritingNull drops a null list from serialized JSON, while an empty list is still
        /// written as an empty array.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<EpsonPrinterSample> EpsonPrinterSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<ToshibaPrinterSample> ToshibaPrinterSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<IpcSample> IpcSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<Models.V2.Resource.ResourceStatusMessageSample> ResourceStatusMessageSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<Models.V2.Workflow.WorkflowStatusMessageSample> WorkflowStatusMessageSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<SelectiveSample<Models.V2.Workflow.WorkflowStatusMessageSample>> WorkflowSelectiveStatusMessageSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<WorkflowStepStatusMessageSample> WorkflowStepStatusMessageSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<SelectiveSample<Models.V2.Workflow.WorkflowStepStatusMessageSample>> WorkflowStepSelectiveStatusMessageSamples { get; set; }

        /// <summary>
        /// Unlike most neighbouring properties this one has no JsonIgnore, so a null value is
        /// written out as a JSON null.
        /// </summary>
        public virtual List<SelectiveSample<Models.V2.Content.ContentStatusSample>> ContentStatusSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<Models.V2.SystemUpdates.SystemUpdateSample> SystemUpdateSamples { get; set; }

        /// <summary>
        /// Also written even when null, and keyed in the maps by the closed SelectiveSample type,
        /// not by SystemUpdateSampleV2.
        /// </summary>
        public virtual List<SelectiveSample<SystemUpdateSampleV2>> SelectiveSystemUpdateSample { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<DeviceTrustPolicySample> DeviceTrustPolicySamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<DynamicSample> DynamicSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<IntelEmaDeviceAttributesSample> IntelEmaDeviceAttributesSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public List<Models.V2.GooglePubSubSample.GoogleDevicePubSubSample> GoogleDevicePubSubSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<SelectiveSample<Models.V2.DeclarativeManagement.AppleClientCapabilitySample>> SelectiveAppleClientCapabilitySamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<NetworkSample> NetworkSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<EnterpriseContentSample> EnterpriseContentSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<Models.V2.Asset.AssetListSample> AssetListSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<SelectiveSample<Models.V2.Asset.AssetListSampleV2>> SelectiveAssetListV2Samples { get; set; }

        /// <summary>
        /// Written as null when unset, like ContentStatusSamples.
        /// </summary>
        public virtual List<SelectiveSample<CertificateListSampleV2>> SelectiveCertificateListV2Samples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<ApplicationDeploymentParametersSample> ApplicationDeploymentParametersSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<SelectiveSample<ApplicationDeploymentParametersSample>> SelectiveApplicationDeploymentParametersSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<WindowsServerFeatureListSample> WindowsServerFeatureListSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<SelectiveSample<Models.V2.DeclarativeManagement.SubscribedStatusItemSample>> SelectiveSubscribedStatusItemSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<Models.V2.TargetedSystemUpdates.TargetedSystemUpdateListSample> TargetedSystemUpdateListSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<SelectiveSample<Models.V2.TargetedSystemUpdates.TargetedSystemUpdateSample>> SelectiveTargetedSystemUpdateSamples { get; set; }

        /// <summary>
        /// A single attribute rather than a list; InitializeSampleCollection registers it under its
        /// own property type, and Any treats it as present whenever it is non-null.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual DeviceActivityAttribute DeviceActivityAttribute { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public DefaultAttribute DefaultAttribute { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual UsersAndAccountsAttribute UsersAndAccountsAttribute { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public DeviceCicoAttribute DeviceCicoAttribute { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public CoreAttribute CoreAttribute { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Notification Notification { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public Network Network { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public SystemInformation SystemInformation { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public NotificationV2 NotificationV2 { get; set; }

        /// <summary>
        /// The property name is stored verbatim in the type-to-name map, so GetSampleName returns
        /// the singular "BaselineV2Sample" for this list.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<BaselineV2Sample> BaselineV2Sample { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<LocalUsersAndGroups.LocalUsersAndGroupsListSample> LocalUsersAndGroupsListSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<WindowsServices.WindowsServiceListSample> WindowsServiceListSamples { get; set; }

        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public virtual List<SelectiveSample<WindowsServices.WindowsServiceSample>> SelectiveWindowsServiceSamples { get; set; }

        /// <summary>
        /// Keys are CLR short type names (Type.Name), not property names. The interrogator table is
        /// tried first, then the base-sample table, then the device attributes, and the first hit
        /// wins; on a miss the out value is left null.
        /// </summary>
        public static bool TryGetSampleType(string sample, out Type sampleType) =>
            InterrogatorSampleTypesDictionary.TryGetValue(sample, out sampleType)
            || BaseSampleTypesDictionary.TryGetValue(sample, out sampleType)
            || DeviceAttributeTypesDictionary.TryGetValue(sample, out sampleType);

        /// <summary>
        /// Get all sample names without sample prefix, which yields the prop names used by backend.
        /// </summary>
        public static List<string> GetAllSampleNames() => SampleTypeToNameDictionary.Values.ToList();

        /// <summary>
        /// Maps a registered element type to the property that holds it, e.g. EpsonPrinterSample
        /// gives "EpsonPrinterSamples"; the indexer throws KeyNotFoundException for a type that was
        /// never registered.
        /// </summary>
        public static string GetSampleName(Type sampleType) => SampleTypeToNameDictionary[sampleType];

        protected Dictionary<Type, IList> SampleCollections { get; set; } = new Dictionary<Type, IList>();

        protected Dictionary<SampleTypes, InterdependentSample> InterdependentSamplesDictionary { get; set; } = new Dictionary<SampleTypes, InterdependentSample>();

        /// <summary>
        /// Checks only that the type is registered, not that any samples are present, and throws
        /// instead of returning false.
        /// </summary>
        public bool CheckSample(Type type)
        {
            if (InterrogatorSampleCollectionMappingDictionary.ContainsKey(type)
                || BaseSampleCollectionMappingDictionary.ContainsKey(type)
                || DeviceAttributeCollectionMappingDictionary.ContainsKey(type))
            {
                return true;
            }

            throw new InvalidOperationException($"Sample type:{type} does not exist.");
        }

        /// <summary>
        /// Same registration check as CheckSample, but reports an unknown type with false instead
        /// of an exception.
        /// </summary>
        public bool TryCheckSample(Type type)
        {
            if (InterrogatorSampleCollectionMappingDictionary.ContainsKey(type)
                || BaseSampleCollectionMappingDictionary.ContainsKey(type)
                || DeviceAttributeCollectionMappingDictionary.ContainsKey(type))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Validate the SampleCollection.
        /// </summary>
        /// <returns>true if the collection is valid</returns>
        /// <exception cref="InvalidOperationException">thrown if the collection is invalid</exception>
        public bool Validate()
        {
            // Every rule of the shared validator runs against this whole object in one pass.
            var validationResults = Validator.Instance.Validate(this);
            if (validationResults.IsValid)
            {
                return true;
            }
            else
            {
                // The message is the text of the validation result, which lists every failure.
                throw new InvalidOperationException($"{validationResults}");
            }
        }

        /// <summary>
        /// Validate the SampleCollection.
        /// </summary>
        /// <returns>true if the collection is valid; otherwise false, the error message of the collection and the errors grouped by key</returns>
        public (bool, string, Dictionary<string, HashSet<string>>) TryValidate()
        {
            // Uses the same validator as Validate, but turns the failures into keyed groups
            // instead of throwing.
            var validationResults = Validator.Instance.Validate(this);
            if (validationResults.IsValid)
            {
                return (true, null, null);
            }

            // Holds one entry per sample type: the SampleTime failure with the largest overrun.
            var sampleTimeErrors = new Dictionary<string, SampleTimeValidator.SampleTimeValidationError>();
            var errors = new Dictionary<string, HashSet<string>>();
            // Only failures that carry CustomState are grouped, and failures without it appear
            // only in the summary string returned at the end.
            foreach (var failure in validationResults.Errors.Where(error => error.CustomState != null))
            {
                // Because Dictionary.Add is used, a second DeviceType failure with custom state
                // raises ArgumentException instead of adding to the existing set.
                if (failure.PropertyName == "DeviceType")
                {
                    errors.Add(InvalidDeviceTypeErrorKey, new HashSet<string> { failure.ErrorMessage });
                }
                else if (failure.PropertyName == "Count")
                {
                    // A failure on the Count property is filed under the empty-collection key,
                    // with the same single-add rule as DeviceType.
                    errors.Add(EmptySampleCollectionErrorKey, new HashSet<string> { failure.ErrorMessage });
                }
                else
                {
                    // Takes the last segment of the property path, so
                    // "EpsonPrinterSamples[2].SampleTime" matches "SampleTime".
                    if (failure.PropertyName.Split('.').Last() == "SampleTime"
                        && failure.CustomState is SampleTimeValidator.SampleTimeValidationError sampleTimeError)
                    {
                        // Keeps the worst overrun per sample type. If failures for one type exceed
                        // by 5 days and then by 3, the 5-day failure is stored and continues. The
                        // 3-day failure does not pass the comparison and drops through to the
                        // sampleName grouping below.
                        if (!sampleTimeErrors.TryGetValue(sampleTimeError.SampleType, out var existingError)
                            || sampleTimeError.SampleTimeExceedsBy > existingError.SampleTimeExceedsBy)
                        {
                            sampleTimeErrors[sampleTimeError.SampleType] = sampleTimeError;
                            continue;
                        }
                    }

                    // The lookup is case-sensitive and finds only a public property named exactly
                    // sampleName. If the CustomState object has none, the failure is left out of
                    // the dictionary.
                    var sampleNameProperty = failure.CustomState.GetType().GetProperty("sampleName");
                    if (sampleNameProperty != null)
                    {
                        var sampleName = (string)sampleNameProperty.GetValue(failure.CustomState, null);
                        // Using HashSet means identical messages for the same sample name are
                        // stored only once.
                        if (errors.TryGetValue(sampleName, out var messages))
                        {
                            messages.Add(failure.ErrorMessage.ToString());
                        }
                        else
                        {
                            errors.Add(sampleName, new HashSet<string> { failure.ErrorMessage.ToString() });
                        }
                    }
                }
            }

            if (sampleTimeErrors.Any())
            {
                // Each entry becomes "type,days", with days formatted to two decimals in the
                // current culture. For example, an overrun of 1 day 12 hours gives "X,1.50" for
                // sample type X.
                var sampleTimeMessages = sampleTimeErrors.Select(entry =>
                    string.Join(",", entry.Key, entry.Value.SampleTimeExceedsBy.TotalDays.ToString("F")));
                errors.Add("SampleTimeValidationErrors", new HashSet<string>(sampleTimeMessages));
            }

            // A failed result always returns both the full summary text and the grouped
            // dictionary, which may be empty if no failure carried custom state.
            return (false, validationResults.ToString(), errors);
        }

        /// <summary>
        /// A list counts as present only if it holds at least one element, and a null list gives a
        /// null Count, which compares as false.
        /// </summary>
        public bool Any(Type sampleType)
        {
            if (InterrogatorSampleCollectionMappingDictionary.TryGetValue(sampleType, out var info)
                && (info.GetValue(this) as IList)?.Count > 0)
            {
                return true;
            }

            if (BaseSampleCollectionMappingDictionary.TryGetValue(sampleType, out info)
                && (info.GetValue(this) as IList)?.Count > 0)
            {
                return true;
            }

            // Device attributes only need a non-null property value, so an empty list of
            // attributes still returns true here.
            return DeviceAttributeCollectionMappingDictionary.TryGetValue(sampleType, out info) && info.GetValue(this) != null;
        }

        /// <summary>
        /// Looks only at interrogator and base-sample lists, so device attributes are never
        /// returned here. An empty list counts as a miss, and on any miss the out value is null.
        /// </summary>
        public bool TryGetValue(Type sample, out IList sampleList)
        {
            if (InterrogatorSampleCollectionMappingDictionary.TryGetValue(sample, out var info))
            {
                sampleList = info.GetValue(this) as IList;
                if (sampleList?.Count > 0)
                {
                    return true;
                }
            }

            if (BaseSampleCollectionMappingDictionary.TryGetValue(sample, out info))
            {
                sampleList = info.GetValue(this) as IList;
                if (sampleList?.Count > 0)
                {
                    return true;
                }
            }

            sampleList = null;
            return false;
        }

        /// <summary>
        /// Evaluated lazily; each property is read only as the caller enumerates, and null or empty
        /// lists are skipped.
        /// </summary>
        public IEnumerable<(Type, List<InterrogatorTypedSample>)> GetAllInterrogatorTypedSamples()
        {
            foreach (var pair in InterrogatorSampleCollectionMappingDictionary)
            {
                if (pair.Value.GetValue(this) is object sampleObject)
                {
                    // Cast cannot fail, because registration admits only lists whose element type
                    // derives from InterrogatorTypedSample. ToList makes a copy, so changing the
                    // yielded list leaves the property untouched.
                    var sampleList = (sampleObject as IEnumerable).Cast<InterrogatorTypedSample>().ToList();
                    if (sampleList.Count > 0)
                    {
                        yield return (pair.Key, sampleList);
                    }
                }
            }
        }

        /// <summary>
        /// Same lazy, copy-and-skip-empty pattern as the interrogator enumerator, over the
        /// base-sample lists.
        /// </summary>
        public IEnumerable<(Type, List<BaseSample>)> GetAllBaseSamples()
        {
            foreach (var pair in BaseSampleCollectionMappingDictionary)
            {
                if (pair.Value.GetValue(this) is object sampleObject)
                {
                    var sampleList = (sampleObject as IEnumerable).Cast<BaseSample>().ToList();
                    if (sampleList.Count > 0)
                    {
                        yield return (pair.Key, sampleList);
                    }
                }
            }
        }

        /// <summary>
        /// Yields one pair per element for list properties and one pair for a single attribute, so
        /// the caller always sees individual attributes.
        /// </summary>
        public IEnumerable<(Type, DeviceAttribute)> GetAllDeviceAttributes()
        {
            foreach (var pair in DeviceAttributeCollectionMappingDictionary)
            {
                if (pair.Value.GetValue(this) is object sampleObject)
                {
                    if (sampleObject is IList sampleList)
                    {
                        // OfType skips null elements, so a list holding nulls yields fewer pairs
                        // than its Count.
                        foreach (DeviceAttribute sample in sampleList.OfType<DeviceAttribute>())
                        {
                            yield return (pair.Key, sample);
                        }
                    }
                    else
                    {
                        yield return (pair.Key, sampleObject as DeviceAttribute);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the raw property value, so T must be the property type, such as
        /// List&lt;EpsonPrinterSample&gt;, and not the element type. A mismatched T throws
        /// InvalidCastException.
        /// </summary>
        public bool TryGetValueForType<T>(Type sample, out T sampleObj)
        {
            // Unlike TryGetValue, this covers device attributes too, and an empty but non-null
            // list counts as found.
            if (InterrogatorSampleCollectionMappingDictionary.TryGetValue(sample, out var info)
                || BaseSampleCollectionMappingDictionary.TryGetValue(sample, out info)
                || DeviceAttributeCollectionMappingDictionary.TryGetValue(sample, out info))
            {
                var objectValue = info.GetValue(this);
                if (objectValue == null)
                {
                    sampleObj = default;
                    return false;
                }

                sampleObj = (T)objectValue;
                return true;
            }

            sampleObj = default;
            return false;
        }

        /// <summary>
        /// GetProperties returns public properties only, so the protected dictionaries above are
        /// never scanned. The shared type-to-name map uses Add, which throws if two properties have
        /// the same element type and also makes a second run throw on keys already present. The
        /// maps therefore have to be filled exactly once.
        /// </summary>
        private static void InitializeSampleCollection()
        {
            foreach (var propertyInfo in typeof(SampleCollection).GetProperties())
            {
                // The interrogator check comes first, so an element type that also derives from
                // BaseSample is registered only as an interrogator sample.
                if (propertyInfo.PropertyType.IsGenericType 
                    && propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(List<>)
                    && typeof(InterrogatorTypedSample).IsAssignableFrom(propertyInfo.PropertyType.GetGenericArguments().Single()))
                {
                    var sampleType = propertyInfo.PropertyType.GetGenericArguments()[0];
                    InterrogatorSampleCollectionMappingDictionary[sampleType] = propertyInfo;
                    InterrogatorSampleTypesDictionary[sampleType.Name] = sampleType;
                    SampleTypeToNameDictionary.Add(sampleType, propertyInfo.Name);
                }
                else if (propertyInfo.PropertyType.IsGenericType
                         && propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(List<>)
                         && typeof(BaseSample).IsAssignableFrom(propertyInfo.PropertyType.GetGenericArguments().Single()))
                {
                    // Reached only for list element types that are not InterrogatorTypedSample.
                    var sampleType = propertyInfo.PropertyType.GetGenericArguments()[0];
                    BaseSampleCollectionMappingDictionary[sampleType] = propertyInfo;
                    BaseSampleTypesDictionary[sampleType.Name] = sampleType;
                    SampleTypeToNameDictionary.Add(sampleType, propertyInfo.Name);
                }
                else
                {
                    // The two checks in this branch are independent, but a List<> is never itself
                    // a DeviceAttribute, so at most one of them applies to a given property.
                    if (propertyInfo.PropertyType.IsGenericType
                        && propertyInfo.PropertyType.GetGenericTypeDefinition() == typeof(List<>)
                        && typeof(DeviceAttribute).IsAssignableFrom(propertyInfo.PropertyType.GetGenericArguments().Single()))
                    {
                        var sampleType = propertyInfo.PropertyType.GetGenericArguments()[0];
                        DeviceAttributeCollectionMappingDictionary[sampleType] = propertyInfo;
                        DeviceAttributeTypesDictionary[sampleType.Name] = sampleType;
                        SampleTypeToNameDictionary.Add(sampleType, propertyInfo.Name);
                    }

                    // Registers single-object attributes such as CoreAttribute under the
                    // property's declared type.
                    if (typeof(DeviceAttribute).IsAssignableFrom(propertyInfo.PropertyType))
                    {
                        var sampleType = propertyInfo.PropertyType;
                        DeviceAttributeCollectionMappingDictionary[sampleType] = propertyInfo;
                        DeviceAttributeTypesDictionary[sampleType.Name] = sampleType;
                        SampleTypeToNameDictionary.Add(sampleType, propertyInfo.Name);
                    }
                }
            }
        }

        /// <summary>
        /// The attribute enumerator already yields one entry per attribute, so each entry adds 1.
        /// For example, interrogator lists of 3 and 3, one attribute and a base list of 2 give 9.
        /// </summary>
        private int SampleCount()
        {
            var numInterrogatorSamples = GetAllInterrogatorTypedSamples().Sum(x => x.Item2.Count);
            var numDeviceAttributes = GetAllDeviceAttributes().Sum(attr => attr.Item2 is IList list ? list.Count : 1);
            var numBaseSamples = GetAllBaseSamples().Sum(x => x.Item2.Count);

            return numInterrogatorSamples + numDeviceAttributes + numBaseSamples;
        }
    }
}

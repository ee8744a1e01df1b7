/*
 * Defines the FluentValidation rules a SampleCollection must pass, all registered in the nested
 * Validator's constructor and run in the order written. Two guard rules check the collection's
 * Count and DeviceType. Four rules walk the grouped samples returned by
 * GetAllInterrogatorTypedSamples, GetAllBaseSamples and GetAllDeviceAttributes to check sample
 * times and IncludeProperties. The rest hand each sample property to that sample type's own
 * validator through a custom action built by ValidateAndUpdateCustomStateForSampleCollection or
 * ValidateAndUpdateCustomState. Each per-property rule is skipped when its property is null, and
 * collections of SelectiveSample<T> wrappers are opened with child rules so their wrapped Samples
 * are checked one by one.
 */
using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
using LanvaRen.UEM.DeviceSampling.Models.V2.Asset;
using LanvaRen.UEM.DeviceSampling.Models.V2.Application;
using LanvaRen.UEM.DeviceSampling.Models.V2.Content;
using LanvaRen.UEM.DeviceSampling.Models.V2.DeclarativeManagement;
using LanvaRen.UEM.DeviceSampling.Models.V2.GooglePubSubSample;
using LanvaRen.UEM.DeviceSampling.Models.V2.LocalUsersAndGroups;
using LanvaRen.UEM.DeviceSampling.Models.V2.Notifications;
using LanvaRen.UEM.DeviceSampling.Models.V2.SystemUpdates;
using LanvaRen.UEM.DeviceSampling.Models.V2.Workflow;
using LanvaRen.UEM.DeviceSampling.Models.V2.TargetedSystemUpdates;
using LanvaRen.UEM.DeviceSampling.Models.V2.WindowsServices;
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;
using System.Linq;
using System.Runtime.CompilerServices;
using System;
using LanvaRen.UEM.Extensions.Json;
using LanvaRen.UEM.DeviceSampling.Models.V2.MdmAgent;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    // ReSharper disable InconsistentNaming
    public partial class SampleCollection
    {
        /// <summary>
        /// Validator that enforces context specific business rules
        /// </summary>
        private sealed partial class Validator : AbstractValidator<SampleCollection>
        {
            /// <summary>
            /// The constructor is private, so only code inside Validator can create an instance.
            /// Rules are added in the order written below, and FluentValidation evaluates them in
            /// that order.
            /// </summary>
            private Validator()
            {
                // NotEmpty fails when Count is null or equals its type's default value, so a
                // numeric count of 0 is rejected as an empty collection. The failure reports
                // EmptySampleCollectionError as its message. It also carries, as custom state, a
                // ValidationFailure built from the property name and the same error text.
                this.RuleFor(s => s.Count)
                    .NotEmpty()
                    .WithMessage(EmptySampleCollectionError)
                    .WithState(sample => new ValidationFailure(nameof(sample.Count), EmptySampleCollectionError));

                // Unlike the Count rule, this rule sets no WithMessage, so the reported message is
                // FluentValidation's default NotEmpty text. InvalidDeviceTypeError travels only
                // inside the ValidationFailure kept as custom state. A caller reading the state
                // sees the specific error, while one reading only ErrorMessage does not.
                this.RuleFor(s => s.DeviceType)
                    .NotEmpty()
                    .WithState(sample => new ValidationFailure(nameof(sample.DeviceType), InvalidDeviceTypeError));

                // Each Item2 from GetAllInterrogatorTypedSamples is itself a list of samples. The
                // Where drops null or empty lists, and ForEach then runs SampleTimeValidator on
                // every sample inside each remaining list. Failures are filed under the literal
                // name "Samples" rather than a nameof, so renaming a property will not change this
                // key.
                this.RuleForEach(s => s.GetAllInterrogatorTypedSamples().Select(t => t.Item2))
                    .Where(list => list != null && list.Any())
                    .ForEach(list => list.SetValidator(SampleTimeValidator.Instance))
                    .OverridePropertyName("Samples");

                // A list passes the Where if at least one of its samples has a non-empty
                // IncludeProperties. IncludePropertiesValidator then runs on every sample in that
                // list, not just those. For example, in a list of three samples where only the
                // second sets IncludeProperties, all three are validated, while a list where none
                // set it is skipped entirely.
                this.RuleForEach(s => s.GetAllInterrogatorTypedSamples().Select(t => t.Item2))
                    .Where(list => list != null && list.Any(s => s.IncludeProperties != null && s.IncludeProperties.Count > 0))
                    .ForEach(list => list.SetValidator(IncludePropertiesValidator.Instance))
                    .OverridePropertyName(nameof(SampleCollection.InterrogatorTypedSamples));

                // Uses the same selection as the interrogator-typed rule above, but over
                // GetAllBaseSamples. Failures are reported under BaseSamples, so the two groups
                // can be told apart in the results.
                this.RuleForEach(s => s.GetAllBaseSamples().Select(t => t.Item2))
                    .Where(list => list != null && list.Any(s => s.IncludeProperties != null && s.IncludeProperties.Count > 0))
                    .ForEach(list => list.SetValidator(IncludePropertiesValidator.Instance))
                    .OverridePropertyName(nameof(SampleCollection.BaseSamples));

                // Here each Item2 is a single attribute rather than a list, so the filter is
                // applied per attribute and no inner ForEach is needed. Only non-null attributes
                // with at least one IncludeProperties entry reach IncludePropertiesValidator.
                this.RuleForEach(s => s.GetAllDeviceAttributes().Select(t => t.Item2))
                    .Where(d => d != null && d.IncludeProperties != null && d.IncludeProperties.Count > 0)
                    .SetValidator(IncludePropertiesValidator.Instance)
                    .OverridePropertyName(nameof(SampleCollection.DeviceAttributes));

                // From here on, each sample property gets one rule. RuleForEach feeds every
                // element, with its validation context, to the custom action that
                // ValidateAndUpdateCustomStateForSampleCollection builds from the type's validator
                // instance and its Type. The trailing When skips the whole rule when the
                // collection itself is null.
                this.RuleForEach(s => s.ApplicationListSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(ApplicationListSample.Validator.Instance, typeof(ApplicationListSample)))
                    .When(s => s.ApplicationListSamples != null);

                this.RuleForEach(s => s.BiosSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(BiosSample.Validator.Instance, typeof(BiosSample)))
                    .When(s => s.BiosSamples != null);

                this.RuleForEach(s => s.CallLogSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(CallLogSample.Validator.Instance, typeof(CallLogSample)))
                    .When(s => s.CallLogSamples != null);

                // The validator's type is written out in full because, inside SampleCollection,
                // the simple name ComplianceLogSample binds to the property, which is a collection
                // here, not to the sample type. In typeof only a type is looked up, so the short
                // name resolves correctly there. The same reason applies to the other fully
                // qualified validators below.
                this.RuleForEach(s => s.ComplianceLogSample)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(LanvaRen.UEM.DeviceSampling.Models.V2.ComplianceLogSample.Validator.Instance, typeof(ComplianceLogSample)))
                    .When(s => s.ComplianceLogSample != null);

                // RuleFor rather than RuleForEach is used for single-object properties such as
                // this one, so the custom action receives the whole attribute once instead of one
                // element at a time. The attribute and Notification rules that follow use the same
                // pattern.
                this.RuleFor(s => s.CoreAttribute)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(CoreAttribute.Validator.Instance, typeof(CoreAttribute)))
                    .When(s => s.CoreAttribute != null);

                this.RuleFor(s => s.DefaultAttribute)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(DefaultAttribute.Validator.Instance, typeof(DefaultAttribute)))
                    .When(s => s.DefaultAttribute != null);

                this.RuleFor(s => s.DeviceCicoAttribute)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(DeviceCicoAttribute.Validator.Instance, typeof(DeviceCicoAttribute)))
                    .When(s => s.DeviceCicoAttribute != null);

                this.RuleFor(s => s.Notification)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(Notification.Validator.Instance, typeof(Notification)))
                    .When(s => s.Notification != null);

                this.RuleFor(s => s.DeviceActivityAttribute)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(DeviceActivityAttribute.Validator.Instance, typeof(DeviceActivityAttribute)))
                    .When(s => s.DeviceActivityAttribute != null);

                this.RuleFor(s => s.UsersAndAccountsAttribute)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(UsersAndAccountsAttribute.Validator.Instance, typeof(UsersAndAccountsAttribute)))
                    .When(s => s.UsersAndAccountsAttribute != null);

                this.RuleForEach(s => s.DeviceIBeaconAreaSample)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(LanvaRen.UEM.DeviceSampling.Models.V2.DeviceIBeaconAreaSample.Validator.Instance, typeof(DeviceIBeaconAreaSample)))
                    .When(s => s.DeviceIBeaconAreaSample != null);

                this.RuleForEach(s => s.DiskEncryptionV3Samples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(DiskEncryptionV3Sample.Validator.Instance, typeof(DiskEncryptionV3Sample)))
                    .When(s => s.DiskEncryptionV3Samples != null);

                this.RuleForEach(s => s.InterdependentSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(InterdependentSample.Validator.Instance, typeof(InterdependentSample)))
                    .When(s => s.InterdependentSamples != null);

                this.RuleForEach(s => s.ManagedApplicationListSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(ManagedApplicationListSample.Validator.Instance, typeof(ManagedApplicationListSample)))
                    .When(s => s.ManagedApplicationListSamples != null);

                // These selective list properties use the flat per-element pattern. Each element
                // is validated whole by its own Selective validator instead of being unwrapped
                // with ChildRules like the SelectiveSample<T> collections further down.
                this.RuleForEach(s => s.SelectiveManagedApplicationListSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(SelectiveManagedApplicationListSample.Validator.Instance, typeof(SelectiveManagedApplicationListSample)))
                    .When(s => s.SelectiveManagedApplicationListSamples != null);

                this.RuleForEach(s => s.SelectiveManagedMediaListSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(SelectiveManagedMediaListSample.Validator.Instance, typeof(SelectiveManagedMediaListSample)))
                    .When(s => s.SelectiveManagedMediaListSamples != null);

                this.RuleForEach(s => s.P2PBranchCacheSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(P2PBranchCacheSample.Validator.Instance, typeof(P2PBranchCacheSample)))
                    .When(s => s.P2PBranchCacheSamples != null);

                // Each element here is a wrapper whose Samples collection holds the
                // P2PBranchCacheSample items. ChildRules opens an inline validator for the
                // wrapper, and the outer When skips everything when P2PBranchCacheSelectiveSamples
                // is null.
                this.RuleForEach(s => s.P2PBranchCacheSelectiveSamples)
                    .ChildRules(s =>
                    {
                        // ValidateAndUpdateCustomState takes the inner sample type and the wrapper
                        // type as generic arguments and is given
                        // typeof(SelectiveSample<P2PBranchCacheSample>), so the wrapper type, not
                        // the sample type, is passed along. The sample itself is checked with the
                        // same P2PBranchCacheSample validator used for the plain
                        // P2PBranchCacheSamples list.
                        s.RuleForEach(y => y.Samples).Custom(ValidateAndUpdateCustomState<P2PBranchCacheSample, SelectiveSample<P2PBranchCacheSample>>(P2PBranchCacheSample.Validator.Instance, typeof(SelectiveSample<P2PBranchCacheSample>)));
                    })
                    .When(s => s.P2PBranchCacheSelectiveSamples != null);

                this.RuleForEach(s => s.ManagedMediaListSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(ManagedMediaListSample.Validator.Instance, typeof(ManagedMediaListSample)))
                    .When(s => s.ManagedMediaListSamples != null);

                this.RuleForEach(s => s.OnDeviceComplianceSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(OnDeviceComplianceSample.Validator.Instance, typeof(OnDeviceComplianceSample)))
                    .When(s => s.OnDeviceComplianceSamples != null);

                this.RuleForEach(s => s.ProfileListSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(ProfileListSample.Validator.Instance, typeof(ProfileListSample)))
                    .When(s => s.ProfileListSamples != null);

                this.RuleForEach(s => s.SelectiveProfileListSamples)
                    .ChildRules(s =>
                    {
                        // Same wrapper pattern as the P2P branch cache rule: each
                        // ProfileListSample inside a selective wrapper is checked with the
                        // validator also used by the plain ProfileListSamples rule.
                        s.RuleForEach(y => y.Samples).Custom(ValidateAndUpdateCustomState<ProfileListSample, SelectiveSample<ProfileListSample>>(ProfileListSample.Validator.Instance, typeof(SelectiveSample<ProfileListSample>)));
                    })
                    .When(s => s.SelectiveProfileListSamples != null);

                this.RuleForEach(s => s.ScheduleOsUpdateResultsListSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(ScheduleOsUpdateResultsListSample.Validator.Instance, typeof(ScheduleOsUpdateResultsListSample)))
                    .When(s => s.ScheduleOsUpdateResultsListSamples != null);

                this.RuleForEach(s => s.ScheduleOsUpdateResultsSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(ScheduleOsUpdateResultsSample.Validator.Instance, typeof(ScheduleOsUpdateResultsSample)))
                    .When(s => s.ScheduleOsUpdateResultsSamples != null);

                this.RuleForEach(s => s.SelectiveScheduleOsUpdateResultsSamples)
                    .ChildRules(s =>
                    {
                        s.RuleForEach(y => y.Samples).Custom(ValidateAndUpdateCustomState<ScheduleOsUpdateResultsSample, SelectiveSample<ScheduleOsUpdateResultsSample>>(ScheduleOsUpdateResultsSample.Validator.Instance, typeof(SelectiveSample<ScheduleOsUpdateResultsSample>)));
                    })
                    .When(s => s.SelectiveScheduleOsUpdateResultsSamples != null);

                this.RuleForEach(s => s.ScriptSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(ScriptSample.Validator.Instance, typeof(ScriptSample)))
                    .When(s => s.ScriptSamples != null);

                this.RuleForEach(s => s.SecurityInformationSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(SecurityInformationSample.Validator.Instance, typeof(SecurityInformationSample)))
                    .When(s => s.SecurityInformationSamples != null);

                // SelectiveApplicationListSamples is validated whole with
                // SelectiveApplicationListSample's own validator through the flat pattern. It is
                // not unwrapped with ChildRules like the SelectiveSample<T> collections.
                this.RuleForEach(s => s.SelectiveApplicationListSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(SelectiveApplicationListSample.Validator.Instance, typeof(SelectiveApplicationListSample)))
                    .When(s => s.SelectiveApplicationListSamples != null);

                this.RuleForEach(s => s.SMSLogSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(SmsLogSample.Validator.Instance, typeof(SmsLogSample)))
                    .When(s => s.SMSLogSamples != null);

                this.RuleForEach(s => s.SystemSamplesV2)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(SystemSampleV2.Validator.Instance, typeof(SystemSampleV2)))
                    .When(s => s.SystemSamplesV2 != null);

                this.RuleForEach(s => s.TimeWindowSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(TimeWindowSample.Validator.Instance, typeof(TimeWindowSample)))
                    .When(s => s.TimeWindowSamples != null);

                this.RuleForEach(s => s.WindowsDeviceStatusSample)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(LanvaRen.UEM.DeviceSampling.Models.V2.WindowsDeviceStatusSample.Validator.Instance, typeof(WindowsDeviceStatusSample)))
                    .When(s => s.WindowsDeviceStatusSample != null);

                this.RuleForEach(s => s.WindowsSecurityInformationSampleV2)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(LanvaRen.UEM.DeviceSampling.Models.V2.WindowsSecurityInformationSampleV2.Validator.Instance, typeof(WindowsSecurityInformationSampleV2)))
                    .When(s => s.WindowsSecurityInformationSampleV2 != null);

                this.RuleForEach(s => s.WindowsSecurityInformationSampleV3)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(LanvaRen.UEM.DeviceSampling.Models.V2.WindowsSecurityInformationSampleV3.Validator.Instance, typeof(WindowsSecurityInformationSampleV3)))
                    .When(s => s.WindowsSecurityInformationSampleV3 != null);

                // DynamicSamples gets two rules, and this first one checks each element on its own
                // with DynamicSample's validator.
                this.RuleForEach(s => s.DynamicSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(DynamicSample.Validator.Instance, typeof(DynamicSample)))
                    .When(s => s.DynamicSamples != null);

                // This second rule uses RuleFor, so UniqueValidator<DynamicSample> receives the
                // whole list in one call and can compare elements with each other, which the
                // per-element rule above cannot do. Both rules pass the same Type,
                // typeof(DynamicSample), to the helper.
                this.RuleFor(s => s.DynamicSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(UniqueValidator<DynamicSample>.Instance, typeof(DynamicSample)))
                    .When(s => s.DynamicSamples != null);

                this.RuleForEach(s => s.GoogleDevicePubSubSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(GoogleDevicePubSubSample.Validator.Instance, typeof(GoogleDevicePubSubSample)))
                    .When(s => s.GoogleDevicePubSubSamples != null);

                this.RuleForEach(s => s.SystemUpdateSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(SystemUpdateSample.Validator.Instance, typeof(SystemUpdateSample)))
                    .When(s => s.SystemUpdateSamples != null);

                // The selective wrapper here holds SystemUpdateSampleV2 items and uses that type's
                // validator, while the plain SystemUpdateSamples rule above uses
                // SystemUpdateSample's validator. Changing one of these validators does not affect
                // the other collection.
                this.RuleForEach(s => s.SelectiveSystemUpdateSample)
                    .ChildRules(s =>
                    {
                        s.RuleForEach(y => y.Samples).Custom(ValidateAndUpdateCustomState<SystemUpdateSampleV2, SelectiveSample<SystemUpdateSampleV2>>(SystemUpdateSampleV2.Validator.Instance, typeof(SelectiveSample<SystemUpdateSampleV2>)));
                    })
                    .When(s => s.SelectiveSystemUpdateSample != null);

                this.RuleForEach(s => s.DeviceTrustPolicySamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(DeviceTrustPolicySample.Validator.Instance, typeof(DeviceTrustPolicySample)))
                    .When(s => s.DeviceTrustPolicySamples != null);

                this.RuleForEach(s => s.IntelEmaDeviceAttributesSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(IntelEmaDeviceAttributesSample.Validator.Instance, typeof(IntelEmaDeviceAttributesSample)))
                    .When(s => s.IntelEmaDeviceAttributesSamples != null);

                // Workflow status messages and workflow step status messages each come both as a
                // plain list and as selective wrappers. Both shapes of one message type share the
                // same validator instance, so a change to that validator affects both rules.
                this.RuleForEach(s => s.WorkflowStatusMessageSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(WorkflowStatusMessageSample.Validator.Instance, typeof(WorkflowStatusMessageSample)))
                    .When(s => s.WorkflowStatusMessageSamples != null);

                this.RuleForEach(s => s.WorkflowSelectiveStatusMessageSamples)
                    .ChildRules(s =>
                    {
                        s.RuleForEach(y => y.Samples).Custom(ValidateAndUpdateCustomState<WorkflowStatusMessageSample, SelectiveSample<WorkflowStatusMessageSample>>(WorkflowStatusMessageSample.Validator.Instance, typeof(SelectiveSample<WorkflowStatusMessageSample>)));
                    })
                    .When(s => s.WorkflowSelectiveStatusMessageSamples != null);

                this.RuleForEach(s => s.WorkflowStepStatusMessageSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(WorkflowStepStatusMessageSample.Validator.Instance, typeof(WorkflowStepStatusMessageSample)))
                    .When(s => s.WorkflowStepStatusMessageSamples != null);

                this.RuleForEach(s => s.WorkflowStepSelectiveStatusMessageSamples)
                    .ChildRules(s =>
                    {
                        s.RuleForEach(y => y.Samples).Custom(ValidateAndUpdateCustomState<WorkflowStepStatusMessageSample, SelectiveSample<WorkflowStepStatusMessageSample>>(WorkflowStepStatusMessageSample.Validator.Instance, typeof(SelectiveSample<WorkflowStepStatusMessageSample>)));
                    })
                    .When(s => s.WorkflowStepSelectiveStatusMessageSamples != null);

                this.RuleForEach(s => s.AssetListSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(AssetListSample.Validator.Instance, typeof(AssetListSample)))
                    .When(s => s.AssetListSamples != null);

                // The selective asset list holds AssetListSampleV2 items, which are validated by
                // AssetListSampleV2's validator rather than the AssetListSample validator used by
                // the plain AssetListSamples rule.
                this.RuleForEach(s => s.SelectiveAssetListV2Samples)
                    .ChildRules(s =>
                    {
                        s.RuleForEach(y => y.Samples).Custom(ValidateAndUpdateCustomState<AssetListSampleV2, SelectiveSample<AssetListSampleV2>>(AssetListSampleV2.Validator.Instance, typeof(SelectiveSample<AssetListSampleV2>)));
                    })
                    .When(s => s.SelectiveAssetListV2Samples != null);

                this.RuleForEach(s => s.ApplicationDeploymentParametersSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(ApplicationDeploymentParametersSample.Validator.Instance, typeof(ApplicationDeploymentParametersSample)))
                    .When(s => s.ApplicationDeploymentParametersSamples != null);

                this.RuleForEach(s => s.SelectiveApplicationDeploymentParametersSamples)
                    .ChildRules(s =>
                    {
                        s.RuleForEach(y => y.Samples).Custom(ValidateAndUpdateCustomState<ApplicationDeploymentParametersSample, SelectiveSample<ApplicationDeploymentParametersSample>>(ApplicationDeploymentParametersSample.Validator.Instance, typeof(SelectiveSample<ApplicationDeploymentParametersSample>)));
                    })
                    .When(s => s.SelectiveApplicationDeploymentParametersSamples != null);

                this.RuleForEach(s => s.WindowsServerFeatureListSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(WindowsServerFeatureListSample.Validator.Instance, typeof(WindowsServerFeatureListSample)))
                    .When(s => s.WindowsServerFeatureListSamples != null);

                // Although its name has no Selective prefix, ContentStatusSamples is unwrapped
                // with ChildRules like the selective collections. Each item in its Samples is
                // checked with ContentStatusSample's validator, and
                // SelectiveSample<ContentStatusSample> is passed as the wrapper type.
                this.RuleForEach(s => s.ContentStatusSamples)
                    .ChildRules(s =>
                    {
                        s.RuleForEach(y => y.Samples).Custom(ValidateAndUpdateCustomState<ContentStatusSample, SelectiveSample<ContentStatusSample>>(ContentStatusSample.Validator.Instance, typeof(SelectiveSample<ContentStatusSample>)));
                    })
                    .When(s => s.ContentStatusSamples != null);

                this.RuleForEach(s => s.SelectiveCertificateListV2Samples)
                    .ChildRules(s =>
                    {
                        s.RuleForEach(y => y.Samples).Custom(ValidateAndUpdateCustomState<CertificateListSampleV2, SelectiveSample<CertificateListSampleV2>>(CertificateListSampleV2.Validator.Instance, typeof(SelectiveSample<CertificateListSampleV2>)));
                    })
                    .When(s => s.SelectiveCertificateListV2Samples != null);

                // NotificationV2 is a single object, so, like Notification, it uses RuleFor. The
                // two notification properties are validated independently, each by its own
                // validator.
                this.RuleFor(s => s.NotificationV2)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(NotificationV2.Validator.Instance, typeof(NotificationV2)))
                    .When(s => s.NotificationV2 != null);

                // ProductComplianceEntries holds ProductComplianceEntity items, which are
                // validated with the same flat per-element pattern as the sample lists.
                this.RuleForEach(s => s.ProductComplianceEntries)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(ProductComplianceEntity.Validator.Instance, typeof(ProductComplianceEntity)))
                    .When(s => s.ProductComplianceEntries != null);

                this.RuleForEach(s => s.SelectiveAppleClientCapabilitySamples)
                    .ChildRules(s =>
                    {
                        s.RuleForEach(y => y.Samples).Custom(ValidateAndUpdateCustomState<AppleClientCapabilitySample, SelectiveSample<AppleClientCapabilitySample>>(AppleClientCapabilitySample.Validator.Instance, typeof(SelectiveSample<AppleClientCapabilitySample>)));
                    })
                    .When(s => s.SelectiveAppleClientCapabilitySamples != null);

                this.RuleForEach(s => s.SelectiveSubscribedStatusItemSamples)
                    .ChildRules(s =>
                    {
                        s.RuleForEach(y => y.Samples).Custom(ValidateAndUpdateCustomState<SubscribedStatusItemSample, SelectiveSample<SubscribedStatusItemSample>>(SubscribedStatusItemSample.Validator.Instance, typeof(SelectiveSample<SubscribedStatusItemSample>)));
                    })
                    .When(s => s.SelectiveSubscribedStatusItemSamples != null);

                this.RuleForEach(s => s.TargetedSystemUpdateListSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(TargetedSystemUpdateListSample.Validator.Instance, typeof(TargetedSystemUpdateListSample)))
                    .When(s => s.TargetedSystemUpdateListSamples != null);

                this.RuleForEach(s => s.SelectiveTargetedSystemUpdateSamples)
                    .ChildRules(s =>
                    {
                        s.RuleForEach(y => y.Samples).Custom(ValidateAndUpdateCustomState<TargetedSystemUpdateSample, SelectiveSample<TargetedSystemUpdateSample>>(TargetedSystemUpdateSample.Validator.Instance, typeof(SelectiveSample<TargetedSystemUpdateSample>)));
                    })
                    .When(s => s.SelectiveTargetedSystemUpdateSamples != null);

                this.RuleForEach(s => s.LocalUsersAndGroupsListSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(LocalUsersAndGroupsListSample.Validator.Instance, typeof(LocalUsersAndGroupsListSample)))
                    .When(s => s.LocalUsersAndGroupsListSamples != null);

                this.RuleForEach(s => s.WindowsServiceListSamples)
                    .Custom(ValidateAndUpdateCustomStateForSampleCollection(WindowsServiceListSample.Validator.Instance, typeof(WindowsServiceListSample)))
                    .When(s => s.WindowsServiceListSamples != null);

                // In this last rule, the selective Windows service wrappers run
                // WindowsServiceSample's validator on each wrapped sample. The plain
                // WindowsServiceListSamples rule above uses the separate WindowsServiceListSample
                // validator.
                this.RuleForEach(s => s.SelectiveWindowsServiceSamples)
                    .ChildRules(s =>
                    {
                        s.RuleForEach(y => y.Samples).Custom(ValidateAndUpdateCustomState<WindowsServiceSample, SelectiveSample<WindowsServiceSample>>(WindowsServiceSample.Validator.Instance, typeof(SelectiveSample<WindowsServiceSample>)));
                    })
                    .When(s => s.SelectiveWindowsServiceSamples != null);
            }
        }
    }
}

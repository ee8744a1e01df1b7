/*
 * Maps each SampleType to the collector service, or list of collectors, that produces it, and
 * leaves building the header-prefixed message bytes to ISampleSenderBusiness. The constructor
 * receives every collector through dependency injection and stores it. It also builds two fixed
 * bundles: the two policy collectors, and a ten-collector list for the legacy Windows sample.
 * GetSampleMessageAsync switches on the requested type and forwards either one collector or one
 * bundle to the business object. BIOSA and UpdateDriverList first ask the business object whether
 * a profile is present, and return an entity with a null message when it is not. Any type without
 * a case throws UnIdentifiedSampleTypeException.
 */
using VELVEREN.Win32.AgentHandler.Interrogator.Baseline;
using VELVEREN.Win32.AgentHandler.Interrogator.Bios;
using VELVEREN.Win32.AgentHandler.Interrogator.Oem;
using VELVEREN.Win32.AgentHandler.Interrogator.TimeWindow;
using VELVEREN.Win32.AgentHandler.Interrogator.UnmanagedAppList;
using VELVEREN.Win32.AgentHandler.Interrogator.WindowsDeviceStatus;
using VELVEREN.Win32.AgentHandler.Interrogator.WindowsSecurityInformation;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.Utilities.CustomException;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Sender
{
    /// <summary>
    /// Every field is readonly and set once in the constructor, so the class keeps no per-call
    /// state. The same collector object is reused both for its own sample type and inside any
    /// bundle that contains it.
    /// </summary>
    public class SampleMessageFactory : ISampleMessageFactory
    {
        #region ctor

        /// <summary>
        /// Does all message building and profile lookups; this class only chooses which collector
        /// or collector list to hand to it.
        /// </summary>
        private readonly ISampleSenderBusiness sampleSenderBusiness;
        private readonly ILogger<SampleMessageFactory> logger;
        // These are dictionary of grouped DI services
        private readonly IDictionary<SampleType, List<IInterrogatorSample>> sampleGroups;
        /// <summary>
        /// The same list object is stored as the WindowsLegacyDolSample value in sampleGroups, so
        /// changing this list changes that bundle.
        /// </summary>
        private readonly List<IInterrogatorSample> windows10SampleList;
        private readonly IDeviceCapabilitySample deviceCapabilitySample;
        private readonly ICustomAttributeSample customAttributeSample;
        private readonly IDiskEncryptionSample diskEncryptionSample;
        private readonly IApplicationListSample applicationListSample;
        private readonly IWindowsSecurityInformationSample windowsSecurityInformationSample;
        private readonly IWindowsDeviceStatusSample windowsDeviceStatusSample;
        private readonly IDeviceInformationSample deviceInformationSample;
        private readonly ICertificateListSample certificateListSample;
        private readonly IPolicyListSample policyListSample;
        private readonly IPolicyProductListSample policyProductListSample;
        private readonly IOemUpdateSample oemUpdateSample;
        private readonly IBiosSample biosSample;
        private readonly IBiosVerificationPartialSample biosVerificationPartialSample;
        private readonly IBaselineSample baselineSample;
        private readonly ITimeWindowSample timeWindowSample;
        private readonly IIntelEmaSample intelEmaSample;

        /// <summary>
        /// Adding a new sample type takes a new parameter, field, null check and switch case here,
        /// because nothing is discovered at run time.
        /// </summary>
        public SampleMessageFactory(ISampleSenderBusiness sampleSenderBusiness, IDeviceCapabilitySample deviceCapabilitySample,
            ICustomAttributeSample customAttributeSample, IDiskEncryptionSample diskEncryptionSample,
            IApplicationListSample applicationListSample, IWindowsSecurityInformationSample windowsSecurityInformationSample,
            IWindowsDeviceStatusSample windowsDeviceStatusSample, IDeviceInformationSample deviceInformationSample,
            ICertificateListSample certificateListSample, IPolicyListSample policyListSample, IPolicyProductListSample policyProductListSample,
            IOemUpdateSample oemUpdateSample, IBiosSample biosSample, IBiosVerificationPartialSample biosVerificationPartialSample,
            IBaselineSample baselineSample, ITimeWindowSample timeWindowSample, IIntelEmaSample intelEmaSample, ILogger<SampleMessageFactory> logger)
        {
            this.sampleSenderBusiness = sampleSenderBusiness;
            this.deviceCapabilitySample = deviceCapabilitySample;
            this.customAttributeSample = customAttributeSample;
            this.diskEncryptionSample = diskEncryptionSample;
            this.applicationListSample = applicationListSample;
            this.windowsSecurityInformationSample = windowsSecurityInformationSample;
            this.windowsDeviceStatusSample = windowsDeviceStatusSample;
            this.deviceInformationSample = deviceInformationSample;
            this.certificateListSample = certificateListSample;
            this.policyListSample = policyListSample;
            this.policyProductListSample = policyProductListSample;
            this.oemUpdateSample = oemUpdateSample;
            this.biosSample = biosSample;
            this.biosVerificationPartialSample = biosVerificationPartialSample;
            this.baselineSample = baselineSample;
            this.timeWindowSample = timeWindowSample;
            this.intelEmaSample = intelEmaSample;
            this.logger = logger;
            // Fields are assigned before these checks run. Each check is given its parameter name
            // through nameof, so a renamed parameter keeps its label in step.
            Enforce.NotNull(sampleSenderBusiness, nameof(sampleSenderBusiness));
            Enforce.NotNull(deviceCapabilitySample, nameof(deviceCapabilitySample));
            Enforce.NotNull(customAttributeSample, nameof(customAttributeSample));
            Enforce.NotNull(diskEncryptionSample, nameof(diskEncryptionSample));
            Enforce.NotNull(applicationListSample, nameof(applicationListSample));
            Enforce.NotNull(windowsSecurityInformationSample, nameof(windowsSecurityInformationSample));
            Enforce.NotNull(windowsDeviceStatusSample, nameof(windowsDeviceStatusSample));
            Enforce.NotNull(deviceInformationSample, nameof(deviceInformationSample));
            Enforce.NotNull(certificateListSample, nameof(certificateListSample));
            Enforce.NotNull(policyListSample, nameof(policyListSample));
            Enforce.NotNull(policyProductListSample, nameof(policyProductListSample));
            Enforce.NotNull(oemUpdateSample, nameof(oemUpdateSample));
            Enforce.NotNull(biosSample, nameof(biosSample));
            Enforce.NotNull(biosVerificationPartialSample, nameof(biosVerificationPartialSample));
            Enforce.NotNull(baselineSample, nameof(baselineSample));
            Enforce.NotNull(timeWindowSample, nameof(timeWindowSample));
            Enforce.NotNull(intelEmaSample, nameof(intelEmaSample));
            Enforce.NotNull(logger, nameof(logger));
            // The order of this list is the order in which the collectors reach the business
            // object for the bundled sample. oemUpdateSample and biosSample are included directly,
            // without the profile checks that the UpdateDriverList and BIOSA cases apply.
            windows10SampleList = new List<IInterrogatorSample>()
            {
                oemUpdateSample,
                biosSample,
                deviceCapabilitySample,
                customAttributeSample,
                diskEncryptionSample,
                windowsSecurityInformationSample,
                windowsDeviceStatusSample,
                deviceInformationSample,
                certificateListSample,
                intelEmaSample
            };
            // Only PolicyList and WindowsLegacyDolSample have entries. Indexing with any other key
            // throws KeyNotFoundException, which is why only those two cases read this dictionary.
            sampleGroups = new Dictionary<SampleType, List<IInterrogatorSample>>()
            {
                {SampleType.PolicyList, new List<IInterrogatorSample>() { policyListSample, policyProductListSample}},
                {SampleType.WindowsLegacyDolSample, windows10SampleList}
            };
        }
        #endregion
        /// <summary>
        /// Returns the entity built by the business object. sampleJobObject defaults to null so
        /// callers without a job can omit it, and only the PolicyList case uses it.
        /// </summary>
        public async Task<SampleResponseEntity> GetSampleMessageAsync(SampleType sampleType, object sampleJobObject = null)
        {
            switch (sampleType)
            {
                // PolicyProduct and Policy each send one policy collector on its own, while
                // PolicyList sends both of them together.
                case SampleType.PolicyProduct:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        policyProductListSample, sampleType).ConfigureAwait(false);
                // The only case that forwards sampleJobObject, so job data reaches just the
                // bundled policy collectors.
                case SampleType.PolicyList:
                    // This sample uses two different services to bundle and send one sample. Currently only dol sample bundles works like this.
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        sampleGroups[SampleType.PolicyList], sampleType, sampleJobObject).ConfigureAwait(false);
                case SampleType.Policy:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        policyListSample, sampleType).ConfigureAwait(false);
                // Sends the ten-collector list as one bundle and passes no job object.
                case SampleType.WindowsLegacyDolSample:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        sampleGroups[SampleType.WindowsLegacyDolSample], sampleType).ConfigureAwait(false);
                case SampleType.ApplicationList:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        applicationListSample, sampleType).ConfigureAwait(false);
                case SampleType.DiskEncryption:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        diskEncryptionSample, sampleType).ConfigureAwait(false);
                // Collects only when the business object reports this profile identifier as
                // recorded. Otherwise it returns an entity with a null SampleMessage, which
                // SampleSender treats as empty and does not post.
                case SampleType.BIOSA:
                    if (await sampleSenderBusiness.CheckIfProfileExistsInDatabaseAsync("com.lanvaren.winrt.bios")
                        .ConfigureAwait(false))
                    {                        
                        return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                            biosSample, sampleType).ConfigureAwait(false);
                    }
                    logger.LogDebug("BIOS Profile Not installed on the device, unable to send samples.");
                    return new SampleResponseEntity { SampleMessage = null };
                case SampleType.DeviceCapability:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        deviceCapabilitySample, sampleType).ConfigureAwait(false);
                case SampleType.CustomAttributes:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        customAttributeSample, sampleType).ConfigureAwait(false);
                // Same gate as BIOSA, but it uses the dedicated OEM update profile check instead
                // of a profile identifier.
                case SampleType.UpdateDriverList:
                    if (await sampleSenderBusiness.CheckIfOemUpdateProfileExistsInDatabaseAsync().ConfigureAwait(false))
                    {
                        return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(oemUpdateSample, sampleType)
                            .ConfigureAwait(false);
                    }
                    logger.LogDebug("OEM Profile Not installed on the device, unable to send samples.");
                    return new SampleResponseEntity { SampleMessage = null };
                case SampleType.WindowsSecurityInfo:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        windowsSecurityInformationSample, sampleType).ConfigureAwait(false);
                case SampleType.PartialBIOSVerification:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        biosVerificationPartialSample, sampleType).ConfigureAwait(false);
                case SampleType.WindowsDeviceStatus:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        windowsDeviceStatusSample, sampleType).ConfigureAwait(false);
                // The Agent type is built by baselineSample; SampleSender lets it through only
                // while a user is logged on.
                case SampleType.Agent:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        baselineSample, sampleType).ConfigureAwait(false);
                case SampleType.TimeWindow:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        timeWindowSample, sampleType).ConfigureAwait(false);
                case SampleType.DeviceInformation:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        deviceInformationSample, sampleType).ConfigureAwait(false);
                case SampleType.CertificateList:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(
                        certificateListSample, sampleType).ConfigureAwait(false);
                case SampleType.IntelEmaSample:
                    return await sampleSenderBusiness.GetSampleMessageWithHeaderBytesAsync(intelEmaSample,
                        sampleType).ConfigureAwait(false);
                // Any value not handled above ends here. SampleSender catches the exception and
                // reports failure with an empty hash.
                default:
                    throw new UnIdentifiedSampleTypeException($"Could Not get Sample Message Handler for Sample type {sampleType}");
            }
        }
    }
}

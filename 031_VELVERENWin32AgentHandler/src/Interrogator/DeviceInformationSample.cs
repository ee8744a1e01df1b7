/*
 * Builds the device information sample that the agent sends to its server. The returned message's
 * payload stays an empty byte array unless every gate passes. PrepareSamplesAsync checks three
 * conditions in turn: the RegisteredMode feature flag, an Sbank agent behaviour and a server
 * version below 25.02.0.0. It returns early with the empty message on the first one that fails.
 * Otherwise it reads device details and hardware objects from the device information provider,
 * writes twenty strings in a fixed order with a BinaryWriter and combines the bytes with the
 * DeviceInformationSample header.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DeviceDetails;
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.AgentHandler.Common;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.DeviceInformationProvider;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Device.Management.Models;

namespace VELVEREN.Win32.AgentHandler.Interrogator
{
    /// <summary>
    /// Represents a sample handler for device interrogation.
    /// </summary>
    public class DeviceInformationSample : IDeviceInformationSample
    {
        /// <summary>
        /// The collaborators are injected once and never reassigned, and PrepareSamplesAsync keeps
        /// no state of its own between calls.
        /// </summary>
        private readonly IUnifiedHandler unifiedHandler;
        private readonly IFeatureHelper featureHelper;
        private readonly IDeviceInformationProvider deviceInformationProvider;
        private readonly IHelper helper;
        private readonly ILogger<DeviceInformationSample> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceInformationSample"/> class.
        /// </summary>
        /// <param name="unifiedHandler"></param>
        /// <param name="featureHelper"></param>
        /// <param name="deviceInformationProvider"></param>
        /// <param name="helper"></param>
        /// <param name="logger"></param>
        public DeviceInformationSample(IUnifiedHandler unifiedHandler, IFeatureHelper featureHelper, IDeviceInformationProvider deviceInformationProvider,
                                       IHelper helper, ILogger<DeviceInformationSample> logger)
        {
            this.unifiedHandler = unifiedHandler;
            this.featureHelper = featureHelper;
            this.deviceInformationProvider = deviceInformationProvider;
            this.helper = helper;
            this.logger = logger;
        }

        /// <summary>
        /// Gets or sets the sample object.
        /// </summary>
        // ReSharper disable once UnusedAutoPropertyAccessor.Global.
        public object SampleObject { get; set; }

        /// <summary>
        /// Prepares the samples asynchronously.
        /// </summary>
        /// <returns></returns>
        public async Task<SampleMessageEntity> PrepareSamplesAsync()
        {
            // The message starts with an empty payload rather than null, so every early return and
            // the catch path hand back a usable entity with zero bytes.
            var sampleMessage = new SampleMessageEntity { SampleMessage = Array.Empty<byte>() };
            if (!await this.featureHelper.IsFeatureEnabledAsync("RegisteredMode").ConfigureAwait(false))
            {
                this.logger.LogDebug("{registeredMode} feature is disabled. Skipping device info sample", "RegisteredMode");
                return sampleMessage;
            }

            // Only the Sbank behaviour produces this sample; any other behaviour type returns the
            // empty message before any device data is read.
            var agentBehaviour = await this.unifiedHandler.GetAgentBehaviourTypeAsync().ConfigureAwait(false);
            if (agentBehaviour != AgentBehaviourType.Sbank)
            {
                this.logger.LogDebug("Agent behavior is {agentBehaviour}. Skipping device info sample", agentBehaviour);
                return sampleMessage;
            }

            var serverVersion = await this.helper.GetServerVersionAsync().ConfigureAwait(false);
            if (serverVersion.IsVersionGreaterOrEqual("25.02.0.0"))
            {
                this.logger.LogDebug("Server version is {serverVersion}. Skipping Device Information sample.", serverVersion);
                return sampleMessage;
            }

            try
            {
                // The stream and writer are disposed at the end of the try block, and ToArray runs
                // inside it, so the bytes are taken while both are still in scope.
                using var ms = new MemoryStream();
                using var bw = new BinaryWriter(ms);
                // Device status, zone and agent update status are always written as empty strings;
                // they keep their slots so the field order of the payload stays fixed.
                var deviceStatus = string.Empty;
                var zone = string.Empty;
                var agentUpdateStatus = string.Empty;
                var deviceDetail = this.deviceInformationProvider.GetDeviceDetail();
                var licensingInfo = deviceDetail.LicensingInfo;
                const string enrolmentUser = "staging@enrollment.example";
                var computerSystem = this.deviceInformationProvider.GetComputerSystem();
                var batteries = this.deviceInformationProvider.GetBatteries();
                var networkAdapters = this.deviceInformationProvider.GetNetworkAdapters();
                var processors = this.deviceInformationProvider.GetProcessors();
                var computerSystemProduct = this.deviceInformationProvider.GetComputerSystemProduct();
                var bios = this.deviceInformationProvider.GetBios();

                var manufacturer = computerSystem.Manufacturer;
                var computerSystemReport = computerSystem?.ReportToConsole();
                var osVersion = deviceDetail.OsVersion;
                var osName = deviceDetail.OperatingSystemName;
                var model = deviceDetail.DeviceModelName;
                // The collections are flattened into one string each with '/' between entries; the
                // null-conditional operator yields null when the provider returns no collection.
                var powerStatus = batteries?.Stringify('/');
                var computerManufacturer = networkAdapters?.Stringify('/');
                var memory = processors?.Stringify('/');
                var displayAdapter = computerSystemProduct?.ReportToConsole();
                var storageAdapter = bios?.ReportToConsole();
                var hostname = deviceDetail.DeviceReportedName;
                var serialnumber = deviceDetail.SerialNumber;
                var resourceLocationCode = deviceDetail.HardwareIdentifier;
                var osDisplayName = deviceDetail.OsDisplayName;
                var osVersionDisplayName = deviceDetail.OsVersionDisplayName;

                // BinaryWriter.Write(string) emits a length prefix followed by the UTF-8 bytes,
                // for example "abc" becomes the byte 3 then three bytes, so the receiver must read
                // these twenty strings in exactly this order. A null argument makes Write throw
                // ArgumentNullException. Only powerStatus is replaced with an empty string, so a
                // null in any other field ends in the catch below with the empty payload.
                bw.Write(deviceStatus);
                bw.Write(zone);
                bw.Write(agentUpdateStatus);
                bw.Write(licensingInfo);
                bw.Write(enrolmentUser);
                bw.Write(manufacturer);
                bw.Write(osVersion);
                bw.Write(osName);
                bw.Write(model);
                bw.Write(powerStatus ?? string.Empty);
                bw.Write(computerSystemReport);
                bw.Write(computerManufacturer);
                bw.Write(memory);
                bw.Write(displayAdapter);
                bw.Write(storageAdapter);
                bw.Write(hostname);
                bw.Write(serialnumber);
                bw.Write(resourceLocationCode);
                bw.Write(osDisplayName);
                bw.Write(osVersionDisplayName);
                // The serialized bytes are passed as a list to AddHeaderToSample together with the
                // DeviceInformationSample type, and the result becomes the payload.
                var byteList = ms.ToArray().ToList();
                sampleMessage.SampleMessage = Utility.AddHeaderToSample(byteList, InterrogatorEnumerations.DeviceInformationSample);
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed; the caller still receives the message,
                // whose payload stays empty because the assignment above did not run.
                this.logger.LogError(ex, "PrepareSamplesAsync");
            }

            return sampleMessage;
        }
    }
}

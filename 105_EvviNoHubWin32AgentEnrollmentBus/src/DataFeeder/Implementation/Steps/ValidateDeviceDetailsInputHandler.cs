/*
 * Builds the device-details input: owner ID, asset tag and device model. The silent path starts
 * from the server's default ownership ID. It then reads the "silentenrollment.deviceownershiptype"
 * agent setting and overrides the default when that setting resolves to a known ownership ID. The
 * interactive path joins the server's ownership list and owner list into "key: name" choices and
 * marks the one matching the default ID. It sends those choices with the prompt flags to the UI
 * and maps the chosen entry back to an ID. Both paths add the device family name from IHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using VELVEREN.Win32.Utilities.GenericHelper;

using VELVEREN.Win32.Agent.Entity.SilentEnrollment;

using Core.Provider;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
using EnrollmentResponse = EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels.EnrollmentResponse;
using EnrollmentStep = EvviNo.Hub.HubApi.Enrollment.EnrollmentStep;
using Logging = EvviNo.Hub.Logging;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation.Steps
{
    public class ValidateDeviceDetailsInputHandler : IHandleStepInput
    {
        /// <summary>
        /// This overload is the same as the four-argument one, with a logger taken from the shared
        /// Logging.Log factory.
        /// </summary>
        public ValidateDeviceDetailsInputHandler(IAgentSettingsProvider agentSettingsProvider, IHandlePostEnrollmentUi handlePostEnrollmentUi, IHelper helper)
            : this(agentSettingsProvider, handlePostEnrollmentUi, helper, Logging.Log.CreateLogger<ValidateDeviceDetailsInputHandler>())
        {
        }

        public ValidateDeviceDetailsInputHandler(IAgentSettingsProvider agentSettingsProvider, IHandlePostEnrollmentUi handlePostEnrollmentUi, IHelper helper, ILogger<ValidateDeviceDetailsInputHandler> logger)
        {
            Enforce.NotNull(agentSettingsProvider, nameof(agentSettingsProvider));
            Enforce.NotNull(handlePostEnrollmentUi, nameof(handlePostEnrollmentUi));
            Enforce.NotNull(helper, nameof(helper));

            this.agentSettingsProvider = agentSettingsProvider;
            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
            this.logger = logger;
            this.helper = helper;
        }

        private readonly IAgentSettingsProvider agentSettingsProvider;
        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;
        private readonly ILogger<ValidateDeviceDetailsInputHandler> logger;
        private readonly IHelper helper;

        public async Task<StepInput> GetStepInputFromDatabaseAsync(ServerStepData serverStepData)
        {
            Enforce.NotNull(serverStepData.ServerResponse, nameof(serverStepData.ServerResponse));
            // The server default is set first so that OwnerId still has a value when the setting
            // is missing or cannot be resolved.
            var output = new ValidateDeviceDetailsInput
                         {
                             StepName = Entity.EnrollmentStep.ValidateDeviceDetails.GetName(),
                             OwnerId = serverStepData.ServerResponse.NextStep.DefaultDeviceOwnershipId,
                             DeviceModel = this.helper.GetDeviceFamilyName()
                         };
            // The key is built by joining the two literals, giving
            // "silentenrollment.deviceownershiptype".
            var agentSetting = await this.agentSettingsProvider.GetSettingsAsync("silentenrollment." + "deviceownershiptype").ConfigureAwait(false);
            if (agentSetting != null)
            {
                var deviceOwnershipId = this.GetDeviceOwnershipId(serverStepData.ServerResponse, agentSetting.Value);
                // GetDeviceOwnershipId uses 0 to mean "not resolved", so a real ID of 0 from the
                // list could never override the default.
                if (deviceOwnershipId != 0)
                {
                    output.OwnerId = deviceOwnershipId;
                }
            }

            // No asset number is collected on the silent path, so an empty string is sent.
            output.AssetTag = string.Empty;
            return output;
        }

        public async Task<StepInput> GetStepInputFromUserInterfaceAsync(ServerStepData serverStepData)
        {
            Enforce.NotNull(serverStepData.ServerResponse, nameof(serverStepData.ServerResponse));
            var deviceOwnershipList = new List<string>();
            var defaultSelection = string.Empty;

            var defaultDeviceOwnershipId = serverStepData.ServerResponse.NextStep.DefaultDeviceOwnershipId;
            var ownerList = serverStepData.ServerResponse.NextStep.OwnerList;
            var ownershipValueListDictionary = serverStepData.ServerResponse.NextStep.OwnershipValueList;
            // Each ownership entry is paired with every owner that has the same int value. For
            // example, an ownership list {"1": 5, "2": 6}, an owner list {"Dedicated": 5,
            // "Shared": 6} and a default of 6 give the choices ["1: Dedicated", "2: Shared"], with
            // "2: Shared" as the default. One value shared by several owners gives several
            // choices.
            foreach (var ownershipValue in ownershipValueListDictionary)
            {
                foreach (var owner in ownerList)
                {
                    if (owner.Value == ownershipValue.Value)
                    {
                        deviceOwnershipList.Add(ownershipValue.Key + ": " + owner.Key);

                        if (owner.Value == defaultDeviceOwnershipId)
                        {
                            defaultSelection = ownershipValue.Key + ": " + owner.Key;
                        }
                    }
                }

            }
            // When no owner matched the default ID, or the lists were empty, this fixed text is
            // used as the default selection, whether or not it appears among the choices.
            if (string.IsNullOrWhiteSpace(defaultSelection))
            {
                defaultSelection = "1: Corporate - Dedicated";
            }

            var enrollmentResponse = new EnrollmentRequest
                                     {
                                         Step = EnrollmentStep.ShowDeviceRegistration
                                     };
            enrollmentResponse.DataField.Add(new EnrollmentDataField
                                             {
                                                 Field = EnrollmentField.PromptAssetNumberInput,
                                                 FieldValue = serverStepData.ServerResponse.NextStep.PromptDeviceAssetNumber.ToString()
                                             });
            enrollmentResponse.DataField.Add(new EnrollmentDataField
                                             {
                                                 Field = EnrollmentField.PromptOwnership,
                                                 FieldValue = serverStepData.ServerResponse.NextStep.PromptDeviceOwnership.ToString()
                                             });
            // The choices go out as one selection field, and the UI is expected to pick its
            // default from them.
            enrollmentResponse.DataSelection.Add(new DataSelection
                                                 {
                                                     Field = EnrollmentField.DeviceOwnershipSelection,
                                                     DefaultValue = defaultSelection,
                                                     Value =
                                                     {
                                                         deviceOwnershipList
                                                     }
                                                 });
            var clientResponse = await this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", enrollmentResponse).ConfigureAwait(false);

            // When ownership is prompted, the returned selection text is used directly as a key
            // into OwnershipValueList, and any value that is not a key throws
            // KeyNotFoundException. When it is not prompted, the server default is used and the
            // UI's selection is ignored. The asset tag is taken as the UI returned it.
            var input = new ValidateDeviceDetailsInput
                        {
                            StepName = Entity.EnrollmentStep.ValidateDeviceDetails.GetName(),
                            AssetTag = clientResponse.GetDataFromResponse(EnrollmentField.DeviceAssetNumber),
                            OwnerId = serverStepData.ServerResponse.NextStep.PromptDeviceOwnership
                              ? ownershipValueListDictionary[clientResponse.GetDataFromResponse(EnrollmentField.DeviceOwnershipSelection)]
                              : defaultDeviceOwnershipId,
                            DeviceModel = this.helper.GetDeviceFamilyName()
                        };
            return input;
        }

        /// <summary>
        /// Maps an ownership-type setting to an ownership ID from the server's list and returns 0
        /// when it cannot. It first parses the setting to DeviceOwnershipType, then looks up that
        /// enum's integer value among the OwnershipValueList keys. For example, a setting that
        /// parses to a member with value 2 looks up key "2"; if that key maps to 7, the result is
        /// 7.
        /// </summary>
        private int GetDeviceOwnershipId(EnrollmentResponse enrollmentResponse, string deviceOwnershipType)
        {
            var deviceOwnershipId = 0;
            try
            {
                // The setting is lowercased before the case-sensitive TryParse, so it matches only
                // lowercase member names or numeric strings. A numeric string parses even when no
                // member has that value.
                if (Enum.TryParse(deviceOwnershipType.ToLowerInvariant(), out DeviceOwnershipType deviceOwnership))
                {
                    deviceOwnershipType = ((int)deviceOwnership).ToString();
                    // Keys are compared as text with OrdinalIgnoreCase. With no match,
                    // FirstOrDefault returns the default pair, whose string Key is null, so the
                    // Key check below detects "not found".
                    var result = enrollmentResponse.NextStep.OwnershipValueList.FirstOrDefault(pair => pair.Key.Equals(deviceOwnershipType, StringComparison.OrdinalIgnoreCase));
                    if (result.Key != null)
                    {
                        deviceOwnershipId = result.Value;
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure, including a null setting value reaching ToLowerInvariant, is logged
                // and leaves the result at 0, so the caller keeps the server default instead of
                // failing.
                this.logger.LogError("{Exception}", exception);
            }

            return deviceOwnershipId;
        }
    }
}

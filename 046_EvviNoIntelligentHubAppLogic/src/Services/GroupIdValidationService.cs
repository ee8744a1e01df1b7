/*
 * Checks a group identifier against a remote validation API and returns either a yes/no answer or
 * the deserialized response body. Both public methods build the same request through
 * CreateGroupIdRequest. It combines a fixed header from the class constants with the device ID,
 * device type and group ID. ValidateDeviceServiceUrl can aim the call at a given device service
 * URL, while GetGroupIdentifierResponse always passes null there. Failures are logged and become
 * false or null instead of exceptions.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.Console.Apis;
using EvviNo.Hub.Sdk.Console.DataContracts.LanvarenAuthenticationService;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;

namespace EvviNo.IntelligentHub.App.Logic.Services
{
    public class GroupIdValidationService : IGroupIdValidationService
    {
        /// <summary>
        /// Fixed header values sent with every request built by CreateGroupIdRequest.
        /// </summary>
        private const string Language = "en";
        private const int Mode = 2;
        private const int ProtocolVersion = 3;
        public GroupIdValidationService(ILogger<GroupIdValidationService> logger,  IGroupIdValidationApi groupIdValidationApi)
        {
            Validator.ValidateObject(logger, nameof(logger));
            this.logger = logger;
            Validator.ValidateObject(groupIdValidationApi, nameof(groupIdValidationApi));
            GroupIdValidationApi = groupIdValidationApi;
        }

        private IGroupIdValidationApi GroupIdValidationApi { get; set; }

        private ILogger<GroupIdValidationService> logger { get; set; }

        /// <summary>
        /// Returns true only for a non-null response with a success status code. A null
        /// deviceServiceUrl is passed through unchanged, and any exception yields false.
        /// </summary>
        public async Task<bool> ValidateDeviceServiceUrl(string id, int deviceType, string groupId, string deviceServiceUrl = null)
        {
            bool result = false;
            try
            {
                var groupIdValidationRequest = CreateGroupIdRequest(id, deviceType, groupId);

                HttpResponseMessage response = await GroupIdValidationApi.ValidateGroupIdentifierAsync(groupIdValidationRequest, deviceServiceUrl);

                result = response != null && response.IsSuccessStatusCode;
            }
            catch (Exception ex)
            {
                logger.LogError(ex,nameof(ValidateDeviceServiceUrl));
            }

            return result;
        }

        /// <summary>
        /// Returns the body deserialized by Newtonsoft.Json on success. A null response, a failed
        /// status or any exception yields null.
        /// </summary>
        public async Task<GroupIdValidationResponse> GetGroupIdentifierResponse(string id, int deviceType, string groupId)
        {
            GroupIdValidationResponse groupIdValidationResponse = null;
            try
            {
                var groupIdValidationRequest = CreateGroupIdRequest(id, deviceType, groupId);

                HttpResponseMessage response = await GroupIdValidationApi.ValidateGroupIdentifierAsync(groupIdValidationRequest, null);

                if (response != null && response.IsSuccessStatusCode)
                {
                    var responseString = await response.Content.ReadAsStringAsync();
                    // The ?? guard turns a null body string into an empty one, which
                    // Newtonsoft.Json deserializes to null rather than throwing.
                    groupIdValidationResponse = JsonConvert.DeserializeObject<GroupIdValidationResponse>(responseString ?? string.Empty);

                    return groupIdValidationResponse;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, nameof(GetGroupIdentifierResponse));
            }

            return groupIdValidationResponse;
        }

        /// <summary>
        /// A new request object is built on each call, so both public methods send identical header
        /// values.
        /// </summary>
        private GroupIdValidationRequest CreateGroupIdRequest(string id, int deviceType, string groupId)
        {
            return new GroupIdValidationRequest
            {
                Header = new RequestHeaderCollection
                {
                    ProtocolRevision = ProtocolVersion,
                    Language = Language,
                    Mode = Mode
                },
                Device = new DeviceDetail
                {
                    Identifier = id,
                    Type = deviceType
                },
                GroupId = groupId
            };
        }
    }
}

/*
 * Fetches the definition of one script for this device from the management server and turns it
 * into a ScriptDefinitionResponse. GetScriptDataAsync resolves the server name and device uuid.
 * GetScriptDefinitionPayload posts the query through a wrapped retry policy and maps HTTP failures
 * to exceptions. ValidateScriptPayload checks the first script's encoding, platform and type.
 * Failed checks give Noncompliant, a 403 gives Error with BlockedScriptUuid, and any other
 * exception gives Noncompliant with FailedToFetchScript, so callers get failures in the result
 * instead of as exceptions.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Script;
using VELVEREN.Win32.Agent.Entity.Script.Enums;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.Rest;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Provider;
using Microsoft.Extensions.Logging;
using Polly;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.Polly;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Util;
using UemAccessToken = Core.Model.AccessToken;
using Platform = VELVEREN.Win32.Agent.Entity.Script.Enums.Platform;

namespace EvviNo.Hub.DeviceManagementResources.Scripts.ScriptData
{
    public class ScriptPayloadQuery : IScriptPayloadQuery
    {
        /// <summary>
        /// Passed to the transient retry policy as its wait-time argument.
        /// </summary>
        private const int RetryTimeSpan = 2;
        private readonly IUemSecureRestClient restClient;
        private readonly IUnifiedHandler handler;
        private readonly IHelper helper;
        private readonly ILogger<ScriptPayloadQuery> logger;
        private readonly IAccessTokenProvider accessTokenProvider;

        /// <summary>
        /// Every dependency goes through an Enforce guard before it is stored, and the methods
        /// below use the fields without further null checks.
        /// </summary>
        public ScriptPayloadQuery(IUemSecureRestClient restClient, IUnifiedHandler handler, IHelper helper, ILogger<ScriptPayloadQuery> logger, IAccessTokenProvider accessTokenProvider)
        {
            Enforce.NotNull(restClient, nameof(restClient));
            Enforce.NotNull(handler, nameof(handler));
            Enforce.NotNull(helper, nameof(helper));
            Enforce.NotNull(logger, nameof(logger));
            Enforce.NotNull(accessTokenProvider, nameof(accessTokenProvider));

            this.restClient = restClient;
            this.handler = handler;
            this.helper = helper;
            this.logger = logger;
            this.accessTokenProvider = accessTokenProvider;
        }

        /// <summary>
        /// The hostname and the device uuid both go into the query URL, so each is guarded before
        /// the network call.
        /// </summary>
        public async Task<ScriptDefinitionResponse> GetScriptDataAsync(Guid scriptUuid)
        {
            try
            {
                var hostname = helper.GetServerName();
                Enforce.NotNullOrWhitespace(hostname, nameof(hostname));

                var deviceUuid = await handler.FetchDeviceUuidAsync().ConfigureAwait(false);
                Enforce.NotNullOrWhitespace(deviceUuid, nameof(deviceUuid));

                var scriptDefinitionPayload = await GetScriptDefinitionPayload(scriptUuid, hostname, deviceUuid).ConfigureAwait(false);
                Enforce.NotNull(scriptDefinitionPayload, nameof(scriptDefinitionPayload));

                var (Errors, ErrorCode) = ValidateScriptPayload(scriptDefinitionPayload);

                // An empty Errors string means every check passed, and only then is the payload
                // attached. ScriptErrorCode then stays NotApplicable, because validation changes
                // it only when a check fails.
                return string.IsNullOrWhiteSpace(Errors) ?
                    new ScriptDefinitionResponse
                    {
                        ScriptDefinitionPayload = scriptDefinitionPayload,
                        ExecutionStatus = ExecutionStatus.Completed,
                        ScriptErrorCode = ErrorCode
                    } :
                    new ScriptDefinitionResponse
                    {
                        ExecutionStatus = ExecutionStatus.Noncompliant,
                        Errors = Errors,
                        ScriptErrorCode = ErrorCode
                    };
            }
            catch(UnauthorizedAccessException unauthorizedAccessException)
            {
                // Any UnauthorizedAccessException from the try block lands here, including the one
                // thrown for a 403, and it is reported as Error rather than Noncompliant.
                logger.LogError(unauthorizedAccessException, "Script Execution blocked {scriptUuid}.", scriptUuid);
                return new ScriptDefinitionResponse
                {
                    ExecutionStatus = ExecutionStatus.Error,
                    Errors = "Script execution is blocked : " + unauthorizedAccessException.Message,
                    ScriptErrorCode = ScriptErrorCode.BlockedScriptUuid
                };
            }
            catch (Exception ex)
            {
                // Every other exception lands here, such as the WebException for a 400 or another
                // non-success status, or the InvalidOperationException from First on an empty
                // Script list. It is reported with the exception message as Errors.
                logger.LogError(ex, "Script Execution failed {scriptUuid}.", scriptUuid);
                return new ScriptDefinitionResponse
                {
                    ExecutionStatus = ExecutionStatus.Noncompliant,
                    Errors = ex.Message,
                    ScriptErrorCode = ScriptErrorCode.FailedToFetchScript
                };
            }
        }

        /// <summary>
        /// All checks run instead of stopping at the first failure: each message is appended and
        /// errorCode is overwritten, so the code reflects the last failure. Example: Platform
        /// "Linux" with ScriptType "Bash" yields both messages and InvalidPayloadTypeData.
        /// </summary>
        private (string Errors, ScriptErrorCode ErrorCode) ValidateScriptPayload(ScriptDefinitionPayload scriptDefinitionPayload)
        {
            var errors = string.Empty;
            var errorCode = ScriptErrorCode.NotApplicable;
            Enforce.NotNull(scriptDefinitionPayload.Script, nameof(scriptDefinitionPayload.Script));
            // Only the first script entry is validated, and First throws when the list is empty.
            var scriptPayload = scriptDefinitionPayload.Script.First();
            Enforce.NotNull(scriptPayload.Platform, nameof(scriptPayload.Platform));
            Enforce.NotNull(scriptPayload.ScriptType, nameof(scriptPayload.ScriptType));

            if (!scriptPayload.ScriptData.IsValidBase64String())
            {
                errors += "script is not the valid base 64 string. " + scriptPayload.ScriptData;
                errorCode = ScriptErrorCode.InvalidScripData;
            }

            // Enum.TryParse is case-sensitive here, so "win32" fails while "Win32" passes. A name
            // that parses to a member other than All or Win32 is rejected just like one that does
            // not parse.
            if (!Enum.TryParse(scriptPayload.Platform, out Platform platformType) ||
                (platformType != Platform.All && platformType != Platform.Win32))
            {
                logger.LogError("Platform type {scriptPayload.Platform} is not valid for windows hub.", scriptPayload.Platform);
                errors += "Platform type is not valid for windows Hub. " + scriptPayload.Platform;
                errorCode = ScriptErrorCode.NotApplicableOsType;
            }

            // Powershell is the one accepted type; any other member is rejected like an unknown
            // name.
            if (!Enum.TryParse(scriptPayload.ScriptType, out ScriptType scriptType) ||
                scriptType != ScriptType.Powershell)
            {
                logger.LogError("Script type {scriptPayload.ScriptType} is not valid for windows hub.", scriptPayload.ScriptType);
                errors += "Script type is not valid for windows Hub. " + scriptPayload.ScriptType;
                errorCode = ScriptErrorCode.InvalidPayloadTypeData;
            }

            return (errors, errorCode);
        }

        private async Task<ScriptDefinitionPayload> GetScriptDefinitionPayload(Guid scriptUuid, string hostName, string deviceUuid)
        {
            var scriptPayloadUrl = $"https://{hostName}" + $"/devicesgateway/devices/{deviceUuid}/scripts/query";
            // The transient policy is outer and wraps the too-many-requests policy, so each outer
            // attempt runs the POST under the inner policy's own retries. result.Result is
            // null-checked because a retry can follow an exception instead of a response.
            var retryPolicy = HubRetryPolicy.GetTransientRetryPolicyWithExpWaitTime(
                                                            (result, timespan, retryAttempt, context) =>
                                                            {
                                                                logger.LogWarning(
                                                                         "Getting script payload failed with status '{StatusCode}'. Delaying for {TotalMilliseconds}ms, then making retry {RetryAttempt}.",
                                                                                 result.Result?.StatusCode,
                                                                                 timespan.TotalMilliseconds,
                                                                                 retryAttempt);
                                                                return Task.CompletedTask;
                                                            },
                                                             RetryTimeSpan).WrapAsync(HubRetryPolicy.GetTooManyRequestsRetryPolicy(
                                                                                            (result, timespan, retryAttempt, context) =>
                                                                                            {
                                                                                                logger.LogWarning(
                                                                                                         "Getting script payload failed with status '{StatusCode}'. Delaying for {TotalMilliseconds}ms, then making retry {RetryAttempt}.",
                                                                                                                 result.Result?.StatusCode,
                                                                                                                 timespan.TotalMilliseconds,
                                                                                                                 retryAttempt);
                                                                                                return Task.CompletedTask;
                                                                                            })
                );

            // The token is fetched once before any attempt, so every retry sends the same value. A
            // null token object leaves AccessToken null, and the request is still sent.
            UemAccessToken emmToken = await accessTokenProvider.GetTokenAsync().ConfigureAwait(false);

            var request = new ScriptDefinitionRequestPayload
            {
                ScriptUuid = scriptUuid,
                AccessToken = emmToken?.Token
            };

            var scriptExecutionResponse = await retryPolicy.ExecuteAsync(
                                 () => restClient.PostAsJsonAsync(scriptPayloadUrl, request)).ConfigureAwait(false);
            // The status is examined only after the policies finish, so a response that is still
            // failing after all retries reaches the branches below.
            if (scriptExecutionResponse.IsSuccessStatusCode)
            {
                return await scriptExecutionResponse.ReadAsJsonAsync<ScriptDefinitionPayload>().ConfigureAwait(false);
            }

            if(scriptExecutionResponse.StatusCode == HttpStatusCode.Forbidden)
            {
                throw new UnauthorizedAccessException($"Script uuid : {scriptUuid} is blocked for the device");
            }

            // A 400 body is read as ApiErrorResponse so that the server's message appears in the
            // exception text; other statuses carry only the status code.
            if (scriptExecutionResponse.StatusCode == HttpStatusCode.BadRequest)
            {
                var error = await scriptExecutionResponse.ReadAsJsonAsync<ApiErrorResponse>().ConfigureAwait(false);
                throw new WebException($"Getting script payload failed with Message : '{error.Message}' and status : '{scriptExecutionResponse.StatusCode}' for script uuid : '{scriptUuid}'.");        
            }
            throw new WebException($"Getting script payload failed with status '{scriptExecutionResponse.StatusCode}' for script uuid : {scriptUuid}");
        }
    }
}

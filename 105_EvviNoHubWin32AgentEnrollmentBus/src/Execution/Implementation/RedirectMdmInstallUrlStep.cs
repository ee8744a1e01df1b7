/*
 * Runs the enrollment step that prepares the device for MDM enrollment and then hands the flow on
 * to the next step. Execute reads the server's NextStep data from ServerStepData and may first
 * record auto-staging settings. It then either enrolls the native DM client and saves its
 * enrollment token or, in container mode, switches the stored agent behaviour and skips DM
 * enrollment. Next it records agent-enrollment flags, posts the device identifier and session id
 * to the install URL, and turns the server's EnrollUrl into a serialized response for
 * PrepareNextStepAsync. Native-enrollment failures, HTTP failures and exceptions caught by the
 * outer handler all end in a returned result rather than propagating.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using VELVEREN.Win32.Utilities.Extensions;
using VELVEREN.Win32.Utilities.MDMRegistration;
using VELVEREN.Win32.Utilities.UserInfo;
using Core.Business;
using Core.Provider;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.Rest;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Unified.Diagnostic;
using VELVEREN.Win32.Unified.Helper;
using VELVEREN.Win32.Utilities.FeatureHelper;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.RequestModels;
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
using EnrollmentResponse = EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels.EnrollmentResponse;
using EnrollmentStatus = EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels.EnrollmentStatus;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    /// <summary>
    /// Redirects to the MDM install URL.
    /// </summary>
    public class RedirectMdmInstallUrlStep : EnrollmentStepHandler
    {
        private readonly IRestClient restClient;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IHelper helper;
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;
        private readonly IDiagnoseDevice diagnosisHandler;
        private readonly IFeatureHelper featureHelper;
        private readonly INativeDmEnrollmentService nativeDmEnrollmentService;
        private readonly ILogger<RedirectMdmInstallUrlStep> logger;

        /// <summary>
        /// The logger, serializer, step factory and status manager go to the base handler, and the
        /// rest are kept for Execute. UnifiedHelper is assigned through its public settable
        /// property instead of a readonly field.
        /// </summary>
        public RedirectMdmInstallUrlStep(
            IHelper helper,
            IUnifiedHelper unifiedHelper,
            IRestClient restClient,
            ISerializer serializer,
            IAgentSettingBusiness agentSettingBusiness,
            IDmEnrollmentHandler dmEnrollmentHandler,
            IDiagnoseDevice diagnosisHandler,
            IFeatureHelper featureHelper,
            INativeDmEnrollmentService nativeDmEnrollmentService,
            ILogger<RedirectMdmInstallUrlStep> logger,
            IEnrollmentStepFactory enrollmentStepFactory,
            IEnrollmentStatusManager enrollmentStatusManager)
            : base(logger, serializer, enrollmentStepFactory, enrollmentStatusManager)
        {
            this.helper = helper;
            this.UnifiedHelper = unifiedHelper;
            this.restClient = restClient;
            this.agentSettingBusiness = agentSettingBusiness;
            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.diagnosisHandler = diagnosisHandler;
            this.featureHelper = featureHelper;
            this.nativeDmEnrollmentService = nativeDmEnrollmentService;
            this.logger = logger;
        }

        /// <inheritdoc/>
        [ExcludeFromCodeCoverage]
        public IUnifiedHelper UnifiedHelper { get; set; }

        /// <summary>
        /// Executes the Step.
        /// </summary>
        /// <returns>Returns success/failure result after executing the step.</returns>
        public override async Task<EvviNo.Hub.Win32Agent.Common.FuncResult.Result> Execute()
        {
            // The step name is reused as the location in every error built below and in the start
            // and end log lines.
            string step = EnrollmentStep.RedirectToMdmInstallUrl.GetName();
            this.logger.LogInformation("{stepName}: STARTED Executing", step);

            try
            {
                // ServerResponse is checked first because every branch below reads its NextStep.
                // If Enforce.NotNull throws, the outer catch turns that into the returned result.
                Enforce.NotNull(this.ServerStepData.ServerResponse, "ServerResponse");
                // Auto-staging settings are written only when the server asks for staging and
                // DeviceUserMode is 0. For example, StagingRequired true with DeviceUserMode 1
                // skips this block. StagingMode is stored as the enum's integer text.
                if (this.ServerStepData.ServerResponse.NextStep.StagingRequired &&
                    this.ServerStepData.ServerResponse.NextStep.DeviceUserMode == 0)
                {
                    await this.agentSettingBusiness.SaveAgentSettingAsync(new List<Core.Model.AgentSettingModel>
                    {
                        new Core.Model.AgentSettingModel() { Key = "isStagingEnabled", Value = "true" },
                        new Core.Model.AgentSettingModel() { Key = "StagingMode", Value = ((int)EnrollmentStagingMode.AutoStaging).ToString() },
                        new Core.Model.AgentSettingModel() { Key = "isEnrollmentUserIdentified", Value = "false" },
                    }).ConfigureAwait(false);
                }

                // Container mode needs both the server flag and the RegisteredMode feature.
                // Because && short-circuits, the feature lookup is awaited only when the server
                // flag is true. The same value later picks RegisterMDM rather than EnrollMDM as
                // the next step.
                var isContainerMode = this.ServerStepData.ServerResponse.NextStep.IsContainerModeEnabled &&
                                      await featureHelper.IsFeatureEnabledAsync("RegisteredMode")
                                                         .ConfigureAwait(false);

                if (!isContainerMode)
                {
                    try
                    {
                        // Native DM enrollment targets the Discovery.svc endpoint built from
                        // ServerUrl, using the current session id. Exceptions from this whole
                        // block are caught by the inner handler, not the outer one.
                        DmEnrollmentCode statusCode =
                            this.nativeDmEnrollmentService.EnrollNativeClient(
                                "staging@enrollment.example",
                                this.ServerStepData.SessionId,
                                this.ServerStepData.ServerUrl + "/deviceservices/Discovery.svc");
                        // A fresh success and an already-enrolled device both continue. Any other
                        // code is reported as it is, using the enum's integer value as the error
                        // code and its description as the message.
                        if (statusCode == DmEnrollmentCode.Success || statusCode == DmEnrollmentCode.MenrollEDeviceAlreadyEnrolled)
                        {
                            if (statusCode == DmEnrollmentCode.MenrollEDeviceAlreadyEnrolled)
                            {
                                // An existing enrollment is accepted only when it is not
                                // third-party managed. Otherwise the step fails with
                                // AlreadyThirdPartyDeviceOwner, and the certificate wait is never
                                // reached.
                                string enrollmentGuid = this.dmEnrollmentHandler.GetEnrollmentGuid();
                                if (this.dmEnrollmentHandler.IsDeviceThirdPartyManaged(enrollmentGuid))
                                {
                                    this.diagnosisHandler.GenerateDeviceStatusReport();
                                    var error = HubErrorResponse.Create(
                                        ErrorCode.AlreadyThirdPartyDeviceOwner.GetVal(),
                                        ErrorCode.AlreadyThirdPartyDeviceOwner.GetFriendlyErrMsg(),
                                        step);
                                    this.logger.LogError("{error}", error.ToString());

                                    return EvviNo.Hub.Win32Agent.Common.FuncResult.Result.Fail(error);
                                }
                            }

                            // Enrollment is not treated as complete until the enrollment
                            // certificate is available. A false result from the wait fails the
                            // step with NativeDmEnrollmentFailed.
                            var isEnrollmentCertificateAvailable =
                                await this.nativeDmEnrollmentService.WaitForEnrollmentCertificateAsync().ConfigureAwait(false);
                            if (!isEnrollmentCertificateAvailable)
                            {
                                this.diagnosisHandler.GenerateDeviceStatusReport();
                                var error = HubErrorResponse.Create(
                                    ErrorCode.NativeDmEnrollmentFailed.GetVal(),
                                    ErrorCode.NativeDmEnrollmentFailed.GetFriendlyErrMsg(),
                                    step);
                                this.logger.LogError("{Error}", error.ToString());

                                return EvviNo.Hub.Win32Agent.Common.FuncResult.Result.Fail(error);
                            }
                        }
                        else
                        {
                            // Like every other failure exit in this branch, a device status report
                            // is generated before the error is logged and returned.
                            this.diagnosisHandler.GenerateDeviceStatusReport();
                            var error = HubErrorResponse.Create(
                                (int)statusCode,
                                statusCode.GetDescription(),
                                step);
                            this.logger.LogError("DM Error Response:{Response}", error.ToString());

                            return EvviNo.Hub.Win32Agent.Common.FuncResult.Result.Fail(error);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the enrollment call, the managed-device check or the
                        // certificate wait are reported as NativeDMServiceConnectionFailed, with
                        // the exception text attached. Because of this they never reach the outer
                        // catch.
                        this.diagnosisHandler.GenerateDeviceStatusReport();
                        var error = HubErrorResponse.Create(
                            ErrorCode.NativeDMServiceConnectionFailed.GetVal(),
                            ErrorCode.NativeDMServiceConnectionFailed.GetFriendlyErrMsg(),
                            step,
                            ex.ToString());
                        this.logger.LogError("Exception Response:{Response}", error.ToString());

                        return EvviNo.Hub.Win32Agent.Common.FuncResult.Result.Fail(error);
                    }

                    // This is reached only after a successful or accepted native enrollment whose
                    // certificate arrived. A final status report is generated and the DM
                    // enrollment token is persisted as a setting.
                    this.diagnosisHandler.GenerateDeviceStatusReport();
                    await this.agentSettingBusiness.SaveAgentSettingAsync(new List<Core.Model.AgentSettingModel>
                    {
                        new Core.Model.AgentSettingModel() { Key = "DmEnrollmentToken", Value = this.dmEnrollmentHandler.GetEnrollmentToken() },
                    }).ConfigureAwait(false);
                }
                else
                {
                    this.logger.LogInformation("Skip DM enrollment and swap agent behavior to Win10 without OMADM.");
                    // In container mode the agent behaviour is stored as Win10AgentWithoutOMADM.
                    // SaveToDbAsync swallows save errors unless the database file is missing.
                    await this.SaveToDbAsync(AgentBehaviourType.Win10AgentWithoutOMADM);
                    string beaconConsoleSettingsServer = this.ServerStepData.ServerResponse.NextStep.BeaconConsoleSettingsServer;
                    // The server-name registry is updated only when a non-empty beacon console
                    // settings server was supplied. A null or empty value leaves the registry
                    // untouched.
                    if (!string.IsNullOrEmpty(beaconConsoleSettingsServer))
                    {
                        this.dmEnrollmentHandler.UpdateServerNameRegistry(beaconConsoleSettingsServer);
                    }
                }

                // These flags are written on both the native and the container path, after the
                // branch-specific settings.
                await this.agentSettingBusiness.SaveAgentSettingAsync(new List<Core.Model.AgentSettingModel>
                {
                    new Core.Model.AgentSettingModel() { Key = "isEnrollmentThroughAgent", Value = "true" },
                    new Core.Model.AgentSettingModel() { Key = "IsWindowsAutoStepUpEnabled", Value = this.ServerStepData.ServerResponse.NextStep.IsWindowsAutoStepUpEnabled.ToString() },
                }).ConfigureAwait(false);

                // InstallUrl takes precedence. ServiceUrl is used only when InstallUrl is null or
                // empty; for example, an empty InstallUrl with ServiceUrl set sends the post to
                // ServiceUrl.
                var url = !string.IsNullOrEmpty(this.ServerStepData.ServerResponse.NextStep.InstallUrl) ? this.ServerStepData.ServerResponse.NextStep.InstallUrl : this.ServerStepData.ServerResponse.NextStep.ServiceUrl;
                var requestModel = RedirectMdmInstallUrlRequest.PrepareRequest(this.EnrollmentContext.DeviceData.Identifier, this.ServerStepData.SessionId);
                // The HTTP response is disposed when this block exits, whichever outcome it takes.
                using (var response = await this.restClient.PostAsJsonAsync(url, requestModel).ConfigureAwait(false))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // Only EnrollUrl is taken from the server body. The header, status and
                        // next step are rebuilt locally with the current session id and a Success
                        // code.
                        var enrollmentResponse = await response.ReadAsJsonAsync<EnrollmentResponse>().ConfigureAwait(false);

                        var enrollmentResult =
                            new EnrollmentResponse
                            {
                                Header = new EnrollmentHeader { SessionId = this.ServerStepData.SessionId },
                                Status = new EnrollmentStatus { Code = EnrollmentStepStatus.Success },
                                NextStep = new EnrollmentNextStep { Type = isContainerMode ? EnrollmentStep.RegisterMDM : EnrollmentStep.EnrollMDM },
                                EnrollUrl = enrollmentResponse.EnrollUrl,
                            };

                        // The serialized response is handed to the base handler, and its result
                        // becomes this step's result.
                        return await this.PrepareNextStepAsync(Serializer.Serialize(enrollmentResult)).ConfigureAwait(false);
                    }

                    // A non-success status becomes a friendly error tagged with this step's name
                    // and is returned as a failure.
                    var errorResponse = await response.GetFriendlyError().SetLocation(step).ConfigureAwait(false);
                    this.logger.LogError("Redirect To Mdm InstallUrl Step: {Error}", errorResponse.ToString());
                    return EvviNo.Hub.Win32Agent.Common.FuncResult.Result.Fail(errorResponse);
                }
            }
            catch (Exception ex)
            {
                // Any exception not caught earlier, including the FileNotFoundException from
                // SaveToDbAsync, is converted by the base handler into the returned result.
                return this.LogErrorInformation(step, ex);
            }
            finally
            {
                // This runs on every exit, including the early failure returns inside the native
                // branch.
                this.logger.LogInformation("{stepName}: ENDED Executing", step);
            }
        }

        /// <summary>
        /// Stores the agent behaviour as its integer value, formatted with the invariant culture. A
        /// failed save is logged and swallowed while the file at helper.DbFilePath exists. Only
        /// when that file is missing is a FileNotFoundException thrown to the caller.
        /// </summary>
        private async Task SaveToDbAsync(AgentBehaviourType type)
        {
            try
            {
                await this.agentSettingBusiness.SaveAgentSettingAsync(new Core.Model.AgentSettingModel { Key = "AgentBehaviour", Value = Convert.ToInt32(type).ToString(System.Globalization.CultureInfo.InvariantCulture) });
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to save agent behaiour to DB");

                if (!System.IO.File.Exists(this.helper.DbFilePath))
                {
                    throw new System.IO.FileNotFoundException("Saving the agent role to database failed.");
                }
            }
        }
    }
}

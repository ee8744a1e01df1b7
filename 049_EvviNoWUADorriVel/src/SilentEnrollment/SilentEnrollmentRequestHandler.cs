/*
 * Handles a silent enrollment request. It refuses the request if the agent is already initialized.
 * Otherwise it stores the request fields as enrollment arguments and then enrolls in one of two
 * ways. With the defer flag on, enrollment starts in the background and success is returned at
 * once. With the flag off, the handler waits for enrollment and, if it succeeds, signals the task
 * scheduler to begin post-enrollment work. Any exception becomes a BadRequest response with the
 * exception message in Errors.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.GenericHelper;
using Core.Business;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.Client;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.HubApi;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Common;
using EvviNo.Hub.Win32Agent.Enrollment.Business;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.WUA.DorriVel.SilentEnrollment
{
    public class SilentEnrollmentRequestHandler : RequestWithCorrelationIdHandler<SilentEnrollmentRequest, SilentEnrollmentResponse>, IWin32Agent
    {
        private const string AgentIsInitializedErrorMessage = "The agent is already initialized";
        private readonly IHandleEnrollment handleEnrollment;
        private readonly IArgumentHelper argumentHelper;
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IWin32TaskScheduler taskScheduler;
        private readonly IFeatureHelper featureHelper;
        private readonly ILogger<SilentEnrollmentRequestHandler> logger;
        public SilentEnrollmentRequestHandler(
            IHandleEnrollment handleEnrollment,
            IArgumentHelper argumentHelper,
            IAgentSettingBusiness agentSettingBusiness,
            IWin32TaskScheduler taskScheduler,
            ILogger<SilentEnrollmentRequestHandler> logger, IFeatureHelper featureHelper)
        {
            this.handleEnrollment = handleEnrollment;
            this.argumentHelper = argumentHelper;
            this.agentSettingBusiness = agentSettingBusiness;
            this.taskScheduler = taskScheduler;
            this.logger = logger;
            this.featureHelper = featureHelper;
        }

        public override async Task<(MessageStatus, SilentEnrollmentResponse)> HandlerAsync(
            string messageId,
            SilentEnrollmentRequest request,
            CorrelationId correlationId)
        {
            // Every log entry written while this method runs is tagged with the request's
            // correlation id. The scope is disposed when the method returns.
            using var scope = logger.BeginCorrelationIdScope(correlationId.Value);
            try
            {
                logger.LogInformation("Received Silent Enrollment request. Server: {server}, username: {username}, Id: {messageId}", request.Server, request.Username, messageId);

                // A missing setting reads as false, so the request is treated as a fresh
                // enrollment.
                var isInitialized = await agentSettingBusiness.GetSettingAsync("InitializationStatus", false).ConfigureAwait(false);
                if (isInitialized)
                {
                    logger.LogWarning("Received enrollment request while UEM is already initialized. Failing enrollment attempt.");

                    var silentEnrollmentResponse = new SilentEnrollmentResponse { IsOperationSuccessful = false };
                    silentEnrollmentResponse.Errors.Add(AgentIsInitializedErrorMessage);

                    // Returns BadRequest with a fixed error text, and nothing about the request is
                    // saved.
                    return (MessageStatus.BadRequest, silentEnrollmentResponse);
                }

                try
                {
                    // The arguments are saved before either enrollment path starts. If saving
                    // throws, no enrollment is attempted and the inner catch returns BadRequest.
                    var dict = ConvertRequestIntoCorrectParameters(request);
                    await argumentHelper.SaveArgumentToDatabaseAsync(dict).ConfigureAwait(false);
                    bool isDeferEnrollmentFeatureFlagEnabled = false;
                    var isDeferEnrollmentFeatureFlagFound = featureHelper.TryGetFeatureKeyValue("DeferEnrollmentFeatureFlag", out isDeferEnrollmentFeatureFlagEnabled);
                    // The awaited path is taken unless the flag is both found and true, so a
                    // missing flag behaves the same as a disabled one.
                    if (isDeferEnrollmentFeatureFlagFound && isDeferEnrollmentFeatureFlagEnabled)
                    {
                        // The task is not awaited, so a failure or exception in the background
                        // enrollment never reaches this method's catch blocks or the caller. This
                        // path passes doPostProcessing true, while the awaited path passes false
                        // and signals AgentEnrolledEvent instead.
                        EvviNo.Hub.Win32Agent.Common.TaskExtensions.Forget(handleEnrollment.HandleFreshEnrollmentAsync(doPostProcessing: true));
                        logger.LogInformation($"Enrollment Triggered. Returning Success");
                        return (MessageStatus.Ok, new SilentEnrollmentResponse { IsOperationSuccessful = true });
                    }
                    // A failed enrollment still returns MessageStatus.Ok, with
                    // IsOperationSuccessful set to false and no error text. BadRequest is kept for
                    // exceptions and for the already-initialized case.
                    var isEnrollmentSuccess = await handleEnrollment.HandleFreshEnrollmentAsync(doPostProcessing: false).ConfigureAwait(false);
                    if (isEnrollmentSuccess)
                    {
                        // Setting AgentEnrolledEvent happens only after a successful awaited
                        // enrollment. The deferred path never sets it here.
                        logger.LogInformation("Enrollment completed, now signalling TaskScheduler to initiate post enrollment actions");
                        // Notify WUA to perform post enrollment actions
                        taskScheduler.AgentEnrolledEvent.Set();
                    }

                    var uemResponse = new SilentEnrollmentResponse { IsOperationSuccessful = isEnrollmentSuccess };
                    logger.LogInformation("Enrollment completed with success status: {enrollmentSuccess}, Id: {messageId}", isEnrollmentSuccess, messageId);
                    
                    return (MessageStatus.Ok, uemResponse);
                }
                catch (Exception e)
                {
                    var uemResponse = new SilentEnrollmentResponse { IsOperationSuccessful = false };
                    uemResponse.Errors.Add(e.Message);
                    
                    return (MessageStatus.BadRequest, uemResponse);
                }
            }
            catch (Exception e)
            {
                // Catches exceptions raised before the inner try, such as a failing
                // initialization-status read, and builds a response of the same shape as the inner
                // catch.
                var uemResponse = new SilentEnrollmentResponse { IsOperationSuccessful = false };
                uemResponse.Errors.Add(e.Message);
                
                return (MessageStatus.BadRequest, uemResponse);
            }
        }

        /// <summary>
        /// Copies fourteen request properties into entries with lowercase keys. Null property
        /// values are kept as entries rather than left out.
        /// </summary>
        private Dictionary<String, String> ConvertRequestIntoCorrectParameters(SilentEnrollmentRequest request)
        {
            var dict = new Dictionary<String, String>
            {
                ["enroll"] = request.Enroll,
                ["image"] = request.Image,
                ["server"] = request.Server,
                ["lgname"] = request.LgName,
                ["username"] = request.Username,
                ["password"] = request.Password,
                ["assigntologgedinuser"] = request.AssignToLoggedInUser,
                ["stageusername"] = request.StageUsername,
                ["securitytype"] = request.SecurityType,
                ["stageemailusername"] = request.StageEmailUsername,
                ["stagepassword"] = request.StagePassword,
                ["stageemail"] = request.StageEmail,
                ["deviceownershiptype"] = request.DeviceOwnershipType,
                ["rebootnonotify"] = request.RebootNoNotify
            };

            return dict;
        }   
    }
}

/*
 * Asks the signed-in user for a BitLocker PIN, password or key and returns what they entered, or
 * an empty string on any failure. GetInputFromUserAsync sends BitLocker To Go prompts to
 * NativeEnrollment.exe, which cmd.exe starts in the user's session. That process replies over a
 * named pipe, and the handler stores the reply in the key field. Every other prompt goes to the
 * Hub UI as a BitlockerPrompt message, with a named semaphore letting only one Hub UI prompt run
 * at a time. Exceptions are logged and turned into an empty result, so callers must treat an empty
 * string as no input.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;
using VELVEREN.Win32.Utilities.FeatureHelper;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Pipes;
using VELVEREN.Win32.Utilities.UserInterface;
using EvviNo.Hub.Common;
using EvviNo.Hub.Win32Agent.ClientCommunication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.DependencyInjection;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using EvviNo.Hub.Win32Agent.ClientCommunication.Client;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;
using EvviNo.Hub.HubApi;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper.HubBitlockerInput
{
    public class HubUserInputHelper : IHubUserInputHelper
    {
        private readonly IFeatureHelper featureHelper;
        private readonly IHelper helper;
        private readonly IHandleCommunication handleCommunication;
        private readonly IHandlePostEnrollmentUi handlePostEnrollment;
        private readonly IProcessCancellationProvider processCancellationProvider;
        private readonly IInitializeUserInterface uiInitializationHandler;
        private readonly ICreateProcessAsUserWrapper createProcessAsUserWrapper;
        private readonly ILogger<HubUserInputHelper> logger;
        private readonly Semaphore postEnrollmentUiLock;

        public HubUserInputHelper(IFeatureHelper featureHelper, IHelper helper, 
                                  IHandleCommunication handleCommunication, IProcessCancellationProvider processCancellationProvider, 
                                  IInitializeUserInterface uiInitializationHandler, IHandlePostEnrollmentUi handlePostEnrollment,
                                  ICreateProcessAsUserWrapper createProcessAsUserWrapper, ILogger<HubUserInputHelper> logger)
        {
            this.featureHelper = featureHelper;
            this.helper = helper;
            this.handleCommunication = handleCommunication;
            this.handlePostEnrollment = handlePostEnrollment;
            this.processCancellationProvider = processCancellationProvider;
            this.uiInitializationHandler = uiInitializationHandler;
            this.createProcessAsUserWrapper = createProcessAsUserWrapper;
            this.logger = logger;
            // A named semaphore with count 1 is shared by every holder of this name in the current
            // session, including other processes, so at most one Hub UI prompt is in flight at
            // once.
            this.postEnrollmentUiLock = new Semaphore(1, 1, "Local\\PostEnrollmentIntelligentHubEnrollmentMutex");
        }

        public Task<string> GetInputFromUserAsync(int minimumLength, ProtectorType protectorType,
                                                    bool isEnhancedPinRequired, bool isBitlockerToGoPrompt, string driveLetter = "")
        {
            this.logger.LogDebug("GetInputFromUserAsync | minimumLength: {minimumLength}, protectorType: {protectorType}, isEnhancedPinRequired: {isEnhancedPinRequired}, isBitlockerToGoPrompt: {isBitlockerToGoPrompt}, driveLetter: {driveLetter}",
                minimumLength, protectorType,
                isEnhancedPinRequired, isBitlockerToGoPrompt,
                driveLetter);

            // The choice depends only on isBitlockerToGoPrompt; isEnhancedPinRequired is used on
            // the Hub path and driveLetter only on the native path.
            return isBitlockerToGoPrompt ? this.GetInputFromNativeEnrollmentAsync(minimumLength, protectorType, isBitlockerToGoPrompt, driveLetter)
                                        : this.GetInputFromHubAsync(minimumLength, protectorType, isEnhancedPinRequired);
        }

        private async Task<string> GetInputFromHubAsync(int minimumLength, ProtectorType protectorType, bool isEnhancedPinRequired)
        {
            try
            {
                await this.handleCommunication.StartAsync(CancellationToken.None).ConfigureAwait(false);

                var value = await this.featureHelper.IsFeatureEnabledAsync(
                    "BitlockerEnhancementMode")
                    .ConfigureAwait(false);

                // Any protector other than ExternalKey gets ClearKeyMode. ExternalKey gets
                // PinProtector only when the BitlockerEnhancementMode feature is on and an
                // enhanced PIN is required, and PreBootKeyMode otherwise. For example, ExternalKey
                // with the feature on but isEnhancedPinRequired false gives PreBootKeyMode.
                var communicationType = protectorType != ProtectorType.ExternalKey ? HubApi.BitlockerPromptCommunicationType.ClearKeyMode
                                        : (value && isEnhancedPinRequired) ? HubApi.BitlockerPromptCommunicationType.PinProtector
                                                                            : HubApi.BitlockerPromptCommunicationType.PreBootKeyMode;

                var bitLockerPromptRequest = new HubApi.BitlockerPrompt
                {
                    MinimumLength = minimumLength,
                    Type = communicationType,
                    BitlockerPinComplexityEnabled = featureHelper.GetFeatureKeyValue("BitlockerPinComplexityEnabled", true)
                };

                var bitLockerPromptResponse = await this.GetBitLockerUserResponseAsync(bitLockerPromptRequest).ConfigureAwait(false);

                // A null reply, a blank PIN or one shorter than minimumLength all give an empty
                // string. For example, with minimumLength 6 a reply of "1234" is rejected.
                if (bitLockerPromptResponse is null || String.IsNullOrWhiteSpace(bitLockerPromptResponse.Pin) || bitLockerPromptResponse.Pin.Length < minimumLength)
                {
                    this.logger.LogError("Failed to Obtain Pin from Hub.UI Prompt or Invalid or Empty Pin received from Hub.UI Prompt");
                    return string.Empty;
                }
                // The sync event is published only after a valid PIN, so a failed prompt does not
                // trigger a sync.
                await this.handleCommunication.PublishEventAsync("Evteto.Hub.Sync");
                return bitLockerPromptResponse.Pin;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to Obtain Pin from Hub.UI Prompt ");
            }

            return string.Empty;
        }

        /// <summary>
        /// The pipe handler writes this field and GetInputFromNativeEnrollmentAsync reads it after
        /// the pipe task ends. Because the field belongs to the instance, two native prompts on the
        /// same instance must not overlap.
        /// </summary>
        private string key;

        private Task<IpcResponse> MessageHandlerAsync(IpcEntity request)
        {
            // The cast expects the pipe request object to be a string; the reply "Success" is sent
            // back whatever that value is.
            this.key = (string)request.RequestObject;
            return Task.FromResult(new IpcResponse
            {
                Response = "Success"
            });
        }

        private async Task<HubApi.BitlockerPrompt> GetBitLockerUserResponseAsync(HubApi.BitlockerPrompt bitLockerPromptRequest)
        {
            var releaseNeeded = false;
            try
            {
                // The wait can be cancelled through the process cancellation token. The result is
                // stored in releaseNeeded so the finally block releases the semaphore only if it
                // was taken.
                releaseNeeded = await this.postEnrollmentUiLock.WaitOneAsync(this.processCancellationProvider.Cancellation)
                    .ConfigureAwait(true);

                if (!releaseNeeded)
                {
                    this.logger.LogError("Failed to get bitlocker user input.");
                    // The empty prompt has no Pin, so the check in GetInputFromHubAsync turns it
                    // into an empty string.
                    return new HubApi.BitlockerPrompt();
                }
                await this.uiInitializationHandler.LaunchHubUiAsync(null).ConfigureAwait(true);

                return await this.handlePostEnrollment.SendMessageAsync<HubApi.BitlockerPrompt, HubApi.BitlockerPrompt>("Evteto.Hub.Bitlocker", bitLockerPromptRequest)
                    .ConfigureAwait(true);
            }
            finally
            {
                // The release sits in finally, so the semaphore is freed even when launching the
                // UI or sending the message throws, and later prompts are not blocked.
                if (releaseNeeded)
                {
                    this.postEnrollmentUiLock.Release();
                }
            }
        }

        private async Task<string> GetInputFromNativeEnrollmentAsync(int minimumLength, ProtectorType protectorType, bool isBitlockerToGoPrompt, string driveLetter = "")
        {
            // The field is cleared first so that a value from an earlier prompt is never returned
            // if no new message arrives.
            this.key = string.Empty;
            try
            {
                const string pipeCommandName = "StartupPinTransfer";
                var pipeServer = ServiceProviderHandle.ServiceProvider.GetService<IPipeServer>();
                // SingleMessage is set before StartAsync, so the server handles one message and
                // the awaited task can finish after the prompt's reply.
                pipeServer.SingleMessage = true;

                using var cancellation = new CancellationTokenSource();

                var task = pipeServer.StartAsync(pipeCommandName, ProcessContextEnum.System, this.MessageHandlerAsync,
                    null, cancellation.Token);

                var additionalArguments = "BitLockerStartupPinAPA";
                if (isBitlockerToGoPrompt) 
                {
                    // Only letters, digits, ':' and '\\' are kept before the drive letter is put
                    // on the cmd.exe command line. For example, "E:\\ & del" becomes "E:\\del",
                    // with the spaces and '&' removed.
                    var safeDriveLetter = new string((driveLetter ?? string.Empty).Where(c => char.IsLetterOrDigit(c) || c == ':' || c == '\\').ToArray());
                    additionalArguments = $"BitlockerToGoPasswordPrompt {minimumLength} {safeDriveLetter}";
                }
                else if (protectorType == ProtectorType.ExternalKey)
                {
                    additionalArguments = $"BitLockerStartupPinAPA {minimumLength}";
                }
                else if (protectorType == ProtectorType.Passphrase)
                {
                    additionalArguments = $"BitLockerStartupPassword {minimumLength}";
                }

                // The prompt is run through cmd.exe with /C, so the shell runs
                // NativeEnrollment.exe with the selected arguments and then exits.
                additionalArguments = $"/C NativeEnrollment.exe {additionalArguments}";
                this.logger.LogDebug("GetInputFromNativeEnrollmentAsync AgentBinaryPath={path}, commandToRun={cmd}", this.helper.AgentBinaryPath, additionalArguments);
                // A prompt that did not start sends no reply, so the pipe stops listening.
                if (!this.createProcessAsUserWrapper.ExecuteCommand("cmd.exe", this.helper.AgentBinaryNet462Path, additionalArguments))
                {
                    cancellation.Cancel();
                }

                // The task ends after one message is handled or after the cancellation above. If
                // no message came, key stays empty, and an exception from the task is caught below
                // and also gives an empty string.
                await task.ConfigureAwait(false);
                return this.key;
            }
            catch (Exception exception)
            {
                this.logger.LogError(exception, "Failed to Obtain Pin from Native Enrollment Prompt ");
            }

            return string.Empty;
        }
    }
}

/*
 * Drives AMT activation through the RPC client wrapper. It reads control-mode text, checks the
 * device id and derives a profile name from it, then builds and runs the activate command.
 * IsEcsIdValid must run before Activate, because it stores _deviceId and _profile, and the command
 * builder reads both. Without that call, _profile is null, and the exception is turned into a
 * failed result by Activate's catch block. Retry uses IDeviceInformation to read the control mode
 * and IDeviceDeactivation to undo an activation, waits, and then calls Activate once more.
 */
using Intel.Ccs.Client.Abstractions;
using C2CClientModule.Enums;
using System;
using System.Linq;
using System.Text;
using System.Threading;
using C2CClientModule.Interfaces;

namespace C2CClientModule.Core
{
    internal class DeviceActivation : IDeviceActivation
    {
        private readonly ILogger _logger;
        private readonly IRpcClientWrapper _rpcClientWrapper;
        private readonly IDeviceInformation _deviceInformation;
        private readonly IDeviceDeactivation _deviceDeactivation;
        /// <summary>
        /// Set by IsEcsIdValid; ends in "-1" or "-2" depending on the mode requested at validation
        /// time.
        /// </summary>
        private string _profile;
        private string _deviceId;

        public DeviceActivation(ILogger logger, IRpcClientWrapper rpcClientWrapper, 
            IDeviceInformation deviceInformation, IDeviceDeactivation deviceDeactivation)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _rpcClientWrapper = rpcClientWrapper ?? throw new ArgumentNullException(nameof(rpcClientWrapper));
            _deviceInformation = deviceInformation ?? throw new ArgumentNullException(nameof(deviceInformation));
            _deviceDeactivation = deviceDeactivation ?? throw new ArgumentNullException(nameof(deviceDeactivation));
        }

        /// <summary>
        /// A case-sensitive substring test on the control-mode text; IsActivatedInACM below works
        /// the same way.
        /// </summary>
        public bool IsActivatedInCCM(string amtControlMode)
        {
            amtControlMode = amtControlMode ?? throw new ArgumentNullException(nameof(amtControlMode));

            if (amtControlMode.Contains("activated in client control mode"))
            {
                return true;
            }
            return false;
        }

        public bool IsActivatedInACM(string amtControlMode)
        {
            amtControlMode = amtControlMode ?? throw new ArgumentNullException(nameof(amtControlMode));

            if (amtControlMode.Contains("activated in admin control mode"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The order matters: "pre-provisioning state" is checked first. Any other text containing
        /// "control mode" counts as already activated. Text with neither phrase is treated as a
        /// failed read.
        /// </summary>
        public (bool, string) IsReadyForActivation(string amtControlMode)
        {
            amtControlMode = amtControlMode ?? throw new ArgumentNullException(nameof(amtControlMode));

            if (amtControlMode.Contains("pre-provisioning state"))
            {
                return (true, "");
            }

            if (amtControlMode.Contains("control mode"))
            {

                string message = "AMT already activated or AMT not ready.";
                _logger.LogMessage(LogLevel.Error, message, nameof(IsReadyForActivation));
                return (false, message);
            }

            var activateError = "Error returned during check for AMT activation.";
            _logger.LogMessage(LogLevel.Error, activateError, nameof(IsReadyForActivation));
            return (false, activateError);
        }

        public bool IsEcsIdValid(IModuleArgs moduleArgs, bool wantToAcmActivate)
        {
            moduleArgs = moduleArgs ?? throw new ArgumentNullException(nameof(moduleArgs));
            // The id is stored before any check, so a failed call still replaces the previous
            // value; a null DeviceId throws on the length check.
            _deviceId = moduleArgs.DeviceId;

            // Requiring exactly 34 characters also guarantees that indexes 8 and 17, read by
            // ExtractProfileName, exist.
            if (_deviceId.Length != 34)
            {
                var logMessage = "DeviceId length must be 34 characters.";
                _logger.LogMessage(LogLevel.Error, logMessage, nameof(IsEcsIdValid));
                return false;
            }

            if (_deviceId.Any(c => char.IsWhiteSpace(c) || c == '"'))
            {
                var logMessage = "DeviceId contains invalid characters.";
                _logger.LogMessage(LogLevel.Error, logMessage, nameof(IsEcsIdValid));
                return false;
            }

            // _profile is assigned only after the length and character checks pass; a wrong dot
            // position makes it null.
            _profile = ExtractProfileName(moduleArgs.DeviceId, wantToAcmActivate);
            if (string.IsNullOrEmpty(_profile))
            {
                var logMessage = "Profile name is not valid.";
                _logger.LogMessage(LogLevel.Error, logMessage, nameof(IsEcsIdValid));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs three steps: a check-access call, the activate command, then the info command. The
        /// info output is only logged; the returned text is the activation output.
        /// </summary>
        public (bool, string) Activate(IModuleArgs moduleArgs, bool wantToAcmActivate)
        {
            moduleArgs = moduleArgs ?? throw new ArgumentNullException(nameof(moduleArgs));
            try
            {
                var activateMode = wantToAcmActivate ? "acmactivate" : "activate";
                _logger.LogMessage(LogLevel.Information, $"Starting to {activateMode} device", nameof(Activate));

                var accessCode = _rpcClientWrapper.RpcCheckAccess();
                if (accessCode != 0)
                {
                    // A non-zero code is cast to ErrorLogs to show its display name next to the
                    // number.
                    var logError = $"Error returned during check access. Error code - {accessCode}: {EnumHelpers.GetDisplayName((ErrorLogs)accessCode)}.";
                    _logger.LogMessage(LogLevel.Error, logError, nameof(Activate));
                    return (false, logError);
                }

                // The command is built from _profile and _deviceId as stored by the last
                // IsEcsIdValid call.
                var rpcCmdActivation = HandleRpcCmdActivation(moduleArgs, wantToAcmActivate);
                var checkResult = _rpcClientWrapper.RpcExec(Encoding.ASCII.GetBytes(rpcCmdActivation));
                if (checkResult.Item1 != 0)
                {
                    var logError = $"Error returned during activation. Error code - {checkResult.Item1}: {EnumHelpers.GetDisplayName((ErrorLogs)checkResult.Item1)}.";
                    _logger.LogMessage(LogLevel.Error, logError, nameof(Activate));
                    return (false, logError);
                }

                var (exitCodeInfo, outputInfo) = _rpcClientWrapper.RpcExec(Encoding.ASCII.GetBytes(Constants.Module.AMTCommands.InfoMode));
                _logger.LogMessage(LogLevel.Information, outputInfo, nameof(Activate));
                return (true, checkResult.Item2);
            }
            catch (Exception ex)
            {
                var activateError = "Error returned during activation. Error : " + ex.Message + ".";
                _logger.LogMessage(LogLevel.Error, activateError, nameof(Activate));
                return (false, activateError);
            }
        }

        /// <summary>
        /// Deactivates first (skipped in pre-provisioning state), waits, and then activates once.
        /// If that activation fails, it deactivates again before returning the failure message.
        /// </summary>
        public (bool, string) Retry(IModuleArgs moduleArgs, bool wantToAcmActivate)
        {
            moduleArgs = moduleArgs ?? throw new ArgumentNullException(nameof(moduleArgs));
            try
            {
                var activateMode = wantToAcmActivate ? "acmactivate" : "activate";
                _logger.LogMessage(LogLevel.Debug, $"Retrying activate as {activateMode}...", nameof(Retry));

                var deactivateResult = Deactivate(moduleArgs);
                if (!deactivateResult.Item1)
                {
                    return (false, deactivateResult.Item2);
                }

                _logger.LogMessage(LogLevel.Information, "Waiting 35 seconds to retry activation...", nameof(Retry));
                // Blocks the calling thread for 35000 ms between deactivation and the new attempt.
                Thread.Sleep(35000);

                var secondRetryResult = Activate(moduleArgs, wantToAcmActivate);
                if (!secondRetryResult.Item1)
                {
                    var logError = $"Second retry failed to activate in {activateMode}.";
                    _logger.LogMessage(LogLevel.Error, logError, nameof(Retry));
                    _logger.LogMessage(LogLevel.Error, $"Second retry failed details: {secondRetryResult.Item2}", nameof(Retry));

                    Deactivate(moduleArgs);
                    return (false, logError);
                }

                _logger.LogMessage(LogLevel.Information, "Retry finished. Second attempt.", nameof(Retry));
                return (true, "");
            }
            catch (Exception ex)
            {
                var logError = "Error returned during retry. Error : " + ex.Message + ".";
                _logger.LogMessage(LogLevel.Error, logError, nameof(Retry));
                return (false, logError);
            }
        }

        /// <summary>
        /// Reads the current control mode and deactivates from client control mode (no password)
        /// unless the device is already in pre-provisioning state. IsReadyForActivation logs an
        /// error for any other state, so an activated device writes an error line here even though
        /// deactivation goes on.
        /// </summary>
        private (bool, string) Deactivate(IModuleArgs moduleArgs)
        {
            var (resultCheckControlMode, amtControlMode) = _deviceInformation.GetControlMode();
            if(IsReadyForActivation(amtControlMode).Item1)
            {
                _logger.LogMessage(LogLevel.Information, "Device is in pre-provisioning state not necessary to deactivate.", nameof(Deactivate));
                return (true, "");
            }

            _logger.LogMessage(LogLevel.Information, $"Deactivating...", nameof(Deactivate));
            var (deactivateResult, deactivateMessage) = _deviceDeactivation.DeactivateDevice(moduleArgs, false);
            if (!deactivateResult)
            {
                var logError = $"Error while deactivating. Error: " + deactivateMessage;
                _logger.LogMessage(LogLevel.Error, logError, nameof(Deactivate));
                return (false, logError);
            }
            
            _logger.LogMessage(LogLevel.Information, "Successfully deactivated.", nameof(Deactivate));
            return (true, "");
        }

        /// <summary>
        /// Requires dots at indexes 8 and 17 and keeps the first two dot-separated parts. For
        /// example, "AAAAAAAA.BBBBBBBB.CCCCCCCCCCCCCCCC" gives "AAAAAAAA.BBBBBBBB-2" for ACM or
        /// "AAAAAAAA.BBBBBBBB-1" otherwise. Any further dots are ignored.
        /// </summary>
        private static string ExtractProfileName(string deviceId, bool wantToAcmActivate)
        {
            var dotCharFirst = deviceId[8];
            var dotCharSecond = deviceId[17];
            if (dotCharFirst != '.' || dotCharSecond != '.')
            {
                return null;
            }

            var partsId = deviceId.Split('.');
            var profileSuffix = wantToAcmActivate ? "-2" : "-1";
            return partsId[0] + '.' + partsId[1] + profileSuffix;
        }

        private string HandleRpcCmdActivation(IModuleArgs moduleArgs, bool wantToAcmActivate)
        {
            // The server address uses the wss scheme, puts "amt." in front of the TargetApi host,
            // and ends with the /activate path.
            var domainName = "wss://amt." + moduleArgs.TargetApi.Host + "/activate";

            string commandRpcClient;
            if (wantToAcmActivate)
            {
                // Drops the two-character suffix, so "AAAAAAAA.BBBBBBBB-2" gives the tenant
                // "AAAAAAAA.BBBBBBBB".
                var tenant = _profile.Substring(0, _profile.Length - 2);

                commandRpcClient = $"activate -u {domainName} -profile {_profile} -h {_deviceId} -tenant {tenant} -skipamtcertcheck";

                _logger.LogMessage(LogLevel.Debug, "Target amt control mode cmd: " + commandRpcClient, nameof(HandleRpcCmdActivation));

                return commandRpcClient;
            }

            // Replaces the last character with "1", so a profile stored as "X-2" by an ACM
            // validation is sent as "X-1".
            var profile = _profile.Substring(0, _profile.Length - 1) + "1";
            commandRpcClient = "activate -u " + domainName + " -profile " + profile + " -h " + _deviceId + " -skipamtcertcheck";

            _logger.LogMessage(LogLevel.Debug, "Target amt control mode cmd: " + commandRpcClient, nameof(HandleRpcCmdActivation));
            return commandRpcClient;
        }
    }
}

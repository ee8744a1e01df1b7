/*
 * Runs local AMT deactivation through the RPC client wrapper. It checks access, chooses the
 * client-mode command or the admin-mode command with a password, and executes it as ASCII bytes.
 * The admin-mode password comes from the module properties and must pass IAmtPasswordValidator.
 * Failures come back as (false, message) rather than exceptions, except for a null moduleArgs.
 * Each call stores moduleArgs in a field so the property helper can read it, and the helper passes
 * its error text back through _paramsErrorMessage.
 */
using C2CClientModule.Enums;
using C2CClientModule.Interfaces;
using Intel.Ccs.Client.Abstractions;
using System;
using System.Text;

namespace C2CClientModule.Core
{
    internal class DeviceDeactivation : IDeviceDeactivation
    {
        private readonly IRpcClientWrapper _rpcClientWrapper;
        /// <summary>
        /// Replaced on every DeactivateDevice call; read only by the property helper.
        /// </summary>
        private IModuleArgs _moduleArgs;
        private readonly IAmtPasswordValidator _amtPasswordValidator;
        private readonly ILogger _logger;
        private string _paramsErrorMessage;

        public DeviceDeactivation(ILogger logger, IRpcClientWrapper rpcClientWrapper, 
            IAmtPasswordValidator amtPasswordValidator)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _rpcClientWrapper = rpcClientWrapper ?? throw new ArgumentNullException(nameof(rpcClientWrapper));
            _amtPasswordValidator = amtPasswordValidator ?? throw new ArgumentNullException(nameof(amtPasswordValidator));
        }

        public (bool, string) DeactivateDevice(IModuleArgs moduleArgs, bool wantToAcmDeactivate = false)
        {
            _moduleArgs = moduleArgs ?? throw new ArgumentNullException(nameof(moduleArgs));
            try
            {
                var accessCode = _rpcClientWrapper.RpcCheckAccess();
                if (accessCode != 0)
                {
                    var logError = $"Error returned during check access. Error code - {accessCode}: {EnumHelpers.GetDisplayName((ErrorLogs)accessCode)}.";
                    _logger.LogMessage(LogLevel.Error, logError, nameof(DeactivateDevice));
                    return (false, logError);
                }

                string commandBuilder;
                if (wantToAcmDeactivate)
                {
                    // A missing key or a null value stops here with the message the helper set.
                    if (!ContainsKeyAndValueInModuleExecutionProperties("amt_password", out var amtPwd))
                    {
                        return (false, _paramsErrorMessage);
                    }

                    // The validator puts this context in front of its failure text.
                    var (isValidAmtPassword, amtPasswordReturnMessage) = _amtPasswordValidator.IsValidAmtPassword(amtPwd, "Failed to deactivate device in admin control mode.");
                    if (!isValidAmtPassword)
                    {
                        return (false, amtPasswordReturnMessage);
                    }
                    // The validator rejects '"', so the password cannot contain the quote that
                    // delimits it in this command.
                    commandBuilder = "deactivate -local -password \"" + amtPwd + "\" -skipamtcertcheck";
                    _logger.LogMessage(LogLevel.Information, "Starting deactivation from Admin Control Mode...", nameof(DeactivateDevice));
                }
                else
                {
                    commandBuilder = "deactivate -local -skipamtcertcheck";
                    _logger.LogMessage(LogLevel.Information, "Starting deactivation from Client Control Mode...", nameof(DeactivateDevice));
                }

                // A non-zero exit code is reported with its ErrorLogs display name; any other
                // failure, such as null Properties, lands in the catch block.
                var result = _rpcClientWrapper.RpcExec(Encoding.ASCII.GetBytes(commandBuilder));
                if (result.Item1 != 0)
                {
                    var logError = $"Error returned during deactivation. Error code - {result.Item1}: {EnumHelpers.GetDisplayName((ErrorLogs)result.Item1)}.";
                    _logger.LogMessage(LogLevel.Error, logError, nameof(DeactivateDevice));
                    return (false, logError);
                }

                return (true, "Device deactivated");
            }
            catch (Exception ex)
            {
                var logException = "Error during deactivating. " + ex.Message + ".";
                _logger.LogMessage(LogLevel.Error, logException, nameof(DeactivateDevice));
                return (false, logException);
            }
        }

        /// <summary>
        /// An empty string counts as present here; the password validator then rejects it.
        /// </summary>
        private bool ContainsKeyAndValueInModuleExecutionProperties(string propertyKey, out string propertyValue)
        {
            if (!_moduleArgs.Properties.TryGetValue(propertyKey, out propertyValue) || propertyValue == null)
            {
                _paramsErrorMessage = $"Failed to deactivate device in admin control mode.. {propertyKey} key or value not found in the parameters.";
                _logger.LogMessage(LogLevel.Error, _paramsErrorMessage, nameof(ContainsKeyAndValueInModuleExecutionProperties));
                return false;
            }
            return true;
        }
    }
}

/*
 * Writes the integer from the module's "value" parameter as a DWORD under the HKLM LMS IntelAMTUNS
 * key. CreateRegistryKeyInHKLM parses the parameter with GetKeyValue. It then updates through
 * OpenSubKey when SubKeyExist reports the value present, and through CreateSubKey otherwise. Every
 * failure path ends in a single debug log carrying a reason and returns false.
 */
using C2CClientModule.Interfaces;
using Intel.Ccs.Client.Abstractions;
using System;

namespace C2CClientModule.Utils
{
    internal class RegistryCreator : IRegistryCreator
    {
        private readonly ILogger _logger;
        private readonly IRegistryWrapper _registryWrapper;

        public RegistryCreator(ILogger logger, IRegistryWrapper registryWrapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _registryWrapper = registryWrapper ?? throw new ArgumentNullException(nameof(registryWrapper));
        }

        public bool CreateRegistryKeyInHKLM(IModuleExecutionProperties modExecProps)
        {
            string reason = string.Empty;

            if (modExecProps != null)
            {
                try
                {
                    var keyValue = GetKeyValue(modExecProps);
                    
                    // A negative number is GetKeyValue's failure marker, so a real negative
                    // parameter such as "-5" is refused as well.
                    if (keyValue >= 0)
                    {
                        bool registrySuccessfullyCreated;
                        if (_registryWrapper.SubKeyExist(@"SYSTEM\CurrentControlSet\Services\LMS\IntelAMTUNS"))
                        {
                            registrySuccessfullyCreated = _registryWrapper.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\LMS\IntelAMTUNS", keyValue);
                        }
                        else
                        {
                            registrySuccessfullyCreated = _registryWrapper.CreateSubKey(@"SYSTEM\CurrentControlSet\Services\LMS\IntelAMTUNS", keyValue);
                        }

                        // If the wrapper returns false, reason stays empty and the final log
                        // carries no explanation.
                        if (registrySuccessfullyCreated)
                        {
                            _logger.LogMessage(LogLevel.Debug, $"Registry key FWCIRAWorkaround created/updated with value: {keyValue}", nameof(CreateRegistryKeyInHKLM));
                            return true;
                        }
                    }
                    else
                    {
                        reason = ", because the key or value in the parameters are empty or incorrect.";
                    }
                }
                catch (Exception ex)
                {
                    reason = ". Failed to create the registry key an error occurred: " + ex.Message;
                }
            }
            else
            {
                reason =" module parameters can not be empty";
            }

            _logger.LogMessage(LogLevel.Debug, $"Registry key FWCIRAWorkaround not created/updated{reason}", nameof(CreateRegistryKeyInHKLM));
            return false;
        }

        private static int GetKeyValue(IModuleExecutionProperties modExecProps)
        {
            // The non-short-circuit & evaluates both sides, so ContainsKey runs even when the
            // parameter set is empty.
            if (modExecProps.GetAll().Count != 0 & modExecProps.ContainsKey("value"))
            {
                //Get the value from the parameters and check if it is numeric
                var keyValueString = modExecProps.GetValue("value");
                var isNumeric = int.TryParse(keyValueString, out int keyValueInt);

                // Decimal text such as "42" parses directly; Convert repeats the parse that
                // TryParse has already done.
                if (keyValueString != null && isNumeric)
                {
                    return Convert.ToInt32(keyValueString);
                }
                else if (keyValueString != null && keyValueString.Contains("0x000000"))
                {
                    // Base 16 conversion accepts a 0x prefix, so "0x000000FF" gives 255. Malformed
                    // hex throws a FormatException, which the caller's catch reports as the
                    // reason.
                    return Convert.ToInt32(keyValueString, 16);
                }
            }
            // Returned for an empty parameter set, a missing "value" key, a null value, and
            // non-numeric text without the hex marker.
            return -1;
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Text.Json;
using C2CClientModule.Enums;
using C2CClientModule.Interfaces;
using Intel.Ccs.Client.Abstractions;
using Newtonsoft.Json;

namespace C2CClientModule.Core
{
    /// <summary>
    /// Checks the AMT password and the Wi-Fi settings JSON, builds one rpc command line from them,
    /// and runs it through the rpc client.
    /// </summary>
    internal class WifiConfiguration : IWifiConfiguration
    {
        private readonly ILogger _logger;
        private readonly IRpcClientWrapper _rpcClientWrapper;
        private string _rpcCmd = string.Empty;
        private IModuleExecutionProperties _moduleExecutionProperties;
        private string _amtPwd;
        private DTOs.WifiSettings _wifiSettings = new DTOs.WifiSettings();
        private string _wifiSettingsJson;

        public WifiConfiguration(ILogger logger, IRpcClientWrapper rpcClientWrapper)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _rpcClientWrapper = rpcClientWrapper ?? throw new ArgumentNullException(nameof(rpcClientWrapper));
        }

        /// <summary>
        /// Returns false on any check failure or a nonzero rpc result; the reason is written to the
        /// log only.
        /// </summary>
        public bool Add8021XConfiguration(IModuleExecutionProperties modExecProps)
        {
            _moduleExecutionProperties = modExecProps ?? throw new ArgumentNullException(nameof(modExecProps));

            if (!ValidatePropertiesAndCreateRpcCmd())
            {
                // The password or JSON may already be held in fields when a later check fails.
                ClearSensitiveData();
                return false;
            }

            _logger.LogMessage(LogLevel.Information, "Starting 802.1x configuration..", nameof(Add8021XConfiguration));

            (int, string) rpcValues = _rpcClientWrapper.RpcExec(Encoding.ASCII.GetBytes(_rpcCmd));

            // A nonzero first item is treated as an ErrorLogs code; a value with no matching
            // member is still cast.
            if (rpcValues.Item1 != 0)
            {
                var errCode = (ErrorLogs) rpcValues.Item1;
                _logger.LogMessage(
                    LogLevel.Error,
                    string.Format("Error returned during 802.1x configuration. Error code - {0}: {1}.",
                        rpcValues, EnumHelpers.GetDisplayName(errCode)),
                    nameof(Add8021XConfiguration));
                return false;
            }

            return true;
        }

        /// <summary>
        /// The password is checked before the settings, so a bad password is reported and the
        /// settings are never parsed.
        /// </summary>
        private bool ValidatePropertiesAndCreateRpcCmd()
        {
            if (!IsValidAmtPassword(out _amtPwd))
            {
                return false;
            }

            if (!WifiSettingsTryParse(out _wifiSettingsJson))
            {
                return false;
            }

            CreateRpcCmd();
            return true;
        }

        private bool IsValidAmtPassword(out string amtPwdPropertyValue)
        {
            if (!ContainsKeyAndValueInModuleExecutionProperties(WifiCfgParams.AmtPwdKey, out amtPwdPropertyValue))
            {
                return false;
            }

            // Length is counted in ASCII bytes after encoding, so 8 to 32 bytes are allowed.
            byte[] amtPwdPropertyValueBytes = Encoding.ASCII.GetBytes(amtPwdPropertyValue);

            // Colons, commas and double quotes are refused because the password is put inside
            // double quotes in the command line.
            if (amtPwdPropertyValueBytes.Length < 8 || amtPwdPropertyValueBytes.Length > 32
                || amtPwdPropertyValue.Contains(":") || amtPwdPropertyValue.Contains(",")
                || amtPwdPropertyValue.Contains("\"") || amtPwdPropertyValue.Any(c => c < 32 || c > 126))
            {
                _logger.LogMessage(
                    LogLevel.Error,
                    string.Format("{0}. Invalid {1} value. Must contain 7-bit ASCII characters in the range of 32-126, excluding ‘:’, ‘,’ and ‘”’ characters. Minimum length is {2} and maximum length {3}.",
                        "802.1x configuration not applied", 
                        WifiCfgParams.AmtPwdKey, 
                        8, 
                        32),
                    nameof(IsValidAmtPassword));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Order matters: parsing fills _wifiSettings, which the length and field checks read after
        /// it.
        /// </summary>
        private bool WifiSettingsTryParse(out string wifiSettingsJsonValue)
        {
            if (!ContainsKeyAndValueInModuleExecutionProperties(WifiCfgParams.WifiSettingsKey,
                out wifiSettingsJsonValue))
            {
                return false;
            }

            if (!IsValidWifiSettingsList(wifiSettingsJsonValue))
            {
                _logger.LogMessage(LogLevel.Error,
                    "The format of the WifiSettings JSON array provided is not valid. Verify the keys and values match with the documentation.",
                    nameof(WifiSettingsTryParse));
                return false;
            }

            if (!IsValidWifiConfigsListLength())
            {
                return false;
            }

            if (!IsValidWifiSettingsListProperties() || !JsonArrayTryParseToString(wifiSettingsJsonValue))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Profiles in ieee8021xConfigs are checked first so each wifiConfig can point only to a
        /// profile name already collected here.
        /// </summary>
        private bool IsValidWifiSettingsListProperties()
        {
            List<string> availableIeee8021XProfileNames = new List<string>();

            foreach (DTOs.Ieee8021XConfigs ieee8021XConfig in _wifiSettings.Ieee8021XConfigs)
            {
                if (!ValidateModel(ieee8021XConfig))
                {
                    return false;
                }

                if (!IsValidProfileName(ieee8021XConfig.Ieee8021XProfileName))
                {
                    return false;
                }

                availableIeee8021XProfileNames.Add(ieee8021XConfig.Ieee8021XProfileName);

                if (!IsValidUsername(ieee8021XConfig.Username))
                {
                    return false;
                }

                if (!IsValidAuthProtocol(ieee8021XConfig.AuthenticationProtocol))
                {
                    return false;
                }

                if (!IsValidClientCert(ieee8021XConfig.ClientCert))
                {
                    return false;
                }

                if (!IsValidCaCert(ieee8021XConfig.CaCert))
                {
                    return false;
                }
            }

            foreach (DTOs.WifiConfigs wifiConfig in _wifiSettings.WifiConfigs)
            {
                if (!ValidateModel(wifiConfig))
                {
                    return false;
                }

                if (!IsValidProfileName(wifiConfig.ProfileName))
                {
                    return false;
                }

                if (!IsValidSsid(wifiConfig.Ssid))
                {
                    return false;
                }

                if (!IsValidPriority(wifiConfig.Priority))
                {
                    return false;
                }

                if (!IsValidAuthMethod(wifiConfig.AuthenticationMethod))
                {
                    return false;
                }

                if (!IsValidEncryptionMethod(wifiConfig.EncryptionMethod))
                {
                    return false;
                }

                if (!IsValidIeee8021XProfileName(wifiConfig.Ieee8021XProfileName, availableIeee8021XProfileNames))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the data annotation attributes on the DTO, checking all properties, and logs every
        /// failed rule.
        /// </summary>
        private bool ValidateModel<T>(T model) where T : class
        {
            var validationContext = new ValidationContext(model, null, null);
            var validationResults = new List<ValidationResult>();

            bool result = Validator.TryValidateObject(model, validationContext, validationResults, true);
            
            if (!result)
            {
                foreach (var validationResult in validationResults)
                {
                    _logger.LogMessage(
                        LogLevel.Error,
                        $"802.1x configuration not applied. {validationResult.ErrorMessage}.", 
                        nameof(ValidateModel));
                }
            }
            
            return result;
        }

        private bool ContainsKeyAndValueInModuleExecutionProperties(string propertyKey, out string propertyValue)
        {
            // A missing key and a null value are both treated as absent; an empty string still
            // passes this check.
            if (!_moduleExecutionProperties.TryGetValue(propertyKey, out propertyValue) || propertyValue == null)
            {
                _logger.LogMessage(
                    LogLevel.Error,
                    $"802.1x configuration not applied. {propertyKey} key or value not found in the parameters.",
                    nameof(ContainsKeyAndValueInModuleExecutionProperties));
                return false;
            }

            return true;
        }

        private bool IsValidProfileName(string configNamePropertyValue)
        {
            if (configNamePropertyValue.Length > 32)
            {
                _logger.LogMessage(
                    LogLevel.Error,
                    string.Format("{0}. Invalid {1} value. Maximum length is {2}.",
                        "802.1x configuration not applied",
                        WifiCfgParams.ProfileNameKey, 
                        32),
                    nameof(IsValidProfileName));
                return false;
            }

            return true;
        }

        private bool IsValidAuthMethod(int authMethodPropertyValue)
        {
            if (!Enum.IsDefined(typeof(WifiCfgParams.AuthenticationMethod), authMethodPropertyValue))
            {
                _logger.LogMessage(
                    LogLevel.Error,
                    string.Format("{0}. Invalid {1} value. Supported values: {2} for {3} and {4} for {5}.",
                        "802.1x configuration not applied",
                        WifiCfgParams.AuthMethodKey,
                        (int)WifiCfgParams.AuthenticationMethod.WPA_IEEE8021X,
                        WifiCfgParams.AuthenticationMethod.WPA_IEEE8021X,
                        (int)WifiCfgParams.AuthenticationMethod.WPA2_IEEE8021X,
                        WifiCfgParams.AuthenticationMethod.WPA2_IEEE8021X),
                    nameof(IsValidAuthMethod));
                return false;
            }

            return true;
        }

        private bool IsValidEncryptionMethod(int encryptionMethodPropertyValue)
        {
            if (!Enum.IsDefined(typeof(WifiCfgParams.EncryptionMethod), encryptionMethodPropertyValue))
            {
                _logger.LogMessage(
                    LogLevel.Error,
                    string.Format("{0}. Invalid {1} value. Supported values: {2} = {3} and {4} for {5}.",
                        "802.1x configuration not applied",
                        WifiCfgParams.EncryptionMethodKey,
                        (int)WifiCfgParams.EncryptionMethod.TKIP,
                        WifiCfgParams.EncryptionMethod.TKIP,
                        (int)WifiCfgParams.EncryptionMethod.CCMP,
                        WifiCfgParams.EncryptionMethod.CCMP),
                    nameof(IsValidEncryptionMethod));
                return false;
            }

            return true;
        }

        /// <summary>
        /// The name has to match exactly, case included, one profileName from the ieee8021xConfigs
        /// array.
        /// </summary>
        private bool IsValidIeee8021XProfileName(string ieee8021XProfileNameValue, ICollection<string> availableIeee8021XProfileNames)
        {
            if (!availableIeee8021XProfileNames.Contains(ieee8021XProfileNameValue))
            {
                _logger.LogMessage(
                    LogLevel.Error,
                    "802.1x configuration not applied. Invalid ieee8021xProfileName value. Should be specified in ieee8021xConfigs json array.",
                    nameof(IsValidIeee8021XProfileName));
                return false;
            }

            return true;
        }

        private bool IsValidSsid(string ssidPropertyValue)
        {
            if (ssidPropertyValue.Length > 32)
            {
                _logger.LogMessage(
                    LogLevel.Error,
                    string.Format("{0}. Invalid {1} value. Maximum length is {2}.",
                            "802.1x configuration not applied",
                            WifiCfgParams.SsidKey, 
                            32),
                    nameof(IsValidSsid));
                return false;
            }

            return true;
        }
        
        private bool IsValidUsername(string usernamePropertyValue)
        {
            // The length check is 32 characters, but the log message gives 128 as the maximum.
            if (usernamePropertyValue.Length > 32)
            {
                _logger.LogMessage(
                    LogLevel.Error,
                    string.Format("{0}. Invalid {1} value. Maximum length is {2}.",
                        "802.1x configuration not applied",
                        WifiCfgParams.UsernameKey, 
                        128),
                    nameof(IsValidUsername));
                return false;
            }

            return true;
        }

        private bool IsValidAuthProtocol(int authProtocolPropertyValue)
        {
            if (!Enum.IsDefined(typeof(WifiCfgParams.AuthenticationProtocol), authProtocolPropertyValue))
            {
                _logger.LogMessage(
                    LogLevel.Error,
                    string.Format("{0}. Invalid {1} value. Supported values: {2} for {3}, EAP_PEAP_MSCHAP_V2\u200B (not yet supported in rpc-go).",
                        "802.1x configuration not applied",
                        WifiCfgParams.AuthProtocolKey,
                        (int) WifiCfgParams.AuthenticationProtocol.EAP_TLS,
                        WifiCfgParams.AuthenticationProtocol.EAP_TLS),
                    nameof(IsValidAuthProtocol));
                return false;
            }

            return true;
        }

        private bool IsValidPriority(int priorityPropertyValue)
        {
            // Range from 0 to 255 inclusive.
            if (priorityPropertyValue < 0
                || priorityPropertyValue > 255)
            {
                _logger.LogMessage(
                    LogLevel.Error,
                    string.Format("{0}. Invalid {1} value. Must contain values from {2} to {3}.",
                            "802.1x configuration not applied",
                            WifiCfgParams.PriorityKey,
                            0,
                            255),
                    nameof(IsValidPriority));
                return false;
            }

            return true;
        }
        
        private bool IsValidClientCert(string clientCertPropertyValue)
        {
            try
            {
                // The limit is on decoded bytes, e.g. 5468 base64 characters decode to 4101 bytes
                // and are refused. Bad base64 or null goes to the catch and logs the same size
                // message.
                if (Convert.FromBase64String(clientCertPropertyValue).Length >
                    4100)
                {
                    _logger.LogMessage(
                        LogLevel.Error,
                        string.Format("{0}. Invalid {1} value. Maximum length is {2} bytes.",
                                "802.1x configuration not applied",
                                WifiCfgParams.ClientCertKey,
                                4100),
                        nameof(IsValidClientCert));
                    return false;
                }
            }
            catch (Exception)
            {
                _logger.LogMessage(
                    LogLevel.Error,
                    string.Format("{0}. Invalid {1} value. Maximum length is {2} bytes.",
                            "802.1x configuration not applied",
                            WifiCfgParams.ClientCertKey,
                            4100),
                    nameof(IsValidClientCert));
                return false;
            }

            return true;
        }

        private bool IsValidCaCert(string caCertPropertyValue)
        {
            try
            {
                // Same rule with a 2500 byte limit on the decoded CA certificate.
                if (Convert.FromBase64String(caCertPropertyValue).Length >
                    2500)
                {
                    _logger.LogMessage(
                        LogLevel.Error,
                        string.Format("{0}. Invalid {1} value. Maximum length is {2} bytes.",
                                "802.1x configuration not applied",
                                WifiCfgParams.CaCertKey,
                                2500),
                        nameof(IsValidCaCert));
                    return false;
                }
            }
            catch (Exception)
            {
                _logger.LogMessage(
                    LogLevel.Error,
                    string.Format("{0}. Invalid {1} value. Maximum length is {2} bytes.",
                        "802.1x configuration not applied",
                            WifiCfgParams.CaCertKey,
                            2500),
                    nameof(IsValidCaCert));
                return false;
            }

            return true;
        }

        private bool IsValidWifiSettingsList(string wifiSettingsStrValue)
        {
            try
            {
                // System.Text.Json matches names by case here, so JSON keys have to fit the DTO
                // names or attributes exactly; a missing array gives null and fails.
                _wifiSettings = System.Text.Json.JsonSerializer.Deserialize<DTOs.WifiSettings>(wifiSettingsStrValue);

                if (_wifiSettings?.Ieee8021XConfigs == null || _wifiSettings?.WifiConfigs == null)
                {
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                _logger.LogMessage(LogLevel.Debug, e.Message, nameof(IsValidWifiSettingsList));
                return false;
            }
        }

        private bool IsValidWifiConfigsListLength()
        {
            // An empty wifiConfigs array passes; more than 8 entries fail.
            if (_wifiSettings.WifiConfigs.Length > 8)
            {
                _logger.LogMessage(
                    LogLevel.Error,
                    string.Format("The supported maximum of {0} are {1}.",
                            WifiCfgParams.WifiConfigsKey, 
                            8),
                    nameof(IsValidWifiConfigsListLength));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Serializing the raw string wraps it in quotes and escapes inner quotes as \". These
        /// become doubled quotes, so the whole JSON stays one quoted argument, spaces included.
        /// </summary>
        private bool JsonArrayTryParseToString(string wifiSettingsJsonValue)
        {
            try
            {
                var sb = new StringBuilder(JsonConvert.SerializeObject(wifiSettingsJsonValue));
                sb.Replace("\\\"", "\"\"");
                _wifiSettingsJson = sb.ToString();

                return true;
            }
            catch (Exception e)
            {
                _logger.LogMessage(LogLevel.Debug, e.Message, nameof(JsonArrayTryParseToString));
                return false;
            }
        }

        /// <summary>
        /// The password and JSON fields are cleared right after use; the finished command line,
        /// password included, stays in _rpcCmd.
        /// </summary>
        private void CreateRpcCmd()
        {
            _rpcCmd = $"{"configure wireless -password"} \"{_amtPwd}\" -configJson {_wifiSettingsJson}";
            ClearSensitiveData();
        }

        private void ClearSensitiveData()
        {
            _amtPwd = null;
            _wifiSettingsJson = null;
        }
    }
}

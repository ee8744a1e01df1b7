/*
 * Extension helpers for enrollment exchanges: they read single field values from a response,
 * render requests and responses as log text with secret fields masked, and turn a response's
 * network fields into agent proxy settings. GetDataFromResponse is the lookup the proxy path
 * relies on, and it returns an empty string when a field is absent. SaveProxySettingsAsync saves
 * all proxy settings as one batch through the supplied business object. SensitiveEnrollmentFields
 * decides which values are masked in every formatted section.
 */
namespace EvviNo.Hub.Win32Agent.ClientCommunication.Entity
{
    using Core.Business;
    using Core.Model;
    using HubApi.Enrollment;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    public static class EnrollmentResponseExtension
    {
        /// <summary>
        /// Values of these fields are replaced by "****" in formatted output; any field not listed
        /// here is printed in clear text, so a new secret field must be added here.
        /// </summary>
        private static readonly List<EnrollmentField> SensitiveEnrollmentFields = new List<EnrollmentField>
                                                                                  {
                                                                                      EnrollmentField.EnrollmentPassword,
                                                                                      EnrollmentField.AuthToken,
                                                                                      EnrollmentField.ProxyPassword,
                                                                                      EnrollmentField.AgentProxyPassword
                                                                                  };

        /// <summary>
        /// Returns the value of the first data entry whose Field equals dataType, or an empty
        /// string when the response is null or has no such entry; later duplicates of the same
        /// field are ignored.
        /// </summary>
        public static string GetDataFromResponse(this EnrollmentResponse response, EnrollmentField dataType)
        {
            var field = string.Empty;
            // For a null response the null-conditional yields a null sequence, which the check
            // below treats like no match.
            var lst = response?.DataField.Where(x => x.Field == dataType).Select(x => x.FieldValue);
            if (lst != null && lst.Any())
            {
                field = lst.First();
            }

            return field;
        }

        /// <summary>
        /// Builds a multi-line log string with the step, the action and every data field; a null
        /// response still produces the header, with blank step and action.
        /// </summary>
        public static string FormatEnrollmentResponse(this EnrollmentResponse response)
        {
            var formatStr = new StringBuilder();

            formatStr.Append($"\nStep - {response?.Step} \n Action - {response?.Action} \n Data : \n");

            if (response?.DataField != null)
            {
                foreach (var field in response?.DataField)
                {
                    // A sensitive field shows "****" only when it holds a value, so an empty
                    // secret prints as blank and the log still shows whether it was set.
                    formatStr.Append(!SensitiveEnrollmentFields.Contains(field.Field) ?
                                         $"{field.Field} - {field.FieldValue} \n" :
                                         $"{field.Field} - {(!string.IsNullOrEmpty(field.FieldValue) ? "****" : string.Empty)} \n");
                }
            }

            return formatStr.ToString();
        }

        /// <summary>
        /// Builds a log string in three parts: the selectable options with their values and
        /// default, the enrollment data, and the cached data with its error message. The data and
        /// cached-data headers are always written, even when those parts are empty or the request
        /// is null.
        /// </summary>
        public static string FormatEnrollmentRequest(this EnrollmentRequest request)
        {
            var formatStr = new StringBuilder();

            formatStr.Append($"\nStep - {request?.Step} \n");

            if (request?.DataSelection != null)
            {
                foreach (var selection in request.DataSelection)
                {
                    formatStr.Append($"{selection.Field} : \n");
                    // Each option value goes on its own line under the field name.
                    foreach (var value in selection.Value)
                    {
                        formatStr.Append($"{value}\n");
                    }

                    formatStr.Append($"Default - {selection.DefaultValue} \n");
                }
            }

            formatStr.Append("Enrollment Data : \n");

            if (request?.DataField != null)
            {
                foreach (var field in request.DataField)
                {
                    formatStr.Append(!SensitiveEnrollmentFields.Contains(field.Field) ?
                                         $"{field.Field} - {field.FieldValue} \n" :
                                         $"{field.Field} - {(!string.IsNullOrEmpty(field.FieldValue) ? "****" : string.Empty)} \n");
                }
            }

            formatStr.Append("Cached Data : \n");

            if (request?.CachedData?.DataField != null)
            {
                foreach (var field in request.CachedData.DataField)
                {
                    formatStr.Append(!SensitiveEnrollmentFields.Contains(field.Field) ?
                                         $"{field.Field} - {field.FieldValue} \n" :
                                         $"{field.Field} - {(!string.IsNullOrEmpty(field.FieldValue) ? "****" : string.Empty)} \n");
                }

                // The error message is appended only when the cached data has a field list, and
                // with no trailing newline because it ends the text.
                formatStr.Append($"Error Message - {request.CachedData.ErrorMessage}");
            }

            return formatStr.ToString();
        }

        /// <summary>
        /// Maps the response's network choice onto five proxy setting keys and saves them together.
        /// Any exception, including one from the save call, is logged and swallowed, so callers
        /// cannot tell from this method whether the save happened.
        /// </summary>
        public static async Task SaveProxySettingsAsync(this EnrollmentResponse response, IAgentSettingBusiness agentSettingBusiness)
        {
            try
            {
                var proxyMode = response.GetDataFromResponse(EnrollmentField.AgentNetwork);
                // A blank or missing AgentNetwork value means the response carries no proxy data,
                // so nothing is saved and the existing settings stay as they are.
                if (!string.IsNullOrWhiteSpace(proxyMode))
                {
                    var agentSettingsToSave = new List<AgentSettingModel>();

                    var requireAuth = false;
                    // The comparison ignores case, so "Manual" or "MANUAL" selects an explicit
                    // host and port; every other non-blank value falls through to auto-detection.
                    if (proxyMode.ToLowerInvariant() == "manual")
                    {
                        agentSettingsToSave.Add(new AgentSettingModel
                                                {
                                                    Key = "AutoDetectProxy",
                                                    Value = "false"
                                                });

                        agentSettingsToSave.Add(new AgentSettingModel
                                                {
                                                    Key = "ProxyServerAddress",
                                                    Value = response.GetDataFromResponse(EnrollmentField.AgentProxyHost)
                                                });

                        agentSettingsToSave.Add(new AgentSettingModel
                                                {
                                                    Key = "ProxyPort",
                                                    Value = response.GetDataFromResponse(EnrollmentField.AgentProxyPort)
                                                });

                        // bool.Parse accepts only "true" or "false" in any letter case. A missing
                        // field gives an empty string, which throws FormatException and reaches
                        // the outer catch before any setting is saved.
                        requireAuth = bool.Parse(response.GetDataFromResponse(EnrollmentField.AgentProxyRequireAuth));

                        // Without authentication the credentials are written as empty strings,
                        // which clears values left from an earlier enrollment.
                        agentSettingsToSave.Add(new AgentSettingModel
                                                {
                                                    Key = "ProxyUsername",
                                                    Value = requireAuth ? response.GetDataFromResponse(EnrollmentField.AgentProxyUsername) : string.Empty
                                                });

                        agentSettingsToSave.Add(new AgentSettingModel
                                                {
                                                    Key = "ProxyPassword",
                                                    Value = requireAuth ? response.GetDataFromResponse(EnrollmentField.AgentProxyPassword) : string.Empty
                                                });
                    }
                    else
                    {
                        // Auto-detect mode writes an empty host, port and credentials, overwriting
                        // any earlier manual configuration.
                        agentSettingsToSave.Add(new AgentSettingModel
                                                {
                                                    Key = "AutoDetectProxy",
                                                    Value = "true"
                                                });

                        agentSettingsToSave.Add(new AgentSettingModel
                                                {
                                                    Key = "ProxyServerAddress",
                                                    Value = string.Empty
                                                });

                        agentSettingsToSave.Add(new AgentSettingModel
                                                {
                                                    Key = "ProxyPort",
                                                    Value = string.Empty
                                                });

                        agentSettingsToSave.Add(new AgentSettingModel
                                                {
                                                    Key = "ProxyUsername",
                                                    Value = string.Empty
                                                });

                        agentSettingsToSave.Add(new AgentSettingModel
                                                {
                                                    Key = "ProxyPassword",
                                                    Value = string.Empty
                                                });
                    }

                    var success = agentSettingsToSave.Count > 0;

                    if (success)
                    {
                        // The boolean returned by the save call decides whether the success or the
                        // failure message is logged.
                        success = await agentSettingBusiness.SaveAgentSettingAsync(agentSettingsToSave).ConfigureAwait(false);
                    }

                    if (success)
                    {
                        Hub.Logging.Log.Logger.LogInformation("Advanced Enrollment Settings for Proxy Saved to Database");
                    }
                    else
                    {
                        Hub.Logging.Log.Logger.LogError("Failed to Save Advanced Enrollment Settings for Proxy");
                    }
                }
                else
                {
                    Hub.Logging.Log.Logger.LogDebug($"The Enrollment Request Does not have any proxy information");
                }
            }
            catch (Exception ex)
            {
                Hub.Logging.Log.Logger.LogError(ex, "Failed to Save Advanced Enrollment Settings for Proxy");
            }
        }
    }
}

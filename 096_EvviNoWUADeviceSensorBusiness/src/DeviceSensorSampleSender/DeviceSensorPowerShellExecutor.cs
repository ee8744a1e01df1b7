/*
 * Runs a sensor's PowerShell script and checks its output against the declared response type.
 * ExecuteSensorAsync starts from a Failed response with empty logs and the current UTC time. It
 * rejects scripts that do not look like Base64 and then runs the script through the execution
 * helper. A failed or timed-out run logs the errors. Otherwise the first output line is validated,
 * and only a valid value is stored and marked Completed. Problems are appended to the attribute's
 * ExecutionLogs and written to the logger, so the caller can see why there is no value.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities.Powershell;
using Microsoft.Extensions.Logging;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using EvviNo.Hub.Common;
using EvviNo.Hub.Logging;
using EvviNo.WUA.DeviceSensor.Business.Interfaces;

namespace EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleSender
{
    public class DeviceSensorPowerShellExecutor : IDeviceSensorExecutor
    {
        /// <summary>
        /// Passed unchanged as the helper's timeout argument, so its unit is whatever the helper
        /// expects; 30 * 4 is 120.
        /// </summary>
        private const int Timeout = 30 * 4;
        private readonly IPowershellExecutionHelper powershellExecutionHelper;
        /// <summary>
        /// The keys are compared case-insensitively, so "Integer" and "INTEGER" both resolve to
        /// int.
        /// </summary>
        private readonly Dictionary<string, Type> responseDataTypes;
        private readonly ILogger<DeviceSensorPowerShellExecutor> logger;

        public DeviceSensorPowerShellExecutor(IPowershellExecutionHelper powershellExecutionHelper) : this(powershellExecutionHelper, Log.CreateLogger<DeviceSensorPowerShellExecutor>()) { }

        public DeviceSensorPowerShellExecutor(IPowershellExecutionHelper powershellExecutionHelper, ILogger<DeviceSensorPowerShellExecutor> logger)
        {
            this.powershellExecutionHelper = powershellExecutionHelper;
            this.logger = logger;
            responseDataTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            InitializeResponseDataTypes();
        }

        public async Task<SensorExecutionResponse> ExecuteSensorAsync(SensorDefinition definition)
        {
            // Initialise return variable
            SensorExecutionResponse response = new SensorExecutionResponse
            {
                SensorAttribute = new SensorAttribute { UuId = definition.Uuid.ToString(), ExecutionLogs = new StringBuilder(), ExecutedAt = DateTime.UtcNow },
                ExecutionStatus = ExecutionStatus.Failed
            };
            logger.LogInformation("Executing Sensor {definitionName}.", definition.Name);

            // Only the format is checked; the script is passed on to the helper without being
            // decoded.
            if (this.IsValidBase64String(definition.ScriptData))
            {
                var scriptCommand = new PowershellCommandData()
                {
                    Name = definition.Name,
                    Uuid = definition.Uuid.ToString(),
                    Type = PowershellExecutorSourceType.DeviceSensor
                };

                // Enum.Parse ignores case here and throws on a name that is not an enum member;
                // nothing in this method catches that exception.
                var executionResponse = await powershellExecutionHelper.ExecutePowershellCommandAsync(definition.ScriptData,
                    Timeout,
                        (ExecutionArchitecture)Enum.Parse(typeof(ExecutionArchitecture), definition.ExecutionArchitecture, true),
                        (VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionContext)Enum.Parse(typeof(VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionContext), definition.ExecutionContext, true),
                        false,
                        true,
                        scriptCommand).ConfigureAwait(false);

                if (!string.IsNullOrWhiteSpace(executionResponse.TerminatingError))
                {
                    response.SensorAttribute.ExecutionLogs.Append($"Terminating error occurred \" {executionResponse.TerminatingError}. \"");
                }

                logger.LogInformation("Sensor exited with the exit code {ExitCode}.", executionResponse.ExitCode);

                // On Failed or Timedout the output is not inspected, and Value stays null.
                if (executionResponse.ExecutionStatus == ExecutionStatus.Failed || executionResponse.ExecutionStatus == ExecutionStatus.Timedout)
                {
                    response.SensorAttribute.ExecutionLogs.Append($"Sensor Failed sanity with Error \" {executionResponse.Errors}\". ");
                    logger.LogError("Sensor Data Name: {Name} failed sanity", definition.Name);
                }

                else
                {
                    // Only the first output line is used. A null or empty result list becomes an
                    // empty string, so later length checks never see null.
                    var result = executionResponse.Results?.FirstOrDefault() ?? string.Empty;
                    Tuple<bool, string> responseValue = this.IsValidResponseType(result, definition.QueryResponseType);

                    if (responseValue.Item1)
                    {
                        response.SensorAttribute.UuId = definition.Uuid.ToString();
                        response.SensorAttribute.Value = result;
                        response.ExecutionStatus = ExecutionStatus.Completed;
                    }
                    else
                    {
                        // With a null type, the run stays Failed but nothing is logged. With a
                        // type set, string.Format receives the name, result and type as arguments
                        // 0, 1 and 2.
                        if (definition.QueryResponseType != null)
                        {
                            response.SensorAttribute.ExecutionLogs.Append(string.Format(responseValue.Item2, definition.Name, result, definition.QueryResponseType));
                            logger.LogError("{resp} {name} {value} {type}", responseValue.Item2, definition.Name, result, definition.QueryResponseType);
                        }
                    }
                }
            }
            else
            {
                response.SensorAttribute.ExecutionLogs.Append("Sensor Data is an invalid Base64 Format. ");
                logger.LogError("Sensor Data with {Name} is an invalid Base64 Format", definition.Name);
            }

            return response;
        }

        private void InitializeResponseDataTypes()
        {
            responseDataTypes.Add("string", typeof(string));
            responseDataTypes.Add("integer", typeof(int));
            responseDataTypes.Add("boolean", typeof(bool));
            responseDataTypes.Add("datetime", typeof(DateTime));
        }

        /// <summary>
        /// A null or empty string is rejected. Otherwise the trimmed text must have a length that
        /// is a multiple of 4 and contain only Base64 letters, digits, '+' or '/', with at most
        /// three '=' at the end. For example, "QUJD" passes and "QUJ" fails on length.
        /// Whitespace-only input trims to an empty string, which has length 0 and matches, so it
        /// passes.
        /// </summary>
        private bool IsValidBase64String(string commandDefinition)
        {
            if (string.IsNullOrEmpty(commandDefinition))
            {
                return false;
            }

            commandDefinition = commandDefinition.Trim();
            return commandDefinition.Length % 4 == 0 && Regex.IsMatch(commandDefinition, @"^[a-zA-Z0-9\+/]*={0,3}$", RegexOptions.None, System.Threading.Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Returns whether the value fits the type, together with the localized message to report
        /// if it does not.
        /// </summary>
        private Tuple<bool, string> IsValidResponseType(string result, string dataType)
        {
            GlobalizationResource globalizationResource = new GlobalizationResource();
            // A null or unknown type name always fails with InvalidDataType.
            if (dataType != null && responseDataTypes.ContainsKey(dataType))
            {
                var typeResult = TypeDescriptor.GetConverter(responseDataTypes[dataType]).IsValid(result);
                if (responseDataTypes[dataType] == typeof(string))
                {
                    // Strings must also be at most 1024 characters, so a 1025-character string
                    // fails with the Exceed1KBLimit message.
                    return Tuple.Create(typeResult && result.Length <= 1024, globalizationResource.GetString("Exceed1KBLimit"));
                }
                else if (responseDataTypes[dataType] == typeof(DateTime))
                {
                    // Date-times are checked with DateTime.TryParse under the current culture
                    // instead of the converter result.
                    return Tuple.Create(DateTime.TryParse(result, out _), globalizationResource.GetString("InvalidDataType"));
                }
                else
                {
                    // int and bool use their type converters; for example, "42" and "true" pass,
                    // while "abc" fails for both.
                    return Tuple.Create(typeResult, globalizationResource.GetString("InvalidDataType"));
                }
            }
            else
            {
                return Tuple.Create(false, globalizationResource.GetString("InvalidDataType"));
            }
        }
    }
}

/*
 * Turns an XML diagnostic command into a log-collection request, runs device diagnosis on it and,
 * when that yields a zipped file, hands the file to a log processor for upload. PushLogsAsync
 * drives the flow. ParseRequestLogCommand builds the request, with ParseEnum reading each value
 * attribute. The diagnostic handler then returns a zip path, the processor factory supplies a
 * processor, and SetExecutionResult maps the processor's outcome. Exceptions are logged rather
 * than thrown, and the caller sees COMPLETED only for a stop request or a successful processor
 * result; every other path returns PASS.
 */
namespace EvviNo.Hub.Win32Agent.Business.Events.LogCollection
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
    using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;

    using Microsoft.Extensions.Logging;

    using EvviNo.Hub.Common;
    using EvviNo.WUA.Diagnostic.Business;
    using EvviNo.WUA.Diagnostic.Business.LogProcessor;

    /// <summary>
    /// The LogHelper class.
    /// </summary>
    public class LogHelper : ILogHelper
    {
        /// <summary>
        /// Collaborators injected through the constructor and used only while handling a
        /// PushLogsAsync call.
        /// </summary>
        private readonly ILogProcessorFactory logProcessorFactory;
        private readonly ILogger<LogHelper> logger;
        private readonly IDiagnosticHandler diagnosticHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="LogHelper"/> class.
        /// </summary>
        /// <param name="logger">The logger object.</param>
        /// <param name="processorFactory">The log processor factory object.</param>
        /// <param name="diagnosticHandler">Instance of <see cref="IDiagnosticHandler"/></param>
        public LogHelper(ILogger<LogHelper> logger, ILogProcessorFactory processorFactory, IDiagnosticHandler diagnosticHandler)
        {
            this.logProcessorFactory = processorFactory;
            this.logger = logger;
            this.diagnosticHandler = diagnosticHandler;
        }

        /// <inheritdoc />
        public async Task<LogExecutionResult> PushLogsAsync(string payload)
        {
            // Starts as PASS with an empty processor result, so every early return carries a
            // non-null LogOperationResult; SetExecutionResult later writes into this same object.
            var executionResult = new LogExecutionResult
            {
                ExecutionStatus = ExecutionStatus.PASS,
                LogOperationResult = new LogProcessorResult()
            };
            try
            {
                // Parsing runs inside the try, so malformed XML rethrown by ParseRequestLogCommand
                // ends in the catch below and yields PASS.
                var diagnosticsOption = new DiagnosticsOption()
                {
                    LogRequest = ParseRequestLogCommand(payload),
                };
                // The handler receives every parsed request, stop requests included; the stop
                // check below runs only after it returns.
                var zippedFilePath = this.diagnosticHandler.StartDeviceDiagnosis(diagnosticsOption);

                //stopping log collection.
                if (diagnosticsOption.LogRequest.LogAction == VELVEREN.Win32.Agent.Entity.Diagnostic.Enums.LogAction.None)
                {
                    // A LogAction of None means stop: nothing is uploaded and the result is
                    // COMPLETED, whatever path the handler returned.
                    this.logger.LogInformation("Request Received from stopping log collection.");
                    executionResult.ExecutionStatus = ExecutionStatus.COMPLETED;
                    return executionResult;
                }

                // A null or empty path means diagnosis produced no package; the status stays PASS
                // and no processor is created.
                if (string.IsNullOrEmpty(zippedFilePath))
                {
                    this.logger.LogError("Device Diagnosis failed.");
                    executionResult.ExecutionStatus = ExecutionStatus.PASS;
                    return executionResult;
                }

                // The processor is resolved per call, only once a zip exists; its type name is
                // logged so the chosen implementation shows in the log.
                ILogProcessor logProcessor = await logProcessorFactory.GetLogProcessorAsync().ConfigureAwait(false);
                LogProcessorResult logResult = await logProcessor.ProcessLogAsync(filePath: zippedFilePath).ConfigureAwait(false);
                logger.LogInformation("Execution result is {result} from {LogProcessor}", logResult.IsSuccessStatusCode, logProcessor.GetType().Name);
                // Copies the processor's status code and remarks, and sets COMPLETED only when
                // IsSuccessStatusCode is true.
                SetExecutionResult(executionResult, logResult);
                return executionResult;
            }
            catch (Exception ex)
            {
                // Any exception, from parsing, diagnosis or the processor, is swallowed here; the
                // returned LogOperationResult is the one created at the start.
                this.logger.LogError(ex, "An error occured : {Message}", ex.Message);
                executionResult.ExecutionStatus = ExecutionStatus.PASS;
                return executionResult;
            }
        }

        /// <summary>
        /// Method to Parse Diagnostic options from sensor payload.
        /// </summary>
        /// <param name="request">Request Input.</param>
        /// <returns>Instance of <see cref="LogRequest"/></returns>
        private LogRequest ParseRequestLogCommand(string request)
        {
            // Fields absent from the XML keep the values of a new LogRequest; a missing parms
            // element returns it untouched.
            var logCollectionRequest = new LogRequest();
            try
            {
                // Element("cmd") on the document matches only when the root element is named cmd,
                // e.g. <cmd><parms>…</parms></cmd>; XDocument.Parse throws on null or malformed
                // text.
                XElement? cmdEle = XDocument.Parse(request).Element("cmd");

                if (cmdEle is null)
                {
                    this.logger.LogError("Invalid diagnostic Command.");
                    return logCollectionRequest;
                }

                // Each setting is a child of parms carrying a value attribute, such as <LogLevel
                // value="BASIC"/>.
                XElement? paramEle = cmdEle.Element("parms");
                if (paramEle != null)
                {
                    // A missing or unparsable level falls back to BASIC and an action to Start, so
                    // a request without LogAction starts collection.
                    logCollectionRequest.LogLevel = ParseEnum<VELVEREN.Win32.Agent.Entity.Diagnostic.Enums.LogLevel>(paramEle, "LogLevel", VELVEREN.Win32.Agent.Entity.Diagnostic.Enums.LogLevel.BASIC);
                    logCollectionRequest.LogAction = ParseEnum<VELVEREN.Win32.Agent.Entity.Diagnostic.Enums.LogAction>(paramEle, "LogAction", VELVEREN.Win32.Agent.Entity.Diagnostic.Enums.LogAction.Start);

                    // The mere presence of a LogSource element switches to the filtering format,
                    // even when its value does not parse.
                    logCollectionRequest.IsServerSupportsFiltering =
                        paramEle.Element("LogSource") != null;
                    if (!logCollectionRequest.IsServerSupportsFiltering)
                    {
                        // Without LogSource the package type is read from LogType instead.
                        logCollectionRequest.PackageType = ParseEnum<VELVEREN.Win32.Agent.Entity.Diagnostic.Enums.PackageType>(paramEle, "LogType", VELVEREN.Win32.Agent.Entity.Diagnostic.Enums.PackageType.None);
                    }
                    else
                    {
                        logCollectionRequest.PackageType = ParseEnum<VELVEREN.Win32.Agent.Entity.Diagnostic.Enums.PackageType>(paramEle, "LogSource", VELVEREN.Win32.Agent.Entity.Diagnostic.Enums.PackageType.None);
                        //LogPeriod to be converted to date time and places in here.
                        if (double.TryParse(paramEle.Element("LogPeriod")?.Attribute("value")?.Value, out double days))
                        {
                            // LogPeriod is a count of days back from local now. A value of "7"
                            // sets StartTime seven days earlier, and "1.5" sets it thirty-six
                            // hours earlier under a culture with a dot decimal. A value of "0", or
                            // text that does not parse, leaves StartTime unset.
                            if (days != 0)
                            {
                                logCollectionRequest.StartTime = DateTime.Now.AddDays(-days);
                            }
                        }
                    }

                    // Components are read in both formats.
                    XElement? logComponentsElement = paramEle.Element("LogComponents");
                    if (logComponentsElement != null)
                    {
                        // componentId is shared by two lambdas: Where writes it through TryParse
                        // and the next Select reads it. This works because LINQ streams each
                        // element through both steps before the next one, and ToList runs the
                        // query at once. Missing or unknown names are dropped and duplicates are
                        // kept; Enum.TryParse is case-sensitive here and also accepts numeric text
                        // such as "2".
                        var componentId = VELVEREN.Win32.Agent.Entity.Diagnostic.Enums.Component.None;
                        logCollectionRequest.Components =
                            logComponentsElement.Descendants("LogComponent")
                                .Select((packageItem) => packageItem.Attribute("value")?.Value)
                                .Where((component) => Enum.TryParse(component, out componentId))
                                .Select((component) => componentId).ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and rethrown, so the caller's catch decides the outcome and
                // no partly filled request is returned.
                this.logger.LogError(ex, "Failed to parse request for diagnostic. Using Default values for  Diagnostics.");
                throw;
            }

            return logCollectionRequest;
        }

        /// <summary>
        /// Method to parse enum values from <see cref="XElement"/>
        /// </summary>
        /// <param name="parentElement">Element to search within.</param>
        /// <param name="elementName">Name of attribute with in the element.</param>
        /// <param name="defaultValue">Default Enum Value.</param>
        /// <typeparam name="TEnum">TEnum type.</typeparam>
        /// <returns>TEnum <see cref="Enum"/> Type Value.</returns>
        private static TEnum ParseEnum<TEnum>(XElement parentElement, string elementName, TEnum defaultValue) where TEnum : struct
        {
            TEnum enumValue;
            // A missing element or attribute yields null, which TryParse rejects, so the default
            // is returned; matching is case-sensitive, and numeric text parses even to undefined
            // values.
            return Enum.TryParse(parentElement.Element(elementName)?.Attribute("value")?.Value, out enumValue) ? enumValue : defaultValue;
        }

        /// <summary>
        /// Sets the execution result based on log processor result.
        /// </summary>
        /// <param name="executionResult">Parameter to set the execution status of the command processor.</param>
        /// <param name="logResult">log processor result.</param>
        private static void SetExecutionResult(LogExecutionResult executionResult, LogProcessorResult logResult)
        {
            // Only a successful processor result becomes COMPLETED; a failure keeps PASS, the same
            // status PushLogsAsync uses on its error paths.
            executionResult.ExecutionStatus = logResult.IsSuccessStatusCode
                        ? ExecutionStatus.COMPLETED : ExecutionStatus.PASS;
            executionResult.LogOperationResult.IsSuccessStatusCode = logResult.IsSuccessStatusCode;
            executionResult.LogOperationResult.StatusCode = logResult.StatusCode;
            executionResult.LogOperationResult.Remarks = logResult.Remarks;
        }
    }
}

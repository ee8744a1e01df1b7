using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;
using VELVEREN.Win32.Agent.Entity.Diagnostic.Request;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;

using Microsoft.Extensions.Logging;

using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Win32Agent.Business.HubHandlers;
using EvviNo.WUA.Diagnostic.Business;
using EvviNo.WUA.Diagnostic.Business.Parser;

using AgentEnums = VELVEREN.Win32.Agent.Entity.Diagnostic.Enums;

namespace EvviNo.Hub.Win32Agent.Business.Events.LogCollection
{
    /// <summary>
    /// Handles the EmailLogToSupport command to email logs to support via email using DI providers.
    /// </summary>
    public class EmailLogToSupportHandler : IHubMessageHandler
    {
        private readonly Core.Business.IAgentSettingBusiness agentSettingBusiness;
        private readonly IEnumerable<IDiagnosticCollector> diagnosticCollectors;
        private readonly IDiagnosticXmlParser diagnosticXmlParser;
        private readonly IEmailProviderSelector emailProviderSelector;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IHelper helper;
        private readonly ILogger<EmailLogToSupportHandler> logger;
        private readonly IUnifiedHandler unifiedHandler;

        // Use static semaphore to prevent concurrent email generation since OTE is not supported with email collection of logs.
        private static readonly SemaphoreSlim EmailLogsLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailLogToSupportHandler"/> class.
        /// </summary>
        /// <param name="agentSettingBusiness">The agent settings business.</param>
        /// <param name="diagnosticCollectors">The diagnostic collectors.</param>
        /// <param name="diagnosticXmlParser">The diagnostic xml parser.</param>
        /// <param name="emailProviderSelector">The email provider selector.</param>
        /// <param name="fileSystemWrapper">The file system wrapper.</param>
        /// <param name="helper">The helper.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="unifiedHandler">The unified handler.</param>
        public EmailLogToSupportHandler(
            Core.Business.IAgentSettingBusiness agentSettingBusiness,
            IEnumerable<IDiagnosticCollector> diagnosticCollectors,
            IDiagnosticXmlParser diagnosticXmlParser,
            IEmailProviderSelector emailProviderSelector,
            IFileSystemWrapper fileSystemWrapper,
            IHelper helper,
            ILogger<EmailLogToSupportHandler> logger,
            IUnifiedHandler unifiedHandler)
        {
            this.agentSettingBusiness = agentSettingBusiness;
            this.diagnosticCollectors = diagnosticCollectors;
            this.diagnosticXmlParser = diagnosticXmlParser;
            this.emailProviderSelector = emailProviderSelector;
            this.fileSystemWrapper = fileSystemWrapper;
            this.helper = helper;
            this.logger = logger;
            this.unifiedHandler = unifiedHandler;
        }

        /// <inheritdoc/>
        public async Task HandleMessageAsync(HubMessage hubMessage)
        {
            this.logger.LogInformation("Received email logs command");

            // Try to acquire the lock without waiting
            if (await EmailLogsLock.WaitAsync(TimeSpan.Zero).ConfigureAwait(false))
            {
                try
                {
                    this.logger.LogInformation("Emailing logs to support.");

                    var emailSent = await this.SendEmailUsingEmailProvider().ConfigureAwait(false);

                    if (emailSent)
                    {
                        this.logger.LogInformation("Successfully emailed logs to support.");
                    }
                    else
                    {
                        this.logger.LogError("Failed to email logs to support.");
                    }
                }
                catch (Exception ex)
                {
                    this.logger.LogError(ex, "Failed to email logs to support.");
                }
                finally
                {
                    // Always release the lock
                    EmailLogsLock.Release();
                }
            }
            else
            {
                this.logger.LogInformation("Email logs operation already in progress.");
            }
        }

        /// <summary>
        /// Sends the log email using the email provider selector.
        /// </summary>
        /// <returns>True if email was successful; otherwise, false.</returns>
        private async Task<bool> SendEmailUsingEmailProvider()
        {
            // Use the email provider selector to find the best available provider
            var emailProvider = await this.emailProviderSelector.SelectBestProviderAsync().ConfigureAwait(false);

            if (emailProvider == null)
            {
                this.logger.LogError("No email provider available");
                return false;
            }

            this.logger.LogInformation("Selected email provider: {ProviderName}", emailProvider.ClientName);

            // Generate the log file
            string logFilePath = this.GenerateLogFileAsync();

            if (string.IsNullOrEmpty(logFilePath))
            {
                this.logger.LogError("Failed to generate log file");
                return false;
            }

            string recipientEmail = await this.GetSupportEmailAsync().ConfigureAwait(false);
            string subject = await this.GetEmailSubjectAsync().ConfigureAwait(false);
            string body = await this.GetEmailBodyAsync().ConfigureAwait(false);

            this.logger.LogInformation(
                "Email would be sent to {Recipient} with subject '{Subject}' using {Provider}",
                recipientEmail,
                subject,
                emailProvider.ClientName);

            // Send email using the selected provider; the zip stays after a send for the user to attach it.
            var emailSent = false;
            try
            {
                emailSent = await emailProvider.SendLogEmailAsync(
                    recipientEmail,
                    subject,
                    body,
                    logFilePath).ConfigureAwait(false);
                return emailSent;
            }
            finally
            {
                if (!emailSent)
                {
                    fileSystemWrapper.DeleteDirectory(Path.GetDirectoryName(logFilePath), true);
                }
            }
        }

        /// <summary>
        /// Generates the log file.
        /// </summary>
        /// <returns>The log file path.</returns>
        private string GenerateLogFileAsync()
        {
            var diagnosticsXmlPath = Path.Combine(helper.AgentBinaryPath, "Diagnostics.xml");
            var fileContent = fileSystemWrapper.ReadAllText(diagnosticsXmlPath);

            var diagnosticOptions = diagnosticXmlParser.ParseDiagnosticsOption(fileContent, new List<PackageType> { PackageType.Diagnostic });

            string guid = $"Diagnostics_EvteTo_Hub_{Path.GetRandomFileName()}";
            string product = "Hub";
            string temporaryDiagnosticDirectory = Path.Combine(Path.GetTempPath(), guid, $"{product}_{DateTime.Now:yyyyMMddHHmmss}");

            try
            {
                diagnosticOptions.Packages
                    .SelectMany(package => package.PackageItems)
                    .Where(packageItem => Enum.TryParse(packageItem.Id, out Component component)
                        && component == Component.Hub)
                    .ToList()
                    .ForEach(packageItem =>
                    {
                        this.CollectLogsForPackageItem(packageItem, temporaryDiagnosticDirectory);
                    });

                var zipFilePath = temporaryDiagnosticDirectory + ".zip";
                fileSystemWrapper.ZipDirectory(temporaryDiagnosticDirectory, zipFilePath);
                fileSystemWrapper.DeleteDirectory(temporaryDiagnosticDirectory, true);

                return zipFilePath;
            }
            catch
            {
                var rootDirectory = Path.Combine(Path.GetTempPath(), guid);
                if (fileSystemWrapper.IsDirectoryExists(rootDirectory))
                {
                    fileSystemWrapper.DeleteDirectory(rootDirectory, true);
                }

                throw;
            }
        }

        /// <summary>
        /// Collects diagnostic logs for a given package item and saves them to a specified directory.
        /// </summary>
        /// <remarks>This method uses the configured diagnostic collectors to gather logs for the provided
        /// package item. The logs are saved to the specified directory.</remarks>
        /// <param name="packageItem">The package item to be processed for diagnostics collection. Cannot be null.</param>
        /// <param name="temporaryDiagnosticDirectory">The directory where the collected diagnostic logs will be temporarily stored. Must be a valid directory path.</param>
        private void CollectLogsForPackageItem(PackageItem packageItem, string temporaryDiagnosticDirectory)
        {
            this.logger.LogInformation("Collecting logs for {PackageItemName}", packageItem.Name);

            var hubTempFolder = this.fileSystemWrapper.CreateDirectory(Path.Combine(temporaryDiagnosticDirectory, packageItem.Name));
            foreach (var diagnosticCollector in diagnosticCollectors)
            {
                diagnosticCollector.CollectLatest(packageItem, hubTempFolder.FullName);
            }
        }

        /// <summary>
        /// Gets the support email address from agent settings.
        /// </summary>
        /// <returns>The support email address.</returns>
        private async Task<string> GetSupportEmailAsync()
        {
            try
            {
                var setting = await this.agentSettingBusiness.GetSettingsAsync("SupportEmailSettings")
                    .ConfigureAwait(false);
                return setting?.Value ?? "support-logs@logs.example";
            }
            catch (Exception ex)
            {
                this.logger.LogWarning(ex, "Failed to get support email from settings, using default");
                return "support-logs@logs.example";
            }
        }

        /// <summary>
        /// Gets the email subject.
        /// </summary>
        /// <returns>The email subject.</returns>
        private async Task<string> GetEmailSubjectAsync()
        {
            try
            {
                string subject = "Logs for  <DeviceService>, <Organisation Group>, <DeviceID>";
                return await this.ReplaceTemplateVariables(subject).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogWarning(ex, "Failed to get email subject from settings, using default");
                return $"Log Files from Device - {Environment.MachineName}";
            }
        }

        /// <summary>
        /// Gets the email body.
        /// </summary>
        /// <returns>The email body.</returns>
        private async Task<string> GetEmailBodyAsync()
        {
            try
            {
                string body = "Logs for  <DeviceService>, <Organisation Group>, <DeviceID>";
                return await this.ReplaceTemplateVariables(body).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger.LogWarning(ex, "Failed to get email body from settings, using default");
                return $"Log files generated on {DateTime.Now:yyyy-MM-dd HH:mm:ss} from device {Environment.MachineName}";
            }
        }

        /// <summary>
        /// Replaces template variables in the given template string.
        /// </summary>
        /// <param name="template">The template string.</param>
        /// <returns>The processed template.</returns>
        private async Task<string> ReplaceTemplateVariables(string template)
        {
            // Get actual values from SDK
            string udid = await this.unifiedHandler.FetchDeviceUdidAsync().ConfigureAwait(false);
            var groupSetting = await this.agentSettingBusiness.GetSettingsAsync("GroupId").ConfigureAwait(false);
            var replacements = new Dictionary<string, string>
            {
                { "<DeviceService>", this.helper.GetServerName() },
                { "<Organisation Group>", groupSetting?.Value ?? string.Empty },
                { "<DeviceID>", udid ?? string.Empty },
                { "<DateTime>", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") },
            };

            var result = new StringBuilder(template);
            foreach (var replacement in replacements)
            {
                result.Replace(replacement.Key, replacement.Value ?? string.Empty);
            }

            return result.ToString();
        }
    }
}

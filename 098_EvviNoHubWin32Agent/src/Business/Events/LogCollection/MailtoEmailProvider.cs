using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Utilities.Powershell;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.Win32Agent.Business.Events.LogCollection
{
    /// <summary>
    /// Fallback email provider that uses mailto protocol to open any available email client.
    /// Does not require Outlook installation and works with any mailto-compatible email client.
    /// </summary>
    public class MailtoEmailProvider : IEmailProvider
    {
        private readonly ILogger<MailtoEmailProvider> logger;
        private readonly IPowershellExecutionHelper powershellExecutionHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="MailtoEmailProvider"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="powershellExecutionHelper">The powershell execution helper.</param>
        public MailtoEmailProvider(
            ILogger<MailtoEmailProvider> logger,
            IPowershellExecutionHelper powershellExecutionHelper)
        {
            this.logger = logger;
            this.powershellExecutionHelper = powershellExecutionHelper;
        }

        /// <inheritdoc/>
        public string ClientName => "Default Mail Client (mailto)";

        /// <inheritdoc/>
        public long MaxAttachmentSizeBytes => 26214400; // 25 MB - standard email attachment limit
        /// <inheritdoc/>
        public Task<bool> ValidateEmailConfigurationAsync()
        {
            try
            {
                this.logger.LogDebug("Checking if mailto protocol is available");
                CheckEmailFileAssociation().Forget();
                this.logger.LogDebug("No specific email association found, but mailto protocol should be available");
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                this.logger.LogDebug(ex, "Error checking for mailto availability");
                return Task.FromResult(true);
            }
        }

        /// <summary>
        /// Sends an email with attachment using mailto protocol via PowerShell Start-Process.
        /// Since mailto cannot include attachments, shows file locations for manual attachment.
        /// </summary>
        /// <param name="recipientEmail">The recipient email address.</param>
        /// <param name="subject">The email subject.</param>
        /// <param name="body">The email body.</param>
        /// <param name="logFilePath">The path to the log file that will be opened for manual attachment.</param>
        /// <returns>True if the email client was opened successfully, false otherwise.</returns>
        public async Task<bool> SendLogEmailAsync(string recipientEmail, string subject, string body, string logFilePath)
        {
            try
            {
                this.logger.LogInformation("Attempting to send email via mailto protocol with file instructions: {LogFilePath}", logFilePath);
                var enhancedBody = body + "\n\n" +
                                "IMPORTANT: Please attach the following log file to this email:\n" +
                                "File Location: " + logFilePath + "\n" +
                                "File Size: " + string.Format("{0:N0} bytes\n\n", new FileInfo(logFilePath).Length) +
                                "Instructions:\n" +
                                "1. A file explorer window will open showing the log file\n" +
                                "2. In your email client, click the attachment button\n" +
                                "3. Select the highlighted log file from the explorer window\n" +
                                "4. Attach the file and send the email\n\n" +
                                string.Format("Generated on: {0:yyyy-MM-dd HH:mm:ss}\n", DateTime.Now) +
                                "Machine: " + Environment.MachineName;

                // Create mailto URL with recipient, subject, and enhanced body with file details
                var encodedSubject = WebUtility.UrlEncode(subject).Replace("+", "%20");
                var encodedBody = WebUtility.UrlEncode(enhancedBody).Replace("+", "%20");

                // Limit URL length for compatibility (most browsers limit to ~2000 chars)
                if (encodedBody.Length > 2000)
                {
                    var shortBody = WebUtility.UrlEncode(body + "\n\nPlease attach the log file from the opened file explorer window.\nFile: " + logFilePath).Replace("+", "%20");
                    encodedBody = shortBody;
                    this.logger.LogInformation("Body content was truncated due to length constraints");
                }

                var mailtoUrl = "mailto:" + recipientEmail + "?subject=" + encodedSubject + "&body=" + encodedBody;

                this.logger.LogInformation("Generated mailto URL for recipient: {RecipientEmail}", recipientEmail);

                // Use PowerShell Start-Process to launch the mailto URL with default mail client
                var powershellCommand = "Start-Process '" + mailtoUrl.Replace("'", "''") + "'";

                var result = await this.powershellExecutionHelper.ExecutePowershellCommandAsync(
                    powershellCommand,
                    30,
                    VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionArchitecture.AUTO,
                    VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionContext.SYSTEM).ConfigureAwait(false);

                if (result.ExecutionStatus == ExecutionStatus.COMPLETED)
                {
                    this.logger.LogInformation("Default mail client launched successfully");
                    await Task.Delay(1000).ConfigureAwait(false);
                    await this.OpenFileExplorerWithFileSelectedAsync(logFilePath).ConfigureAwait(false);
                    this.logger.LogInformation("File explorer opened with log file selected: {LogFilePath}", logFilePath);
                    return true;
                }
                else
                {
                    this.logger.LogError("Failed to launch mail client: {Errors}", result.Errors);
                    return false;
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to send email via mailto protocol");
                return false;
            }
        }

        /// <summary>
        /// Opens file explorer with the specified file pre-selected for easy access.
        /// </summary>
        /// <param name="filePath">The file path to select in the explorer.</param>
        private async Task OpenFileExplorerWithFileSelectedAsync(string filePath)
        {
            try
            {
                this.logger.LogInformation("Opening file explorer to select file: {FilePath}", filePath);
                var command = "Start-Process 'explorer.exe' -ArgumentList '/select,\"" + (filePath == null ? null : PowershellExecutionHelper.EscapeSingleQuotes(filePath)) + "\"'";

                var result = await this.powershellExecutionHelper.ExecutePowershellCommandAsync(
                    command,
                    30,
                    VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionArchitecture.AUTO,
                    VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionContext.SYSTEM).ConfigureAwait(false);

                if (result.ExecutionStatus == ExecutionStatus.COMPLETED)
                {
                    await Task.Delay(500).ConfigureAwait(false);
                    this.logger.LogInformation("File explorer opened successfully with file selected");
                }
                else
                {
                    this.logger.LogWarning("Failed to open file explorer with selected file: {Errors}", result.Errors);
                }
            }
            catch (Exception ex)
            {
                this.logger.LogWarning(ex, "Failed to open file explorer with selected file");
            }
        }

        /// <summary>
        /// Checks for email-related file associations in the Windows registry via PowerShell.
        /// This is purely informational and does not affect mailto functionality.
        /// </summary>
        private async Task CheckEmailFileAssociation()
        {
            try
            {
                var result = await this.powershellExecutionHelper.ExecutePowershellCommandAsync(
                    "assoc .eml",
                    30,
                    VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionArchitecture.AUTO,
                    VELVEREN.Win32.Agent.Entity.DeviceSensors.ExecutionContext.SYSTEM).ConfigureAwait(false);

                if (result?.ExecutionStatus == ExecutionStatus.COMPLETED)
                {
                    if (result.Results?.Count > 0)
                    {
                        var association = result.Results[0];
                        if (!string.IsNullOrEmpty(association) && association.Contains("="))
                        {
                            this.logger.LogDebug("Found email file association: {Output}", association.Trim());
                        }
                        else if (!string.IsNullOrEmpty(association) && association.Contains("File not found"))
                        {
                            this.logger.LogDebug("No system-wide email file association found");
                        }
                    }
                    else
                    {
                        this.logger.LogDebug("No email-related file associations found in system registry");
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogDebug(ex, "Error checking email file association");
            }
        }
    }
}

/*
 * Sends a log file as an attachment through the Microsoft Graph sendMail endpoint, authorized by a
 * bearer token. ValidateEmailConfigurationAsync must run first on the same instance: it asks the
 * token provider for a token and stores it in accessToken. SendLogEmailAsync checks that field,
 * and SendEmailViaGraphApiAsync puts it in the Authorization header. A send validates its
 * arguments and the file's existence, reads the file into a base64 attachment, wraps it in an
 * anonymous message object, serializes it to JSON and posts it. Failed checks, read errors and
 * HTTP failures are logged and returned as false.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.Business.Events.LogCollection
{
    /// <summary>
    /// Email provider that uses Microsoft Graph REST API to Outlook.
    /// This service uses a MSAL token stored in registry. The token is obtained trough a 
    /// WPF Auth Dialog shown during agent installation.
    /// Uses the modern Outlook MSAL client to get a token and MS graph APIs to send the email.
    /// </summary>
    public class ModernOutlookEmailProvider : IEmailProvider
    {
        /// <summary>
        /// The file wrapper serves existence checks and reads, the token provider the bearer token,
        /// and the factory a fresh HttpClient for each send.
        /// </summary>
        private readonly ILogger<ModernOutlookEmailProvider> logger;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IMsAuthTokenProvider msAuthTokenProvider;
        private readonly IHttpClientFactory httpClientFactory;
        /// <summary>
        /// Cached bearer token, empty until a successful validation; it is the only state shared
        /// between validation and sending, so both calls must use the same instance.
        /// </summary>
        private string accessToken = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="ModernOutlookEmailProvider"/> class.
        /// </summary>
        public ModernOutlookEmailProvider(
            ILogger<ModernOutlookEmailProvider> logger,
            IFileSystemWrapper fileSystemWrapper,
            IMsAuthTokenProvider msAuthTokenProvider,
            IHttpClientFactory httpClientFactory)
        {
            this.logger = logger;
            this.fileSystemWrapper = fileSystemWrapper;
            this.msAuthTokenProvider = msAuthTokenProvider;
            this.httpClientFactory = httpClientFactory;
        }

        /// <inheritdoc/>
        public string ClientName => "Microsoft Outlook";

        /// <inheritdoc/>
        public long MaxAttachmentSizeBytes => 26214400; // 25 MB - Outlook standard attachment limit

        /// <inheritdoc/>
        public async Task<bool> ValidateEmailConfigurationAsync()
        {
            try
            {
                // The provider reports success as a bool and exposes the token separately, so the
                // token is read only after a true result.
                if (await msAuthTokenProvider.AcquireTokenAsync().ConfigureAwait(false))
                {
                    accessToken = msAuthTokenProvider.AccessToken;
                    // A successful acquisition that leaves a blank token still counts as invalid.
                    return !string.IsNullOrWhiteSpace(accessToken);
                }

                return false;
            }
            catch (Exception ex)
            {
                // Any provider exception is treated as an unusable configuration rather than
                // propagated.
                this.logger.LogError(ex, "Error validating Outlook configuration via registry");
                return false;
            }
        }

        /// <inheritdoc/>
        public async Task<bool> SendLogEmailAsync(string recipientEmail, string subject, string body, string logFilePath)
        {
            // Cheap argument checks run before the token test and the file read; the first failing
            // rule ends the send.
            if (!ValidateEmailParameters(recipientEmail, subject, body, logFilePath))
            {
                return false;
            }
            
            // Guards against sending before ValidateEmailConfigurationAsync has stored a token.
            if (string.IsNullOrWhiteSpace(accessToken))
            {
                this.logger.LogError("Access token is not available. Please validate email configuration first.");
                return false;
            }

            this.logger.LogInformation("Attempting to send email using Graph API to {RecipientEmail}", recipientEmail);

            // A null attachment means the read failed and was already logged.
            var attachment = await CreateFileAttachmentAsync(logFilePath).ConfigureAwait(false);
            if (attachment == null)
            {
                return false;
            }

            // The message stays an object here and is serialized only in
            // SendEmailViaGraphApiAsync, whose bool becomes this method's result.
            var emailMessage = CreateEmailMessage(recipientEmail, subject, body, attachment);
            return await SendEmailViaGraphApiAsync(emailMessage).ConfigureAwait(false);
        }

        /// <summary>
        /// Validates email parameters.
        /// </summary>
        /// <param name="recipientEmail">The recipient email address.</param>
        /// <param name="subject">The email subject.</param>
        /// <param name="body">The email body.</param>
        /// <param name="logFilePath">The log file path.</param>
        /// <returns>True if parameters are valid, false otherwise.</returns>
        private bool ValidateEmailParameters(string recipientEmail, string subject, string body, string logFilePath)
        {
            // Blank subjects and bodies are rejected too, so every posted message has both. The
            // file existence check comes last because it is the only check that touches the disk.
            if (string.IsNullOrWhiteSpace(recipientEmail))
            {
                this.logger.LogWarning("Recipient email address is null or empty");
                return false;
            }

            if (string.IsNullOrWhiteSpace(subject))
            {
                this.logger.LogInformation("Email subject is null or empty");
                return false;
            }

            if (string.IsNullOrWhiteSpace(body))
            {
                this.logger.LogInformation("Email body is null or empty");
                return false;
            }

            if (string.IsNullOrWhiteSpace(logFilePath))
            {
                this.logger.LogWarning("Log file path is null or empty");
                return false;
            }

            if (!this.fileSystemWrapper.IsFileExists(logFilePath))
            {
                this.logger.LogWarning("Log file not found: {LogFilePath}", logFilePath);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates a file attachment object from the log file.
        /// </summary>
        /// <param name="logFilePath">The log file path.</param>
        /// <returns>File attachment dictionary or null if failed.</returns>
        private async Task<Dictionary<string, object>> CreateFileAttachmentAsync(string logFilePath)
        {
            // The synchronous ReadAllBytes is moved to the thread pool so the awaiting caller is
            // not blocked; the whole file is held in memory.
            try
            {
                // Read file as byte array for attachment
                byte[] fileBytes = await Task.Run(() => this.fileSystemWrapper.ReadAllBytes(logFilePath)).ConfigureAwait(false);

                var fileName = this.fileSystemWrapper.GetFileName(logFilePath);

                // Convert to base64
                string base64Content = Convert.ToBase64String(fileBytes);

                this.logger.LogDebug("Created attachment for file: {FileName}, Size: {FileSize} bytes",
                    fileName, fileBytes.Length);

                // A dictionary is used because the "@odata.type" key is not a valid C# identifier
                // and could not be an anonymous-type property; it marks the entry as a file
                // attachment. contentBytes is base64, a third larger than the file: 3,000,000
                // bytes become 4,000,000 characters.
                return new Dictionary<string, object>
                {
                    ["@odata.type"] = "#microsoft.graph.fileAttachment",
                    ["name"] = fileName,
                    ["contentBytes"] = base64Content
                };
            }
            catch (Exception ex)
            {
                // Read errors, such as a file removed after the existence check, end here and
                // return null.
                this.logger.LogError(ex, "Failed to create file attachment from {LogFilePath}", logFilePath);
                return null;
            }
        }

        /// <summary>
        /// Creates the email message object for Graph API.
        /// </summary>
        /// <param name="recipientEmail">The recipient email address.</param>
        /// <param name="subject">The email subject.</param>
        /// <param name="body">The email body.</param>
        /// <param name="attachment">The file attachment.</param>
        /// <returns>The email message object.</returns>
        private object CreateEmailMessage(string recipientEmail, string subject, string body, Dictionary<string, object> attachment)
        {
            // Serialized, the anonymous object keeps these property names, giving
            // {"message":{"subject":…,"body":{"contentType":"Text","content":…},"toRecipients":[{"emailAddress":{"address":…}}],"attachments":[…]}}.
            // The body is plain text and there is exactly one recipient.
            return new
            {
                message = new
                {
                    subject,
                    body = new
                    {
                        contentType = "Text",
                        content = body
                    },
                    toRecipients = new[]
                    {
                        new
                        {
                            emailAddress = new
                            {
                                address = recipientEmail
                            }
                        }
                    },
                    attachments = new[] { attachment }
                }
            };
        }
        /// <summary>
        /// Posts the serialized message to the me/sendMail path for the token's user and maps each
        /// outcome to a bool.
        /// </summary>
        private async Task<bool> SendEmailViaGraphApiAsync(object emailMessage)
        {
            try
            {
                string jsonPayload = JsonConvert.SerializeObject(emailMessage);
                // The client is created and disposed per call, so the Authorization header set
                // next stays on this client only.
                using var httpClient = httpClientFactory.CreateClient();
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                var content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
                // The relative path is appended as-is to whatever base UrlHelper returns.
                var sendMailUrl = UrlHelper.GetBaseUrl("graph.microsoft.com", true) + "v1.0/me/sendMail";
                var response = await httpClient.PostAsync(sendMailUrl, content).ConfigureAwait(false);

                // A null response or any non-success status counts as failure.
                if (response?.IsSuccessStatusCode ?? false)
                {
                    this.logger.LogInformation("Email sent successfully via Graph API");
                    return true;
                }

                // The error body is read only so it can be logged with the status code.
                var errorContent = response?.Content != null ? await response.Content.ReadAsStringAsync().ConfigureAwait(false) : null;
                this.logger.LogError("Failed to send email via Graph API. Status: {StatusCode}, Error: {ErrorContent}",
                    response?.StatusCode, errorContent);
                return false;
            }
            catch (HttpRequestException httpEx)
            {
                // Network-level failures raised by PostAsync.
                this.logger.LogError(httpEx, "HTTP request error occurred while sending email via Graph API");
                return false;
            }
            catch (TaskCanceledException tcEx)
            {
                // HttpClient reports its timeout as TaskCanceledException, so it is caught here
                // before the general handler.
                this.logger.LogError(tcEx, "Request timeout occurred while sending email via Graph API");
                return false;
            }
            catch (Exception ex)
            {
                // Anything else, serialization errors included, also becomes false.
                this.logger.LogError(ex, "Unexpected error occurred while sending email via Graph API");
                return false;
            }
        }
    }
}

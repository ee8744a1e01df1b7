namespace EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Implementation.Steps
{
    using global::EvviNo.Hub.HubApi.Enrollment;
    using global::EvviNo.Hub.Win32Agent.ClientCommunication;
    using global::EvviNo.Hub.Win32Agent.Common.Error.CustomException;
    using global::EvviNo.Hub.Win32Agent.Common.Util;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
    using Core.Business;
    using Core.Model;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using global::EvviNo.Hub.Win32Agent.ClientCommunication.Entity;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
    using global::EvviNo.Hub.Win32Agent.Enrollment.Business.VidmAuthServerResponse;
    using EnrollmentStep = global::EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.EnrollmentStep;
    using HubEnrollmentStep = global::EvviNo.Hub.HubApi.Enrollment.EnrollmentStep;

    /// <summary>
    /// Class for Validate Login Credentials handling.
    /// </summary>
    public class ValidateLoginCredentialsInputHandler : IHandleStepInput
    {
        /// <summary>
        /// The agentSettingBusiness instance.
        /// </summary>
        private readonly IAgentSettingBusiness agentSettingBusiness;

        /// <summary>
        /// The handlePostEnrollmentUi instance.
        /// </summary>
        private readonly IHandlePostEnrollmentUi handlePostEnrollmentUi;

        /// <summary>
        /// The fetchVidmAuthResponse instance.
        /// </summary>
        private readonly IFetchVidmAuthResponse fetchVidmAuthResponse;

        /// <summary>
        /// Instance to access helper functions useful for Window 32 platform
        /// </summary>
        private readonly IHelper helper;

        /// <summary>
        /// The logger instance.
        /// </summary>
        private readonly ILogger<ValidateLoginCredentialsInputHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidateLoginCredentialsInputHandler" /> class.
        /// </summary>
        /// <param name="agentSettingBusiness">The agentSettingBusiness instance.</param>
        /// <param name="handlePostEnrollmentUi">The handlePostEnrollmentUi instance.</param>
        /// <param name="fetchVidmAuthResponse">The fetchVidmAuthResponse instance.</param>
        /// <param name="logger">The logger instance.</param>
        /// <param name="helper">Instance to access helper functions useful for Window 32 platform</param>
        public ValidateLoginCredentialsInputHandler(IAgentSettingBusiness agentSettingBusiness, IHandlePostEnrollmentUi handlePostEnrollmentUi, IFetchVidmAuthResponse fetchVidmAuthResponse, ILogger<ValidateLoginCredentialsInputHandler> logger, IHelper helper)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(handlePostEnrollmentUi, nameof(handlePostEnrollmentUi));
            Enforce.NotNull(fetchVidmAuthResponse, nameof(fetchVidmAuthResponse));

            this.agentSettingBusiness = agentSettingBusiness;
            this.handlePostEnrollmentUi = handlePostEnrollmentUi;
            this.fetchVidmAuthResponse = fetchVidmAuthResponse;
            this.logger = logger;
            this.helper = helper;
        }

        /// <summary>
        /// Gets data for Validate Login Credentials from the DB.
        /// </summary>
        /// <param name="serverStepData">The serverStepData.</param>
        /// <returns>The <see cref="Task" />.</returns>
        public async Task<StepInput> GetStepInputFromDatabaseAsync(ServerStepData serverStepData)
        {
            var (keys, settingsFromDb) = await this.GenerateAndValidateStepInputDataAsync(serverStepData).ConfigureAwait(false);

            var username = settingsFromDb[keys[0]];
            var password = settingsFromDb[keys[1]];

            StepInput stepInput;
            if (serverStepData.ServerResponse.NextStep.IsVidmConfigured)
            {
                // If VIDM is configured, make a request to VIDM server.
                stepInput = await this.GetLoginCredentialInputWithVidmAuthAsync(serverStepData, username, password).ConfigureAwait(false);
            }
            else
            {
                // If VIDM not configured, continue with UEM authentication.
                stepInput = await this.GetLoginCredentialInputWithUemAuthAsync(serverStepData, username, password).ConfigureAwait(false);
            }

            return stepInput;
        }

        /// <summary>
        /// Gets data for Validate Login Credentials.
        /// </summary>
        /// <param name="serverStepData">The serverStepData.</param>
        /// <returns>The <see cref="Task" />.</returns>
        public async Task<StepInput> GetStepInputFromUserInterfaceAsync(ServerStepData serverStepData)
        {
            Enforce.NotNull(serverStepData.ServerResponse, nameof(serverStepData.ServerResponse));

            var errorMessage = string.Empty;
            var captchaValue = string.Empty;
            EnrollmentRequest enrollmentRequest = null;

            if (serverStepData.ServerResponse.Status.Code != EnrollmentStepStatus.Success)
            {
                errorMessage = serverStepData.ServerResponse.Status.Notification;
            }

            if (serverStepData.ServerResponse.NextStep.IsCaptchaRequired)
            {
                captchaValue = serverStepData.ServerResponse.NextStep.CaptchaValue;
            }

            // If VIDM is configured, Process data in 'GenerateVidmAuthRequestAsync' method.
            if (serverStepData.ServerResponse.NextStep.IsVidmConfigured)
            {
                var tenantUrl = serverStepData.ServerResponse.NextStep.VidmServerUrl;
                
                if (!string.IsNullOrWhiteSpace(tenantUrl))
                {
                    return await this.GenerateVidmAuthRequestAsync(serverStepData, errorMessage, tenantUrl).ConfigureAwait(false);
                }
                else
                {
                    // Log warning if VIDM is configured but URL is missing
                    this.logger.LogWarning("vIDM Server URL not configured, continuing with UEM authentication");
                }
            }

            // If login-hint authentication is enabled, Save authentication hint data to database and include in request
            if (serverStepData.ServerResponse.NextStep.AuthenticationHintMessage != null)
            {
                enrollmentRequest = await this.GenerateRequestWhenLoginHintEnabledAsync(serverStepData, errorMessage, captchaValue).ConfigureAwait(false);
            }
            else
            {
                // If login-hint not enabled, continue with UEM authentication.
                enrollmentRequest = this.GenerateUEMAuthRequest(serverStepData, errorMessage, captchaValue);
            }

            // Add tenant URL on the request, if it has any value
            enrollmentRequest.AddTenantUrl(serverStepData.ServerResponse.NextStep);

            var response = await this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", enrollmentRequest).ConfigureAwait(false);

            return new ValidateLoginCredentialsInput()
            {
                StepName = EnrollmentStep.ValidateLoginCredentials.GetName(),
                CaptchaValue = response.GetDataFromResponse(EnrollmentField.CaptchaValue),
                EmailAccount = response.GetDataFromResponse(EnrollmentField.EmailAccount),
                EmailUserName = response.GetDataFromResponse(EnrollmentField.EmailUsername),
                UserName = response.GetDataFromResponse(EnrollmentField.UserName),
                Password = response.GetDataFromResponse(EnrollmentField.Password),
                DeviceModel = this.helper.GetDeviceFamilyName()
            };
        }

        /// <summary>
        /// Generates request for VIDM authentication and sends request to component to show UI.
        /// </summary>
        /// <param name="serverStepData">The <see cref="ServerStepData" />.</param>
        /// <param name="errorMessage">The <see cref="string" />.</param>
        /// <param name="tenantUrl">The vIDM tenant url.</param>
        /// <returns>The <see cref="Task" />.</returns>
        private async Task<StepInput> GenerateVidmAuthRequestAsync(ServerStepData serverStepData, string errorMessage, string tenantUrl)
        {
            var idForVidmAuth = serverStepData.IDForVidmAuth;
            var enrollmentRequest = new EnrollmentRequest()
            {
                Step = HubEnrollmentStep.InitializeVidmEnrollmentSession,
                CachedData = new EnrollmentData() { ErrorMessage = errorMessage }
            };

            enrollmentRequest.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.TenantUrl, FieldValue = tenantUrl });
            enrollmentRequest.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.IDForVidmAuth, FieldValue = idForVidmAuth });

            if (!string.IsNullOrWhiteSpace(serverStepData.ServerResponse.NextStep.Domain))
            {
                enrollmentRequest.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.Domain, FieldValue = serverStepData.ServerResponse.NextStep.Domain });
            }

            if (!string.IsNullOrWhiteSpace(serverStepData.ServerResponse.NextStep.Username))
            {
                enrollmentRequest.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.UserName, FieldValue = serverStepData.ServerResponse.NextStep.Username });
            }

            var response = await this.handlePostEnrollmentUi.SendMessageAsync("Evteto.Hub.Enrollment", enrollmentRequest).ConfigureAwait(false);

            StepInput stepInput;
            if (string.IsNullOrEmpty(response.GetDataFromResponse(EnrollmentField.GroupId)))
            {
                stepInput = new ValidateLoginCredentialsInput()
                {
                    StepName = EnrollmentStep.ValidateLoginCredentials.GetName(),
                    AccessToken = response.GetDataFromResponse(EnrollmentField.AccessToken),
                    ExternalId = response.GetDataFromResponse(EnrollmentField.ExternalID),
                    DeviceModel = this.helper.GetDeviceFamilyName()
                };
            }
            else
            {
                stepInput = new ValidateLoginCredentialsInput()
                {
                    StepName = EnrollmentStep.ValidateLoginCredentials.GetName(),
                    GroupId = response.GetDataFromResponse(EnrollmentField.GroupId),
                    AccessToken = response.GetDataFromResponse(EnrollmentField.AccessToken),
                    ExternalId = response.GetDataFromResponse(EnrollmentField.ExternalID),
                    DeviceModel = this.helper.GetDeviceFamilyName()
                };
            }

            return stepInput;
        }

        /// <summary>
        /// Generates request for UEM authentication.
        /// </summary>
        /// <param name="serverStepData">The <see cref="ServerStepData" />.</param>
        /// <param name="errorMessage">The <see cref="string" />.</param>
        /// <param name="captchaValue">The <see cref="string" />.</param>
        /// <returns>The <see cref="EnrollmentRequest" />.</returns>
        private EnrollmentRequest GenerateUEMAuthRequest(ServerStepData serverStepData, string errorMessage, string captchaValue)
        {
            var enrollmentRequest = new EnrollmentRequest()
            {
                Step = HubEnrollmentStep.ValidateLoginCredentials,
                CachedData = new EnrollmentData() { ErrorMessage = errorMessage }
            };

            enrollmentRequest.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.CaptchaValue, FieldValue = captchaValue });
            enrollmentRequest.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.IsEmailPrompt, FieldValue = serverStepData.ServerResponse.NextStep.EnableEmailPrompt.ToString() });

            return enrollmentRequest;
        }

        /// <summary>
        /// Generates request to be shown when login-hint enabled.
        /// </summary>
        /// <param name="serverStepData">The <see cref="ServerStepData" />.</param>
        /// <param name="errorMessage">The <see cref="string" />.</param>
        /// <param name="captchaValue">The <see cref="string" />.</param>
        /// <returns>The <see cref="EnrollmentRequest" />.</returns>
        private async Task<EnrollmentRequest> GenerateRequestWhenLoginHintEnabledAsync(ServerStepData serverStepData, string errorMessage, string captchaValue)
        {
            // Save authentication hint data to Agent database
            await this.SaveLoginHintToAgentDBAsync(serverStepData).ConfigureAwait(false);

            var enrollmentRequest = new EnrollmentRequest()
            {
                Step = HubEnrollmentStep.ValidateLoginCredentials,
                CachedData = new EnrollmentData() { ErrorMessage = errorMessage }
            };

            enrollmentRequest.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.CaptchaValue, FieldValue = captchaValue });
            enrollmentRequest.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.IsEmailPrompt, FieldValue = serverStepData.ServerResponse.NextStep.EnableEmailPrompt.ToString() });
            enrollmentRequest.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.AuthenticationHintMessage, FieldValue = serverStepData.ServerResponse.NextStep.AuthenticationHintMessage });
            enrollmentRequest.DataField.Add(new EnrollmentDataField() { Field = EnrollmentField.IsDisplayAuthenticationScreenMessage, FieldValue = serverStepData.ServerResponse.NextStep.IsDisplayAuthenticationScreenMessage.ToString() });
            
            return enrollmentRequest;
        }

        /// <summary>
        /// Saves login hint data to Agent database.
        /// </summary>
        /// <param name="serverStepData">The <see cref="ServerStepData" />.</param>
        /// <returns>The <see cref="Task" />.</returns>
        private async Task SaveLoginHintToAgentDBAsync(ServerStepData serverStepData)
        {
            var agentSettings = new List<AgentSettingModel>()
            {
                new AgentSettingModel() { Key = "IsDisplayAuthenticationScreenMessage", Value = serverStepData.ServerResponse.NextStep.IsDisplayAuthenticationScreenMessage.ToString() },
                new AgentSettingModel() { Key = "AuthenticationHintMessage", Value = serverStepData.ServerResponse.NextStep.AuthenticationHintMessage }
            };

            if (!await this.agentSettingBusiness.SaveAgentSettingAsync(agentSettings).ConfigureAwait(false))
            {
                this.logger.LogError("LoginHint data could not be saved to Agent DB");
            }
        }

        /// <summary>
        /// Gets login credential input with UEM authentication.
        /// </summary>
        /// <param name="serverStepData">The <see cref="ServerStepData" />.</param>
        /// <param name="username">Username for login.</param>
        /// <param name="password">Password for login.</param>
        /// <returns>Login credential input.</returns>
        private async Task<StepInput> GetLoginCredentialInputWithUemAuthAsync(ServerStepData serverStepData, string username, string password)
        {
            if (serverStepData.ServerResponse.NextStep.AuthenticationHintMessage != null)
            {
                // Since silent enrollment is in progress, Save authentication hint sent by server only in database.
                await this.SaveLoginHintToAgentDBAsync(serverStepData).ConfigureAwait(false);
            }

            return new ValidateLoginCredentialsInput()
            {
                StepName = EnrollmentStep.ValidateLoginCredentials.GetName(),
                UserName = username,
                Password = password,
                EmailAccount = string.Empty,
                EmailUserName = string.Empty,
                DeviceModel = this.helper.GetDeviceFamilyName()
            };
        }

        /// <summary>
        /// Gets login credential input with VIDM authentication.
        /// </summary>
        /// <param name="serverStepData">The <see cref="ServerStepData" />.</param>
        /// <param name="username">The username for login.</param>
        /// <param name="password">The password for login.</param>
        /// <returns>The login credential input.</returns>
        private async Task<StepInput> GetLoginCredentialInputWithVidmAuthAsync(ServerStepData serverStepData, string username, string password)
        {
            var accesToken = await this.fetchVidmAuthResponse.GetVidmAuthAccessTokenAsync(serverStepData, username, password).ConfigureAwait(false);
            var externalId = await this.fetchVidmAuthResponse.GetVidmAuthExternalIdAsync().ConfigureAwait(false);

            return new ValidateLoginCredentialsInput()
            {
                StepName = EnrollmentStep.ValidateLoginCredentials.GetName(),
                AccessToken = accesToken,
                ExternalId = externalId,
                DeviceModel = this.helper.GetDeviceFamilyName()
            };
        }

        /// <summary>
        /// Generates the step input data and validates whether captcha is required(not supported in silent enrollment).
        /// </summary>
        /// <param name="serverStepData">The <see cref="ServerStepData" />.</param>
        /// <returns>The <see cref="ValueTuple" />.</returns>
        private async Task<(string[], Dictionary<string, string>)> GenerateAndValidateStepInputDataAsync(ServerStepData serverStepData)
        {
            Enforce.NotNull(serverStepData.ServerResponse, nameof(serverStepData.ServerResponse));

            if (serverStepData.ServerResponse.NextStep.IsCaptchaRequired)
            {
                throw new NotSupportedException("Captcha Not Supported in Silent Enrollment");
            }

            // throw excption if username or password is not available in database
            var keys = new string[]
            {
                    "silentenrollment." + "username",
                    "silentenrollment." + "password"
            };

            var settingsFromDb = await this.agentSettingBusiness.GetSettingsAsync(keys).ConfigureAwait(false);

            if (!settingsFromDb.ContainsKey(keys[0]) || !settingsFromDb.ContainsKey(keys[1]))
            {
                throw new SilentParameterAbsentException("Username or Password not provided");
            }

            return (keys, settingsFromDb);
        }
    }
}

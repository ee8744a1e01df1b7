/*
 * Fetches the current user's information through the user info API and parses a successful
 * response's JSON body into a UserInfo. A null response gives null, while a non-success status is
 * logged and turned into a FormatException carrying the status code and error body. Every
 * exception is logged and rethrown to the caller.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Apis;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;


namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Services
{
    /// <summary>
    /// Implementation class for <see cref="IUserInfoService"/> operations.
    /// </summary>
    public class UserInfoService : IUserInfoService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserInfoService"/> class.
        /// </summary>
        /// <param name="logger">An instance of <see cref="ILogger{UserInfoService}"/>.</param>
        /// <param name="userInfoApi">An instance of <see cref="IUserInfoApi"/>.</param>
        public UserInfoService(ILogger<UserInfoService> logger, IUserInfoApi userInfoApi)
        {
            Validator.ValidateObject(logger, nameof(logger));
            this.logger = logger;
            Validator.ValidateObject(userInfoApi, nameof(userInfoApi));
            UserInfoApi = userInfoApi;
        }

        private ILogger<UserInfoService> logger { get; }
        private IUserInfoApi UserInfoApi { get; }

        public async Task<UserInfo> GetUserInfoAsync()
        {
            UserInfo resUserInfo = null;
            try
            {
                HttpResponseMessage usrResponse = await UserInfoApi.CallUserInfoApiAsync();

                // A null response yields null rather than an exception.
                if (usrResponse is null)
                {
                    return resUserInfo;
                }

                if (usrResponse.IsSuccessStatusCode)
                {
                    // A JSON body of null also yields null here, and parse errors reach the catch
                    // below.
                    resUserInfo = JsonConvert.DeserializeObject<UserInfo>(await usrResponse.Content.ReadAsStringAsync());
                }
                else
                {

                    if (usrResponse.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        logger.LogCritical("{statusCode}", HttpStatusCode.Unauthorized);
                    }

                    // The error body is read synchronously through Result, and a missing Content
                    // falls back to the placeholder text.
                    string formattedErrorString = "Error occurred getting User Information:\nStatusCode: "
                        + (usrResponse.StatusCode.ToString() ?? "Missing Status Code!")
                        + "\nError: "
                        + (usrResponse.Content?.ReadAsStringAsync()?.Result ?? "Missing Error Information!");

                    logger.LogCritical("{formattedErrorString}"
                    ,formattedErrorString);

                    // Thrown inside the try, so the catch below logs it a second time at error
                    // level before rethrowing it to the caller.
                    throw new FormatException(formattedErrorString);
                }


            }
            catch (Exception e)
            {
                logger.LogError(e, nameof(GetUserInfoAsync));
                throw;
            }
            return resUserInfo;
        }
    }
}

/*
 * Turns a failed HTTP response into a typed exception. A body that starts with '{' is deserialised
 * into HttpError and logged, and its Code is mapped to one of three exception types. After that, a
 * 401 status throws InvalidSuiteTokenException. Any other response returns without throwing, so
 * the caller decides what to do with it.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Sdk.GreenBox.Exceptions;
using EvviNo.Hub.Sdk.GreenBox.Models;

namespace EvviNo.Hub.Sdk.GreenBox.Extensions
{
    /// <summary>
    /// Extension for HttpResponseMessage
    /// </summary>
    public static class HttpResponseMessageExtensions
    {
        /// <summary>
        /// Parses the HttpResponseMessage from the supplied HttpHandler.
        /// </summary>
        /// <param name="response">HttpResponseMessage object</param>
        /// <param name="logger">ILogger object</param>
        /// <exception cref="InvalidSuiteTokenException"></exception>
        /// <exception cref="InvalidUserCatalogContextTokenException"></exception>
        /// <exception cref="UserMismatchException"></exception>
        /// <returns>Async Task</returns>
        public static async Task GetHttpError(this HttpResponseMessage response, ILogger logger)
        {
            // A null response or null content reads as an empty string, so nothing is
            // deserialised.
            var data = response?.Content != null ? await response.Content.ReadAsStringAsync() ?? string.Empty : string.Empty;
            if (data.Trim().StartsWith("{"))
            {
                var error = JsonConvert.DeserializeObject<HttpError>(data);
                // The logger is called directly here, so it must be non-null whenever the body is
                // JSON.
                logger.LogError("HTTP Error {error}", data);

                // Codes not listed here fall through to the status check below.
                switch (error.Code)
                {
                    case "authorization.invalid.usermismatch":
                        throw new UserMismatchException(error.Code, error.Message);
                    case "invalid.suiteToken":
                    case "suite.token.not.found":
                    case "suitetoken.deserialization.error":
                    case "userId.notfound":
                        throw new InvalidSuiteTokenException(error, "GetHttpError");
                    case "userContext.invalid":
                        throw new InvalidUserCatalogContextTokenException(error, "GetHttpError");
                }
            }

            if (response?.StatusCode == HttpStatusCode.Unauthorized)
            {
                // The message is the status name, "Unauthorized".
                throw new InvalidSuiteTokenException(response.StatusCode.ToString());
            }
        }
    }
}

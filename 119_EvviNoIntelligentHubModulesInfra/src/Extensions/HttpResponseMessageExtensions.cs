/*
 * Turns a failed Green Box response into a typed exception. The body is read, and if it is a JSON
 * object, its error code selects the exception. For the suite-token codes and the invalid user
 * context code, a ReconfigureDeviceEvent is sent through the messenger before the throw: true for
 * suite-token errors, false for an invalid user context. A JSON code that matches no case falls
 * through to the status check.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Exceptions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Extensions
{
    public static class HttpResponseMessageExtensions
    {
        public static async Task GetHttpError(this HttpResponseMessage response, ILogger logger, IMessenger messenger)
        {
            var httpErrorAsString = await response?.Content?.ReadAsStringAsync() ?? string.Empty;

            if (httpErrorAsString.Trim().StartsWith("{"))
            {
                var httpError = JsonConvert.DeserializeObject<HttpError>(httpErrorAsString);
                logger.LogError("HTTP Error {error}", httpErrorAsString);

                switch (httpError.Code)
                {
                    case "authorization.invalid.usermismatch":
                        {
                            throw new UserMismatchException(httpError.Code, httpError.Message);
                        }

                    case "invalid.suiteToken":
                    case "suite.token.not.found":
                    case "suitetoken.deserialization.error":
                    case "userId.notfound":
                        {
                            messenger.Send(new ReconfigureDeviceEvent(true));
                            throw new InvalidSuiteTokenException(httpError, nameof(GetHttpError));
                        }

                    case "userContext.invalid":
                        {
                            messenger.Send(new ReconfigureDeviceEvent(false));
                            throw new InvalidUserCatalogContextTokenException(
                                httpError, nameof(GetHttpError));
                        }
                }
            }

            // Reached when the body is not JSON or its code is unknown: a 401 then throws
            // InvalidSuiteTokenException with the text "Unauthorized", and any other status
            // returns without throwing.
            if (response?.StatusCode == HttpStatusCode.Unauthorized)
            {
                throw new InvalidSuiteTokenException(response.StatusCode.ToString());
            }
        }
    }
}

/*
 * Validates silent enrollment parameters by running fixed checks in order and stopping at the
 * first failure. Only that failure is logged. Names are matched with the dictionary's own key
 * comparer, so whether case matters depends on how the caller built it.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using EvviNo.Hub.Common.Extensions;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace VELVEREN.Win32.NortaRia.CommandHandlers.SilentEnrollment
{
    public class SilentEnrollmentParameterValidator : ISilentEnrollmentParameterValidator
    {
        private readonly ILogger<SilentEnrollmentParameterValidator> logger;

        public SilentEnrollmentParameterValidator(ILogger<SilentEnrollmentParameterValidator> logger)
        {
            Enforce.NotNull(logger, nameof(logger));
            this.logger = logger;
        }

        /// <summary>
        /// enroll, image, server, lgname, username and password must be present. enroll and image
        /// must also convert to bool, and server must pass UrlHelper.IsValidUrl.
        /// assigntologgedinuser and rebootnonotify are optional, but a value given for either must
        /// convert to bool. A null dictionary throws at the first lookup instead of returning
        /// false.
        /// </summary>
        public bool Validate(Dictionary<string, string> parameters)
        {
            // The || short-circuits, so a missing key is reported as missing and never reaches the
            // boolean check.
            if (!ValidateCompulsoryParameter("enroll", parameters) || !ValidateBooleanValue("enroll", parameters))
            {
                return false;
            }

            if (!ValidateCompulsoryParameter("image", parameters) || !ValidateBooleanValue("image", parameters))
            {
                return false;
            }

            // server has its own missing-key branch because it needs a URL check rather than a
            // boolean one.
            if (parameters.TryGetValue("server", out string serverValue))
            {
                var result = UrlHelper.IsValidUrl(serverValue, true);
                if (!result)
                {
                    logger.LogError("Validation failure, \"server\" value is not a valid URL");
                    return false;
                }
            }
            else
            {
                logger.LogError("Validation failure, compulsory parameter missing: {parameterName}", "server");
                return false;
            }

            // For these three keys only presence counts, so empty or null values pass.
            if (!ValidateCompulsoryParameter("lgname", parameters))
            {
                return false;
            }

            if (!ValidateCompulsoryParameter("username", parameters))
            {
                return false;
            }

            if (!ValidateCompulsoryParameter("password", parameters))
            {
                return false;
            }

            if (!ValidateBooleanValue("assigntologgedinuser", parameters))
            {
                {
                    return false;
                }
            }

            if (!ValidateBooleanValue("rebootnonotify", parameters))
            {
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// An absent key passes, and a present one fails only when TryConvert&lt;bool&gt; rejects
        /// its value; the converted value itself is discarded.
        /// </summary>
        private bool ValidateBooleanValue(string parameterName, Dictionary<string, string> parameters)
        {
            if (parameters.TryGetValue(parameterName, out string parameterValue))
            {
                var result = parameterValue.TryConvert<bool>(out bool _);
                if (!result)
                {
                    logger.LogError("Validation failure, invalid boolean value for parameter: {parameterName}", parameterName);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks presence only and returns false with a log entry naming the missing key.
        /// </summary>
        private bool ValidateCompulsoryParameter(string parameterName, Dictionary<string, string> parameters)
        {
            if (!parameters.TryGetValue(parameterName, out string _))
            {
                logger.LogError("Validation failure, compulsory parameter missing: {parameterName}", parameterName);
                return false;
            }

            return true;
        }
    }
}

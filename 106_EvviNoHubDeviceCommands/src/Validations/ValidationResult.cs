/*
 * Result of a validator: a validity flag plus the status code that explains it.
 */
using EvviNo.Hub.DeviceCommands.Utils;
using EvviNo.Hub.DeviceCommands.Utils.StatusCodesUtils;

namespace EvviNo.Hub.DeviceCommands.Validations
{
    public class ValidationResult
    {
        public bool IsValid { get; set; }

        /// <summary>
        /// Defaults to ValidationFailed, so a result built without the factories reports that code
        /// and IsValid is false.
        /// </summary>
        public CommandStatusCode StatusCode { get; set; } = StatusCodes.GeneralStatusCodes.ValidationFailed;

        public static ValidationResult Success() =>
            new ValidationResult { IsValid = true, StatusCode = StatusCodes.GeneralStatusCodes.ValidationSucceeded };

        public static ValidationResult Failure(CommandStatusCode statusCode) =>
            new ValidationResult { IsValid = false, StatusCode = statusCode };
    }
}

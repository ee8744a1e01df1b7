/*
 * Validates a services command after the base checks. It needs at least one service name, no name
 * null or whitespace, and an Action that is a defined ServiceActions member.
 */
using EvviNo.Hub.Common.Enums.DeviceCommands;
using EvviNo.Hub.DeviceCommands.Commands;
using EvviNo.Hub.DeviceCommands.Utils;


namespace EvviNo.Hub.DeviceCommands.Validations
{
    public class ServicesValidator : BaseValidator<ServicesCommand>
    {
        public override ValidationResult Validate(ServicesCommand command)
        {
            ValidationResult baseValidator = base.Validate(command);
            if (!baseValidator.IsValid)
            {
                return baseValidator;
            }

            if (command.ServiceNames == null || !command.ServiceNames.Any() || command.ServiceNames.Any(string.IsNullOrWhiteSpace))
            {
                return ValidationResult.Failure(StatusCodes.ServicesStatusCodes.ServiceNameValidationFailed);
            }

            // Rejects numeric values cast to the enum that match no declared member.
            if (!Enum.IsDefined(typeof(ServiceActions), command.Action))
            {
                return ValidationResult.Failure(StatusCodes.ServicesStatusCodes.ServiceActionValidationFailed);
            }

            return ValidationResult.Success();
        }
    }
}

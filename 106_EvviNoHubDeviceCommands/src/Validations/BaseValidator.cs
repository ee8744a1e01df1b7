/*
 * The common first check for command validators. It fails with BaseValidationFailed when the
 * command is null, its CommandId is an empty Guid or its identifier string is empty. The
 * subclasses shown call it before their own checks.
 */
using EvviNo.Hub.DeviceCommands.Commands;
using EvviNo.Hub.DeviceCommands.Interfaces;
using EvviNo.Hub.DeviceCommands.Utils;


namespace EvviNo.Hub.DeviceCommands.Validations
{
    public abstract class BaseValidator<T> : IValidationHelper<T> where T : Command
    {
        public virtual ValidationResult Validate(T command)
        {
            if (command == null || command.CommandId == Guid.Empty || string.IsNullOrEmpty(command.CommandIdentifierString))
            {
                return ValidationResult.Failure(StatusCodes.GeneralStatusCodes.BaseValidationFailed);
            }

            return ValidationResult.Success();
        }
    }
}

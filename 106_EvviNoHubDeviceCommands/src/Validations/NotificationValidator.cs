/*
 * Validates a notification command in order: the base checks, then a non-blank header, then
 * non-blank text, then at most three buttons. The first failing check decides the returned status
 * code.
 */
using EvviNo.Hub.DeviceCommands.Commands;
using EvviNo.Hub.DeviceCommands.Utils;

namespace EvviNo.Hub.DeviceCommands.Validations
{
    public class NotificationValidator : BaseValidator<NotificationCommand>
    {
        public override ValidationResult Validate(NotificationCommand command)
        {
            ValidationResult baseValidator = base.Validate(command);
            if (!baseValidator.IsValid)
            {
                return baseValidator;
            }

            if (string.IsNullOrWhiteSpace(command.Toast?.Header))
            {
                return ValidationResult.Failure(StatusCodes.NotificationStatusCodes.ToastHeaderValidationFailed);
            }

            if (string.IsNullOrWhiteSpace(command.Toast?.Text))
            {
                return ValidationResult.Failure(StatusCodes.NotificationStatusCodes.ToastTextValidationFailed);
            }

            // A null button list passes; three buttons pass and four fail.
            if (command.Toast?.Buttons != null && command.Toast.Buttons.Count > 3)
            {
                return ValidationResult.Failure(StatusCodes.NotificationStatusCodes.ToastButtonValidationFailed);
            }

            return ValidationResult.Success();
        }
    }
}

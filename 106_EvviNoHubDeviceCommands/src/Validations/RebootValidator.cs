/*
 * Accepts a reboot command whenever it passes the base checks; there are no reboot-specific rules.
 */
using EvviNo.Hub.DeviceCommands.Commands;

namespace EvviNo.Hub.DeviceCommands.Validations
{
    public class RebootValidator : BaseValidator<RebootCommand>
    {
        public override ValidationResult Validate(RebootCommand command)
        {
            ValidationResult baseValidator = base.Validate(command);
            if (!baseValidator.IsValid)
            {
                return baseValidator;
            }

            return ValidationResult.Success();
        }
    }
}

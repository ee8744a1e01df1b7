/*
 * Validates a command of type T; because T is contravariant, a validator written for a base
 * command type also serves every derived command type.
 */
using EvviNo.Hub.DeviceCommands.Validations;

namespace EvviNo.Hub.DeviceCommands.Interfaces
{
    public interface IValidationHelper<in T>
    {
        ValidationResult Validate(T command);
    }
}

/*
 * Thrown by NotificationCommandHandler when a command fails validation; it carries the status
 * message.
 */
namespace EvviNo.Hub.DeviceCommands.Utils
{
    public class ValidationFailedException : Exception
    {
        public ValidationFailedException(string message) : base(message) { }
    }
}

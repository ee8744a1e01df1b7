/*
 * A process-wide store of status codes keyed by Code. Registering the same code twice throws, so
 * each code string maps to one instance.
 */
namespace EvviNo.Hub.DeviceCommands.Utils.StatusCodesUtils
{
    /// <summary>
    /// Registry for command status codes.
    /// </summary>
    public static class CommandStatusRegistry
    {
        private static readonly Dictionary<string, CommandStatusCode> Codes = new();

        public static CommandStatusCode Register(CommandStatusCode statusCode)
        {
            // A null Code makes the dictionary throw ArgumentNullException.
            if (Codes.ContainsKey(statusCode.Code))
            {
                throw new InvalidOperationException("Duplicate code: " + statusCode.Code);
            }

            Codes.Add(statusCode.Code, statusCode);

            return statusCode;
        }
    }
}

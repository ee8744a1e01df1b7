/*
 * A status code value whose base instances come only from Create, which records each code in
 * CommandStatusRegistry. WithDetails derives copies that carry extra details and are not
 * registered.
 */
namespace EvviNo.Hub.DeviceCommands.Utils.StatusCodesUtils
{
    /// <summary>
    /// Represents a command status code with a unique identifier and description.
    /// </summary>
    public class CommandStatusCode
    {
        private CommandStatusCode(string code, string key, string message, string details)
        {
            Code = code;
            Key = key;
            Message = message ?? string.Empty;
            Details = details ?? string.Empty;
        }
        public string? Code { get; set; }

        public string? Key { get; set; }

        /// <summary>
        /// description of the status code
        /// </summary>
        public string? Message { get; set; }

        public string? Details { get; set; }

        /// <summary>
        /// Returns a new instance with the same Code, Key and Message; this instance and the
        /// registry are left unchanged.
        /// </summary>
        public CommandStatusCode WithDetails(string details)
        {
            return new CommandStatusCode(Code!, Key!, Message!, details);
        }

        /// <summary>
        /// Code "100", Message "Failed" and Details "timeout" give "100: Failed (timeout)"; with
        /// empty Details the parentheses are left out.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Details))
            {
                return $"{Code}: {Message} ({Details})";
            }
            return $"{Code}: {Message}";
        }

        internal static CommandStatusCode Create(string code, string key, string message)
        {
            return CommandStatusRegistry.Register(new CommandStatusCode(code, key, message ?? string.Empty, string.Empty));
        }

    }
}

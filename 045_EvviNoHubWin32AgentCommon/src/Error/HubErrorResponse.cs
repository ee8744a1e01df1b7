namespace EvviNo.Hub.Win32Agent.Common.Error
{
    /// <summary>
    /// An error as the agent reports it: a code, a message, where it happened and what else is known.
    /// </summary>
    public class HubErrorResponse
    {
        public int ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>
        /// Where the error happened (e.g. the step or the request).
        /// </summary>
        public string Location { get; set; }

        public string Details { get; set; }

        public string AdditionalInfo { get; set; }

        public static HubErrorResponse Create(int errorCode, string errorMessage, string location, string details = "", string additionalInfo = "")
        {
            return new HubErrorResponse { ErrorCode = errorCode, ErrorMessage = errorMessage, Location = location, Details = details, AdditionalInfo = additionalInfo };
        }

        public static HubErrorResponse Wrap(System.Exception exception, string location)
        {
            return Create(exception.HResult, exception.Message, location, exception.ToString());
        }

        public override string ToString()
        {
            return $"Error {ErrorCode}: {ErrorMessage} | Location: {Location} | Details: {Details} | {AdditionalInfo}";
        }
    }
}

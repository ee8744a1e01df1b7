namespace Intel.Ccs.ClientCollector.Core
{
    /// <summary>
    /// Represents the result of generating a collector manifest.
    /// </summary>
    public class ManifestResponse
    {
        /// <summary>
        /// Represents the status of the response.
        /// </summary>
        public bool Success { get; }

        /// <summary>
        /// Represents the response message.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Represents the collected manifest in string format.
        /// </summary>
        public string ManifestString { get; }

        /// <summary>
        /// Creates a new instance of the <see cref="ManifestResponse"/> class.
        /// </summary>
        /// <param name="success">Represents the status of the response.</param>
        /// <param name="message">Represents the response message.</param>
        /// <param name="manifestString">Represents the collected manifest in string format.</param>
        public ManifestResponse(bool success, string message, string manifestString)
        {
            Success = success;
            Message = message ?? string.Empty;
            ManifestString = manifestString ?? string.Empty;
        }
    }
}

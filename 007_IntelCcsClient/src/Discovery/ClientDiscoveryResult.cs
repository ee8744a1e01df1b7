namespace Intel.Ccs.Client.Discovery
{
    /// <summary>
    /// ClientDiscoveryResult stores the result of the GetAsync
    /// execution result.
    /// </summary>
    public class ClientDiscoveryResult
    {
        /// <summary>
        /// Indicates if the GetAsync succeeded.
        /// </summary>
        public bool Success { get; }
        
        /// <summary>
        /// Stores the result of the GetAsync execution.
        /// </summary>
        public Discovery Data { get; }

        internal ClientDiscoveryResult(bool success, Discovery data)
        {
            Success = success;
            Data = data;
        }
    }
}

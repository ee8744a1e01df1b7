namespace EvviNo.Hub.Win32Agent.IntelCloudIntegration
{
    /// <summary>
    /// Creates the Intel client wrapper the agent uses.
    /// </summary>
    public interface IIntelClientWrapperFactory
    {
        /// <summary>
        /// Creates the Intel client wrapper.
        /// </summary>
        IIntelClientWrapper CreateIntelClientWrapper();
    }
}

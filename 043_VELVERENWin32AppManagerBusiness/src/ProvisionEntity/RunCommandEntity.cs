namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    /// <summary>
    /// A command to run, with its execution context, timeout and whether to wait for it to finish.
    /// </summary>
    public class RunCommandEntity : BaseProvisionEntity
    {
        /// <summary>
        /// Command to run
        /// </summary>
        public string Command { get; set; }

        /// <summary>
        /// Execution Context
        /// </summary>
        public ProvisionJobExecutionContext Context { get; set; }

        /// <summary>
        /// Timeout
        /// </summary>
        public int TimeOut { get; set; }

        /// <summary>
        /// Whether to wait to complete execution
        /// </summary>
        public bool Wait { get; set; }
    }
}

namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    /// <summary>
    /// The JSON form sets File, Context and Wait. The XML form sets only File and Context, so Wait
    /// stays false there.
    /// </summary>
    public class InstallEntity : BaseProvisionEntity
    {
        /// <summary>
        /// File to be installed.
        /// </summary>
        public string File { get; set; }
       
        /// <summary>
        /// Execution Context
        /// </summary>
        public ProvisionJobExecutionContext Context { get; set; }

        /// <summary>
        /// Whether to wait to complete execution
        /// </summary>
        public bool Wait { get; set; }
    }
}

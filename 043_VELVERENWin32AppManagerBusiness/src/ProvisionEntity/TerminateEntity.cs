namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    /// <summary>
    /// Carries the name of the process to kill.
    /// </summary>
    public class TerminateEntity : BaseProvisionEntity
    {
        /// <summary>
        /// Process to be killed
        /// </summary>
        public string ProcessName { get; set; }
    }
}

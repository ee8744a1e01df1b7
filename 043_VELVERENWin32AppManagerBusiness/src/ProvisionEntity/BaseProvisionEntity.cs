namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    /// <summary>
    /// Common fields of every parsed action. ProvisionEnum and Critical are set by ManifestEntity
    /// after parsing, and ProcessResponse is filled once the action has been processed.
    /// </summary>
    public class BaseProvisionEntity
    {
        /// <summary>
        /// Type of Provision request
        /// </summary>
        public ProvisionEnum ProvisionEnum { get; set; }

        /// <summary>
        /// Action criticality.
        /// </summary>
        public CriticalActionEnum Critical { get; set; }
        
        /// <summary>
        /// Process Response of the request
        /// </summary>
        public ProcessResponse ProcessResponse { get; set; }
    }
}

using VELVEREN.Win32.AppManagerBusiness.Handlers;
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;

namespace VELVEREN.Win32.AppManagerBusiness.Helpers
{
    /// <summary>
    /// Factory to create object based on the ProvisionEnum
    /// </summary>
    public interface IAppManagerProvisionHandlerFactory
    {
        /// <summary>
        /// Create and return the object of required type
        /// </summary>
        /// <param name="provisionEnum">Provision enum to be used for creating object</param>
        /// <returns>Provisioning handler</returns>
        public IProvisionHandler CreateObject(ProvisionEnum provisionEnum);
    }
}

using VELVEREN.Win32.AppManagerBusiness.Parsers;
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;

namespace VELVEREN.Win32.AppManagerBusiness.Helpers
{
    /// <summary>
    /// Factory to create Parser object based on the ProvisionEnum
    /// </summary>
    public interface IProvisionParserFactory
    {
        /// <summary>
        /// Create and return the object of required type
        /// </summary>
        /// <param name="provisionEnum">Provision enum to be used for creating Parser object</param>
        /// <returns>Provisioning Parser</returns>
        public IProvisionParser CreateObject(ProvisionEnum provisionEnum);
    }
}

/*
 * Adds one Name string to the fields shared by all provision entities.
 */
namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    public class UnInstallEntity : BaseProvisionEntity
    {
        /// <summary>
        /// Software name
        /// </summary>
        public string Name { get; set; }
    }
}

namespace VELVEREN.Win32.Utilities.Bitsadmin
{
    using VELVEREN.Win32.Agent.Entity.BitsAdminProxy;
    using VELVEREN.Win32.Agent.Entity.BitsAdminProxy.Enum;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines the component which executes the bitsAdmin.exe utility and fetches proxy details.
    /// </summary>
    public interface IExecuteBitsAdmin
    {
        /// <summary>
        /// Sets BITS job proxy settings.
        /// </summary>
        /// <param name="proxyUsage">Proxy usage.</param>
        /// <param name="systemAccount">System account.</param>
        /// <param name="proxy">Proxy address.</param>
        /// <param name="bypass">Proxy bypass.</param>
        /// <returns><c>true</c> if successfully set, <c>false</c> otherwise.</returns>
        bool SetBitsAdmin(ProxyUsage proxyUsage, SystemAccount systemAccount, string proxy, string bypass);

        Task<BitsAdminProxy> GetBitsAdminProxyAsync(SystemAccount systemAccount);
    }
}

using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.ServerVersion
{
    /// <summary>
    /// Interface that is used to handle the server version upgrade
    /// </summary>
    public interface IServerVersionUpgradeHandler
    {
        /// <summary>
        /// Function to handle the server version chagne
        /// </summary>
        /// <param name="serverVersion">server version string</param>
        /// <returns>The task</returns>
        Task HandleServerVersionChangeAsync(string serverVersion);
        }
}

using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Business.Events.SfdDetails
{
    /// <summary>
    /// Reports the installed SFD version to the server.
    /// </summary>
    public interface ISfdDetailsHandler
    {
        Task SendSfdDetailsAsync(string sfdVersion);

        Task SendInstalledSfdDetailsAsync();
    }
}

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.VidmAuthServerResponse
{
    using System.Threading.Tasks;
    using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;

    public interface IFetchVidmAuthResponse
    {
        Task<string> GetVidmAuthAccessTokenAsync(ServerStepData serverStepData, string username, string password);

        Task<string> GetVidmAuthExternalIdAsync();
    }
}

using System.Threading.Tasks;

namespace VELVEREN.Win32.Unified.GoogleEv
{
    public interface IHandleGoogleEvIntegration
    {
        Task<bool> SyncGoogleEvResourceIdsAsync(bool forceSync = false);
    }
}

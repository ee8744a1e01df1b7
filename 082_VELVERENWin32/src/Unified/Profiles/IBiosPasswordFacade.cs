using System.Threading.Tasks;

namespace VELVEREN.Win32.Unified.Profiles
{
    public interface IBiosPasswordFacade
    {
        Task RunBiosOneTimePasswordCheckAsync();

        Task ProcessBiosPasswordResetAsync();
    }
}

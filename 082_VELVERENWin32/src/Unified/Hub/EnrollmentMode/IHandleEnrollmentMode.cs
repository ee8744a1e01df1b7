using System.Threading.Tasks;

namespace VELVEREN.Win32.Unified.Hub.EnrollmentMode
{
    public interface IHandleEnrollmentMode
    {
        Task RefreshVidmConfigurationAsync();
    }
}

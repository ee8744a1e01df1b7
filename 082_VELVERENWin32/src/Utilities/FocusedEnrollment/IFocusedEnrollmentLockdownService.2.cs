using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.FocusedEnrollment
{
    public interface IFocusedEnrollmentLockdownService
    {
        Task<bool> SetLockdownAsync(bool enableLockdown);
    }
}

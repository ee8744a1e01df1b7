using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Utilities.GenericHelper;

namespace VELVEREN.Win32.Unified.Helper
{
    public interface IFetchEnrollmentStatus
    {
        Task<AwEnrollmentStatus> GetEnrollmentStatusAsync(string udid);

        Task<string> GetEnrollmentGroupIdAsync(string udid);
    }
}

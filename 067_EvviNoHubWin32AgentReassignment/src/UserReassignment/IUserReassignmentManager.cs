using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Reassignment.UserReassignment
{
    public interface IUserReassignmentManager
    {
        Task<bool> ReassignDeviceToCurrentUserAsync();
    }
}

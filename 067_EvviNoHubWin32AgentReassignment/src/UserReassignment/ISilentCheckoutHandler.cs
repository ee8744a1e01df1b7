using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Reassignment.UserReassignment
{
    public interface ISilentCheckoutHandler : ICheckoutHandler
    {
        Task<string> PerformCheckoutAsync(string currentUserGuid, string currentUserSid);
    }
}

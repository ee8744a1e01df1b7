using System;
using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities
{
    public interface ISidHelper
    {
        string GetUserSid(IntPtr token);

        string GetAccount(string sid);

        Task<string> GetDomainComputerSidAsync(CancellationToken cancellation = default);
    }
}

using System.Threading;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.SID
{
    public interface IDeviceSidExtractor
    {
        /// <summary>
        /// Gets the computer's SID
        /// </summary>
        /// <param name="cancellation"></param>
        /// <returns>The computer SID as a string</returns>
        Task<string> GetDomainComputerSidAsync(CancellationToken cancellation = default(CancellationToken));
    }
}

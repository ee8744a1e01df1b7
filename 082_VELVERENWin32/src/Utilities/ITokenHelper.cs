using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities
{
    public interface ITokenHelper
    {
        Task<string> GetRefreshTokenAsync(string packageId, bool updateLocalRefreshToken = false);
    }
}

/*
 * Fetches a refresh token string for a given package id asynchronously.
 */
using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities.RefreshToken
{
    public interface IRefreshTokenHandler
    {
        Task<string> GetRefreshTokenAsync(string packageId);
    }
}

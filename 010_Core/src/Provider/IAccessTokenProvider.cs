/*
 * Contract for storing a token string and reading it back as an AccessToken.
 */
using Core.Model;
using System.Threading.Tasks;

namespace Core.Provider
{
    public interface IAccessTokenProvider
    {
        Task SaveTokenAsync(string token);

        Task<AccessToken> GetTokenAsync();
    }
}

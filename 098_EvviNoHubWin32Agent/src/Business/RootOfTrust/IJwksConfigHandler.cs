using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.IdentityModel.Tokens;

namespace EvviNo.Hub.Win32Agent.Business.RootOfTrust
{
    public interface IJwksConfigHandler
    {
        Task FetchAndSaveJwksConfigAsync();

        Task<IReadOnlyList<SecurityKey>> FetchAndCacheSigningKeysAsync();
    }
}

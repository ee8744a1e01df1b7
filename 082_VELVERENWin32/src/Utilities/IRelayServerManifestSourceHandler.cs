using System.Threading.Tasks;

namespace VELVEREN.Win32.Utilities
{
    public interface IRelayServerManifestSourceHandler
    {
        Task<string> DecryptRelayServerSourcesAsync(string contentManifestXml);

        string RemoveRelayServerSourceElementsIfPresent(string contentManifestXml);
    }
}

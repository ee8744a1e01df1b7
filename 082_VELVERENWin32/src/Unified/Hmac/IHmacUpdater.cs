using System.Threading.Tasks;

namespace VELVEREN.Win32.Unified.Hmac
{
    public interface IHmacUpdater
    {
        void UpdateHmac(byte[] hmacBytes, string bundleId);

        void InvalidateHmac();

        Task<string> GetDeviceUdidAsync();
    }
}

namespace EvviNo.Hub.Win32Agent.ClientApi.Util
{
    using System.Threading.Tasks;
    using VELVEREN.Win32.Unified.Handlers;

    /// <summary>
    /// Gives the client API the device details it needs (the device HMAC key).
    /// </summary>
    public class DeviceDetailsUtil : IDeviceDetailsUtil
    {
        private readonly IUnifiedHandler unifiedHandler;

        public DeviceDetailsUtil(IUnifiedHandler unifiedHandler)
        {
            this.unifiedHandler = unifiedHandler;
        }

        public Task<string> GetHmacKeyAsync() => unifiedHandler.FetchHMacKeyAsync();
    }
}

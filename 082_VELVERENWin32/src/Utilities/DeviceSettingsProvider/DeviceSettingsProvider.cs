/*
 * Builds DeviceSettings records in three variants. Each combines the host name from IHelper with
 * the device UUID fetched from the unified handler. The variants differ only in the user part: the
 * first maps the user UUID to a SID through the user map, the second asks the helper for the
 * current user's SID, and the third leaves the user fields unset. No state is kept between calls,
 * so every call fetches each value again.
 */
namespace VELVEREN.Win32.Utilities.DeviceSettingsProvider
{
    using System;
    using System.Threading.Tasks;
    using EvviNo.Hub.Device.Management.Models;
    using VELVEREN.Win32.Unified.Handlers;
    using VELVEREN.Win32.Utilities.GenericHelper;
    using VELVEREN.Win32.Utilities.UserInfo;
    using Core.Business;

    public class DeviceSettingsProvider : IDeviceSettingsProvider
    {
        private readonly IUnifiedHandler handler;
        private readonly IHelper helper;
        private readonly IUserProvider userProvider;
        private readonly IUserMapBusiness userMapBusiness;

        public DeviceSettingsProvider(IUnifiedHandler handler, IHelper helper, IUserProvider userProvider, IUserMapBusiness userMapBusiness)
        {
            this.handler = handler;
            this.helper = helper;
            this.userProvider = userProvider;
            this.userMapBusiness = userMapBusiness;
        }

        public async Task<DeviceSettings> ProvideDeviceSettingsAsync()
        {
            // The user UUID is fetched first because the SID lookup below needs it as a Guid;
            // Guid.Parse throws if the UUID is null or not in a GUID format.
            string userUuid = await userProvider.GetUserUuidAsync().ConfigureAwait(false);

            // The awaits in this initializer run in order, device UUID first and SID second, and
            // an exception from either one propagates to the caller.
            var deviceSettings = new DeviceSettings()
            {
                HostName = helper.GetServerName(),
                DeviceId = await handler.FetchDeviceUuidAsync().ConfigureAwait(false),
                UserUuid = userUuid,
                UserSid = await userMapBusiness.GetUserSidAsync(Guid.Parse(userUuid)).ConfigureAwait(false)
            };

            return deviceSettings;
        }

        /// <summary>
        /// Unlike ProvideDeviceSettingsAsync, the SID comes from the helper rather than from the
        /// user map, so the user UUID is never parsed as a Guid here.
        /// </summary>
        public async Task<DeviceSettings> ProvideDeviceSettingsForCurrentUserAsync()
        {
            // Use this method wherever the Agent is operating in the context of the current user.
            var deviceSettings = new DeviceSettings()
            {
                HostName = helper.GetServerName(),
                DeviceId = await handler.FetchDeviceUuidAsync().ConfigureAwait(false),
                UserUuid = await userProvider.GetUserUuidAsync().ConfigureAwait(false),
                UserSid = await helper.GetCurrentUserSidAsync().ConfigureAwait(false)
            };

            return deviceSettings;
        }

        /// <summary>
        /// UserUuid and UserSid keep their default values, so callers must not rely on them.
        /// </summary>
        public async Task<DeviceSettings> ProvideDeviceSettingsWithOnlyDeviceDetailsAsync()
        {
            // Use this method if actions needs to be performed in both User and System Context
            // And Device UUID will be same in both Contexts
            var deviceSettings = new DeviceSettings()
            {
                HostName = helper.GetServerName(),
                DeviceId = await handler.FetchDeviceUuidAsync().ConfigureAwait(false)
            };
            
            return deviceSettings;
        }
    }
}

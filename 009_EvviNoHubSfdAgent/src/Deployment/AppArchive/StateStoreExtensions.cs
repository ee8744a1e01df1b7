/*
 * Extension methods that let any IStateStore archive an app version, or purge an archived one, in
 * one call. Each call builds a fresh AppDataFolder over an AccessControl backed by AdvApi32Wrapper
 * and a new AppArchive, then delegates to it; nothing is kept between calls.
 */
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Hub;
using EvviNo.Hub.SfdAgent.Interop.Wrappers;

namespace EvviNo.Hub.SfdAgent.Deployment.AppArchive
{
    public static class StateStoreExtensions
    {
        public static bool ArchiveAppVersion(this IStateStore stateStore, string productCode, HubUtility hubUtility)
        {
            IAppDataFolder appDataFolder = new AppDataFolder(new Security.AccessControl(new AdvApi32Wrapper()));
            IAppArchive appArchive = new AppArchive(stateStore, appDataFolder);
            return appArchive.ArchiveAppVersion(productCode, hubUtility);
        }

        public static bool DeleteArchiveAppVersion(this IStateStore stateStore, string productCode)
        {
            IAppDataFolder appDataFolder = new AppDataFolder(new Security.AccessControl(new AdvApi32Wrapper()));
            IAppArchive appArchive = new AppArchive(stateStore, appDataFolder);
            return appArchive.DeleteArchiveAppVersion(productCode);
        }
    }
}

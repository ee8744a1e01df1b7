/*
 * Contract for archiving an app version by product code and deleting that archive.
 */
using EvviNo.Hub.SfdAgent.Hub;

namespace EvviNo.Hub.SfdAgent.Deployment.AppArchive
{
    public interface IAppArchive
    {
        bool ArchiveAppVersion(string productCode, HubUtility hubUtility);
        bool DeleteArchiveAppVersion(string productCode);
    }
}

/*
 * Declares a synchronous download from a blob URL into a target folder that returns a bool.
 */
namespace VELVEREN.Win32.Utilities.DownloadFileHelper
{
    public interface IDownloadFileHelper
    {
        bool DownloadFileFromBlobUrl(string url, string targetFolder, bool newProvision);
    }
}

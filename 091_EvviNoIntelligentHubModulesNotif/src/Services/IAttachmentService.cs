using System.Threading;
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Services
{
    /// <summary>
    /// Attachment Service responsible for managing attachments.
    /// </summary>
    public interface IAttachmentService
    {
        /// <summary>
        /// Downloads the attachment from the server.
        /// </summary>
        /// <param name="filename">The file name.</param>
        /// <param name="downloadUrl">The download URL.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Returns the path(local file system) of the downloaded file.</returns>
        Task<string> DownloadAttachment(string filename, string downloadUrl, CancellationToken cancellationToken);

        /// <summary>
        /// Launches the download location in order to view the attachment.
        /// </summary>
        /// <param name="filename">The file name</param>
        Task LaunchAttachmentFile(string filename);
    }
}

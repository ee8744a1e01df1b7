namespace EvviNo.IntelligentHub.App.Logic.Models
{
    using Microsoft.Toolkit.Mvvm.ComponentModel;

    /// <summary>
    /// Model for Notification Attachments.
    /// </summary>
    public class NotificationAttachmentItemModel : ObservableObject
    {
        /// <summary>
        /// These four fields notify the UI during a download. ContentType, Name and Url are plain
        /// properties and are expected to be fixed once the item is built.
        /// </summary>
        private string contentSize;
        /// <summary>
        /// A flag for download progress, kept separate from the DownloadStatus text and the
        /// DisplayDownloadStatus flag. Each must be set on its own.
        /// </summary>
        private bool downloadProgressStatus;
        private bool displayDownloadStatus;
        /// <summary>
        /// Status text shown to the user. It is not derived from the two flags above.
        /// </summary>
        private string downloadStatus;

        /// <summary>
        /// Gets or sets ContentType.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Gets or sets ContentSize.
        /// </summary>
        public string ContentSize
        {
            get
            {
                return this.contentSize;
            }

            set
            {
                this.SetProperty(ref this.contentSize, value);
            }
        }

        /// <summary>
        /// Gets or sets DownloadProgressStatus.
        /// </summary>
        public bool DownloadProgressStatus
        {
            get
            {
                return this.downloadProgressStatus;
            }

            set
            {
                this.SetProperty(ref this.downloadProgressStatus, value);
            }
        }

        /// <summary>
        /// Gets or sets DisplayDownloadStatus.
        /// </summary>
        public bool DisplayDownloadStatus
        {
            get
            {
                return this.displayDownloadStatus;
            }

            set
            {
                this.SetProperty(ref this.displayDownloadStatus, value);
            }
        }

        /// <summary>
        /// Gets or sets DownloadStatus.
        /// </summary>
        public string DownloadStatus
        {
            get
            {
                return this.downloadStatus;
            }

            set
            {
                this.SetProperty(ref this.downloadStatus, value);
            }
        }

        /// <summary>
        /// Gets or sets Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets Url.
        /// </summary>
        public string Url { get; set; }
    }
}

using System.Collections.Generic;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants
{
    public static class InfraApplicationConstants
    {
        /// <summary>
        /// The content types the app accepts for attachments and downloads, each with its file
        /// extension. Keys match the Content-Type text exactly.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> ContentTypeFileMapper = new Dictionary<string, string>
        {
            { "application/pdf", ".pdf" },
            { "application/msword", ".doc" },
            { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", ".docx" },
            { "application/vnd.ms-excel", ".xls" },
            { "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", ".xlsx" },
            { "application/vnd.ms-powerpoint", ".ppt" },
            { "application/vnd.openxmlformats-officedocument.presentationml.presentation", ".pptx" },
            { "text/plain", ".txt" },
            { "text/csv", ".csv" },
            { "image/png", ".png" },
            { "image/jpeg", ".jpg" },
            { "image/gif", ".gif" },
            { "image/bmp", ".bmp" },
        };

        /// <summary>
        /// Windows Explorer, which the Hub app hands files and folders to open.
        /// </summary>
        public static readonly string ExplorerExePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows), "explorer.exe");
    }
}

using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Core.Provider;
using Provider.SqlLite;

namespace EvviNo.Hub.Storage.LiteDB.Upgrade
{
    /// <summary>
    /// Handles Files and action upgrade provider.
    /// </summary>
    public class FilesAndActionUpgradeProvider : IStorageUpgradeProvider
    {
        private readonly FilesAndActionProvider sqlLiteFilesAndActionProvider;
        private readonly IFilesAndActionProvider filesAndActionProvider;
        private readonly ILogger<FilesAndActionUpgradeProvider> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilesAndActionUpgradeProvider"/> class.
        /// </summary>
        /// <param name="sqlLiteFilesAndActionProvider">The SQL lite files and action provider.</param>
        /// <param name="filesAndActionProvider">The files and action provider.</param>
        /// <param name="logger">The logger.</param>
        public FilesAndActionUpgradeProvider(FilesAndActionProvider sqlLiteFilesAndActionProvider, IFilesAndActionProvider filesAndActionProvider, ILogger<FilesAndActionUpgradeProvider> logger)
        {
            this.sqlLiteFilesAndActionProvider = sqlLiteFilesAndActionProvider;
            this.filesAndActionProvider = filesAndActionProvider;
            this.logger = logger;
        }

        /// <summary>
        /// Upgrades the asynchronous.
        /// </summary>
        /// <returns>Returns a <c>Task</c>.</returns>
        public async Task UpgradeAsync()
        {
            var filesAndActionModels = sqlLiteFilesAndActionProvider.SelectAllFilesAndAction();
            if (filesAndActionModels != null && filesAndActionModels.Length > 0)
            {
                logger.LogDebug("Number of rows migrated for FilesAndAction : {count}", filesAndActionModels.Length);
                await filesAndActionProvider.SaveFilesAndActionAsync(filesAndActionModels);
            }
            else
            {
                logger.LogDebug("No entries found for FilesAndAction");
            }
        }
    }
}

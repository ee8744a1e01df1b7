using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using VELVEREN.Win32.Agent.Entity.FileWatcher;
using VELVEREN.Win32.Utilities.FileWatcher;
using Xunit;

namespace Agent.Tests.Win32Utilities
{
    public class FileWatcherTests
    {
        [Fact]
        public void DisposeFileWatcher_LeavesNoWatcherForItsType()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var fileWatcher = new FileWatcher(NullLogger<FileWatcher>.Instance);
                var watcherId = fileWatcher.AddToWatcher(new FileWatcherModel
                {
                    FilePath = folder,
                    ActionMethod = () => Task.CompletedTask,
                    Type = FileWatcherEnum.GoogleEvIntegrationLocal,
                    NotifyFilter = NotifyFilters.LastWrite,
                    Filter = "Endpoint Verification",
                    EnableRaisingEvents = true,
                });
                Assert.NotNull(fileWatcher.GetWatcherForType(FileWatcherEnum.GoogleEvIntegrationLocal));

                fileWatcher.DisposeFileWatcher(watcherId);

                Assert.Null(fileWatcher.GetWatcherForType(FileWatcherEnum.GoogleEvIntegrationLocal));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}

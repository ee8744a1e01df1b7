using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using VELVEREN.Win32.Agent.Entity.FileWatcher;

namespace VELVEREN.Win32.Utilities.FileWatcher
{
	public class FileWatcher : IFileWatcher
	{
		/// <summary>
		/// The logger
		/// </summary>
		private readonly ILogger<FileWatcher> logger;
		/// <summary>
		/// The watcher file list
		/// </summary>
		private readonly List<FileWatcherEntity> watcherList = new List<FileWatcherEntity>();

		/// <summary>
		/// Initializes a new instance of the <see cref="FileWatcher"/> class.
		/// </summary>
		/// <param name="logger">The logger.</param>
		public FileWatcher(ILogger<FileWatcher> logger)
		{
			this.logger = logger;
		}

		/// <summary>
		/// Adds a path to the watcher.
		/// </summary>
		/// <param name="fileWatcherModel"></param>
		/// <returns></returns>
		public Guid AddToWatcher(FileWatcherModel fileWatcherModel)
		{
			try
			{
				if (string.IsNullOrEmpty(fileWatcherModel.FilePath) || fileWatcherModel.ActionMethod == null)
				{
					logger.LogWarning("Failed to Add watcher because the input parameters where not as expected. Path - {filePath}", fileWatcherModel.FilePath);
					return Guid.Empty;
				}

				var fileWatcherEntity = new FileWatcherEntity
				{
					FunctionCallback = fileWatcherModel.ActionMethod,
					FilePath = fileWatcherModel.FilePath,
					Type = fileWatcherModel.Type,
					WatcherId = Guid.NewGuid()
				};

				var fileWatcher = new System.IO.FileSystemWatcher
				{
					Path = fileWatcherModel.FilePath,
					IncludeSubdirectories = fileWatcherModel.IncludeSubdirectories,
					NotifyFilter = fileWatcherModel.NotifyFilter,
					Filter = fileWatcherModel.Filter,
					EnableRaisingEvents = fileWatcherModel.EnableRaisingEvents
				};

				fileWatcher.Changed += (sender, e) => OnChangedEventHandler(sender, e, fileWatcherEntity);
				fileWatcher.Created += (sender, e) => OnChangedEventHandler(sender, e, fileWatcherEntity);
				fileWatcher.Deleted += (sender, e) => OnChangedEventHandler(sender, e, fileWatcherEntity);
				fileWatcher.Renamed += (sender, e) => OnRenamedEventHandler(sender, e, fileWatcherEntity);

				fileWatcherEntity.Watcher = fileWatcher;
				watcherList.Add(fileWatcherEntity);

				return fileWatcherEntity.WatcherId;
			}
			catch (Exception ex)
			{
				logger.LogError(ex, "Failed to add watcher. File Path - {filePath}", fileWatcherModel.FilePath);
			}
			return Guid.Empty;
		}

		/// <summary>
		/// Gets the watcher registered for the type.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <returns></returns>
		public FileWatcherEntity GetWatcherForType(FileWatcherEnum type) => watcherList.FirstOrDefault(x => x.Type == type);

		/// <summary>
		/// Called when [changed event handler].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="FileSystemEventArgs"/> instance containing the event data.</param>
		/// <param name="fileWatcherEntity">The file watcher entity.</param>
		public void OnChangedEventHandler(object sender, FileSystemEventArgs e, FileWatcherEntity fileWatcherEntity)
		{
			try
			{
				logger.LogDebug("Creating Event for change in the file Name - {Name}, Path - {FullPath}," +
				                    " Change Type - {ChangeType}, invoking the action for the watcher subscription - {WatcherId}, file path - {FilePath}",
				                    e.Name, e.FullPath, e.ChangeType, fileWatcherEntity.WatcherId, fileWatcherEntity.FilePath);

				fileWatcherEntity.FunctionCallback!.Invoke();
			}
			catch (Exception ex)
			{
				logger.LogError(ex, "Error while executing action for the watcher - {WatcherId}, path - {FilePath}.",
				                fileWatcherEntity.WatcherId, fileWatcherEntity.FilePath);
			}
		}

		/// <summary>
		/// Called when [renamed event handler].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="RenamedEventArgs"/> instance containing the event data.</param>
		/// <param name="fileWatcherEntity">The file watcher entity.</param>
		public void OnRenamedEventHandler(object sender, RenamedEventArgs e, FileWatcherEntity fileWatcherEntity)
		{
			try
			{
				logger.LogDebug("Creating Renamed Event for file - {FullPath}," +
				                    " Old Path - {OldFullPath}, invoking the action for the watcher subscription - {WatcherId}, file path - {FilePath}",
				                    e.FullPath, e.OldFullPath, fileWatcherEntity.WatcherId, fileWatcherEntity.FilePath);

				fileWatcherEntity.FunctionCallback!.Invoke();
			}
			catch (Exception ex)
			{
				logger.LogError(ex, "Error while executing action for the watcher - {WatcherId}, path - {FilePath}.",
				                fileWatcherEntity.WatcherId, fileWatcherEntity.FilePath);
			}
		}

		/// <summary>
		/// Disposes the file watcher.
		/// </summary>
		/// <param name="watcherId">The watcher identifier.</param>
		public void DisposeFileWatcher(Guid watcherId)
		{
			var watcherEntity = watcherList.FirstOrDefault(m => m.WatcherId == watcherId);
			if (watcherEntity is null)
			{
				return;
			}

			watcherEntity.Watcher?.Dispose();
			watcherList.Remove(watcherEntity);
		}
	}
}

/*
 * Manages file watchers: AddToWatcher returns a Guid that DisposeFileWatcher later takes, and
 * watchers can be looked up by FileWatcherEnum.
 */
using VELVEREN.Win32.Agent.Entity.FileWatcher;
using System;

namespace VELVEREN.Win32.Utilities.FileWatcher
{
    public interface IFileWatcher
    {
        Guid AddToWatcher(FileWatcherModel fileWatcherModel);
        VELVEREN.Win32.Agent.Entity.FileWatcher.FileWatcherEntity GetWatcherForType(FileWatcherEnum type);
        void DisposeFileWatcher(Guid watcherId);
    }
}

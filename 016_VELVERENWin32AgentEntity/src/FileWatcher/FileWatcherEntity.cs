/*
 * Registers one file watch: an id, the watched path, an async callback, a watcher type and the
 * FileSystemWatcher instance itself.
 */
using System;
using System.Threading.Tasks;

namespace VELVEREN.Win32.Agent.Entity.FileWatcher
{
    public class FileWatcherEntity
    {
        public Guid WatcherId { get; set; }
        public string FilePath { get; set; }
        public Func<Task> FunctionCallback { get; set; }
        public FileWatcherEnum Type { get; set; }
        public System.IO.FileSystemWatcher Watcher { get; set; }
    }
}

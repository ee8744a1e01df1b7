/*
 * Appends timestamped lines to one log file. A machine-wide named mutex built from the file's full
 * path makes processes that share the file take turns. Log opens, appends to and closes the file
 * on each call, and swallows every failure.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Reflection;
using System.Threading;

namespace EvviNo.Hub.Common
{
    public class CommonFileLogger : ICommonLogger
    {
        private readonly string logFile;

        public CommonFileLogger(string logFileName, string filePath = null)
        {
            if (string.IsNullOrEmpty(logFileName))
            {
                logFileName = DefaultFileName;
            }
            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    filePath = Environment.ExpandEnvironmentVariables(@"%programdata%\Lanvaren\UnifiedAgent\Logs");
                }
                Directory.CreateDirectory(filePath);
                logFile = Path.Combine(filePath, logFileName);
            }
            catch
            {
                // If building or creating the folder path fails, the bare name is kept and
                // resolves against the current directory.
                logFile = logFileName;
            }
        }

        private string DefaultFileName
        {
            get
            {
                return $"{Assembly.GetExecutingAssembly().GetName()}_{Assembly.GetExecutingAssembly().GetName().Version}.log";
            }
        }

        private string MutexName
        {
            get
            {
                // Uppercasing and replacing backslash, slash and colon gives one mutex name per
                // file; for example, C:\Logs\a.log becomes Global\C__LOGS_A.LOG.
                return "Global\\" + Path.GetFullPath(logFile).ToUpperInvariant().Replace('\\', '_').Replace('/', '_').Replace(':', '_');
            }
        }

        public void Log(LogLevel logLevel, string logMessage)
        {
            try
            {
                // Taken before waiting on the mutex, so the stamp is the UTC call time rather than
                // the write time.
                DateTime time = DateTime.UtcNow;
                Mutex mutex = null;
                bool owned = false;
                try
                {
                    mutex = new Mutex(false, MutexName);
                    // An abandoned mutex still passes ownership to this thread, so it counts as
                    // owned and is released. If the mutex cannot be created, writing goes ahead
                    // without it.
                    try { owned = mutex.WaitOne(); }
                    catch (AbandonedMutexException) { owned = true; }
                }
                catch (Exception) { }
                try
                {
                // OpenOrCreate plus a seek to the end appends while allowing ReadWrite access and
                // sharing, which FileMode.Append does not permit.
                using (var stream = new FileStream(logFile, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite,
                    bufferSize: 4096, useAsync: true))
                {
                    stream.Seek(0, SeekOrigin.End);
                    using (var writer = new StreamWriter(stream))
                    {
                        string lineToLog = string.Format("{0,-24} {1,-14} {2}", time, logLevel, logMessage);
                        writer.WriteLine(lineToLog);
                    }
                }
                }
                finally
                {
                    if (owned)
                    {
                        mutex.ReleaseMutex();
                    }
                    mutex?.Dispose();
                }
            }
            catch (Exception) { }
        }
    }
}

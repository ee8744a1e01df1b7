/*
 * Finds the processes that hold a given file by using the Windows Restart Manager through an
 * injected native-call wrapper. It starts a session, registers the one path, queries once for the
 * size and again to fill a buffer, then turns process IDs into Process objects. Every failure is
 * logged and ends with whatever list has been built, and the session is always closed.
 */
namespace VELVEREN.Win32.Utilities.Platforms.Windows.FileLockUtils
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using Microsoft.Extensions.Logging;

    /// <inheritdoc cref="IFileLockUtils"/>
    public class FileLockUtils : IFileLockUtils
    {
        /// <summary>
        /// Win32 ERROR_MORE_DATA, returned by RmGetList when the buffer it is given is too small
        /// for the result.
        /// </summary>
        private const int ErrorMoreData = 234;

        private readonly IProcessHelper processHelper;
        private readonly IDllImports dllImports;
        private readonly ILogger<FileLockUtils> logger;

        public FileLockUtils(
            IProcessHelper processHelper,
            IDllImports dllImports,
            ILogger<FileLockUtils> logger)
        {
            this.processHelper = processHelper;
            this.dllImports = dllImports;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public List<Process> GetLockingProcesses(string path)
        {
            // Zero means no session was opened, so the finally block skips RmEndSession.
            uint handle = 0;
            // Each call opens its own session with a fresh random key.
            string key = Guid.NewGuid().ToString();
            var processList = new List<Process>();

            try
            {
                var res = dllImports.RmStartSession(out handle, 0, key);
                if (res != 0 || handle == 0)
                {
                    logger.LogWarning("Could not list processes locking file. Could not begin restart session. Res: {res}, File: {fileName}", res, path);
                    return processList;
                }

                uint pnProcInfoNeeded = 0;
                uint lpdwRebootReasons = 0;
                // Registers only the single file path, with no applications and no services.
                res = dllImports.RmRegisterResources(handle, 1u, new[] { path }, 0u, null, 0u, null);
                if (res != 0)
                {
                    logger.LogWarning("Could not list processes locking file. Could not register resource. Res: {res}, File: {fileName}", res, path);
                    return processList;
                }

                // The first query passes a null buffer and zero capacity, so it succeeds only when
                // no process holds the file.
                RM_PROCESS_INFO[] processInfo = null;
                uint pnProcInfo;
                res = dllImports.RmGetList(
                    handle,
                    out pnProcInfo,
                    ref pnProcInfoNeeded,
                    ref processInfo,
                    ref lpdwRebootReasons);
                if (res == 0)
                {
                    logger.LogDebug("No processes locking file. File: {fileName}", path);
                }
                else if (res == ErrorMoreData)
                {
                    // The buffer is twice the reported count, leaving room for holders that appear
                    // between the two queries; a count of 3 gives 6 slots.
                    processInfo = new RM_PROCESS_INFO[pnProcInfo * 2];
                    pnProcInfoNeeded = pnProcInfo;

                    res = dllImports.RmGetList(
                        handle,
                        out pnProcInfo,
                        ref pnProcInfoNeeded,
                        ref processInfo,
                        ref lpdwRebootReasons);
                    if (res != 0)
                    {
                        logger.LogWarning("Could not list processes locking file. Error: {res}, File: {fileName}", res, path);
                        return processList;
                    }

                    // The second query updates pnProcInfoNeeded, and that value sets how many
                    // entries are read.
                    processList = new List<Process>((int)pnProcInfoNeeded);

                    for (var i = 0; i < pnProcInfoNeeded; i++)
                    {
                        // A process whose ID lookup throws ArgumentException is left out without
                        // logging.
                        try
                        {
                            processList.Add(processHelper.GetProcessById(processInfo[i].Process.dwProcessId));
                        }
                        catch (ArgumentException)
                        {
                        }
                    }
                }
                else
                {
                    logger.LogWarning("Could not list processes locking file. Failed to get size of result. File: {fileName}", path);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Could not list processes locking file. Exception. File: {fileName}", path);
            }
            finally
            {
                // Runs after the early returns too, so every session that was opened gets closed.
                if (handle != 0)
                {
                    dllImports.RmEndSession(handle);
                }
            }

            // The list is empty when no process holds the file or when any step failed.
            return processList;
        }
    }
}

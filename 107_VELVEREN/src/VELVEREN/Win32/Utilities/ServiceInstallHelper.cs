/*
 * Installs, reconfigures, starts, stops, removes and queries Windows services, and edits the
 * access control list of a service. Handle-based work opens the Service Control Manager through
 * the private OpenSCManager wrapper, opens the named service from that handle, and closes both in
 * finally blocks, the service handle first. Starting, stopping and restarting go through
 * ServiceController by service name, so InstallAndStart and ChangeConfigAndStart finish by calling
 * StartService(string) after their native calls. Most public methods catch and log failures and
 * report them as false or a status value, while ServiceIsInstalled, InstallAndStart and
 * ChangeConfigAndStart let exceptions reach the caller.
 */
using VELVEREN.Win32.Utilities.Extensions;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// Static helpers only; each call opens and closes its own handles, so no state is shared
    /// between calls.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ServiceInstallHelper
    {
        /// <summary>
        /// Receives the status block written by QueryServiceStatus and ControlService. It is a
        /// reference type, so the native call gets a pointer to its fields, and the field order
        /// must match the native layout. The read-only properties are filled by the native call
        /// through their backing fields, not from managed code.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class SERVICE_STATUS
        {
            /// <summary>
            /// Occupies the first native slot so that the fields after it line up; nothing reads
            /// it.
            /// </summary>
            private int dwServiceType;

            public ServiceState CurrentState { get; }

            public int ControlsAccepted { get; }

            public int Win32ExitCode { get; }

            public int ServiceSpecificExitCode { get; }

            public int CheckPoint { get; }

            public int WaitHint { get; }
        }

        /// <summary>
        /// Single-string block passed to ChangeServiceConfig2 at the description info level; the
        /// string is marshaled as a pointer to its text.
        /// </summary>
        private struct SERVICE_DESCRIPTION
        {
            public string lpDescription;
        }

        /// <summary>
        /// Trustee name for the built-in group of interactively logged-on users, whose write access
        /// SetServicePermissions grants or denies.
        /// </summary>
        private const string INTERACTIVE_USER = "INTERACTIVE";

        /// <summary>
        /// Service type passed to CreateService: the service runs in a process of its own.
        /// </summary>
        private const int SERVICE_WIN32_OWN_PROCESS = 16;
        /// <summary>
        /// Passed to ChangeServiceConfig for type, start type and error control so that those
        /// settings stay as they are.
        /// </summary>
        private const uint SERVICE_NO_CHANGE = 0xFFFFFFFFu;
        private const uint GENERIC_WRITE = 0x40000000u;

        /// <summary>
        /// Stops the service, waits for it to stop, then deletes it. Every failure, including a
        /// service that is not installed, is logged rather than thrown, so the caller gets no
        /// signal of failure.
        /// </summary>
        public static void Uninstall(string serviceName)
        {
            var scManager = OpenSCManager(ServiceManagerRights.Connect);
            try
            {
                // StandardRightsRequired is requested alongside Stop and QueryStatus because
                // DeleteService needs delete access on this same handle.
                var serviceHandle = OpenService(scManager, serviceName, ServiceRights.QueryStatus | ServiceRights.Stop | ServiceRights.StandardRightsRequired);
                if (serviceHandle == IntPtr.Zero)
                {
                    throw new ApplicationException("Service not installed.");
                }
                try
                {
                    // Errors from the stop attempt are logged inside the private StopService and
                    // do not prevent the delete that follows.
                    StopService(serviceHandle);
                    if (DeleteService(serviceHandle) == 0)
                    {
                        // This is meaningful only because the DeleteService import sets
                        // SetLastError.
                        var lastWin32Error = Marshal.GetLastWin32Error();
                        throw new ApplicationException("Could not delete service " + lastWin32Error);
                    }
                }
                finally
                {
                    CloseServiceHandle(serviceHandle);
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Uninstalling Service - {serviceName} failed.", serviceName);
            }
            finally
            {
                CloseServiceHandle(scManager);
            }
        }

        /// <summary>
        /// Reports whether a service of this name can be opened with query access. A failed
        /// connection to the manager still throws.
        /// </summary>
        public static bool ServiceIsInstalled(string serviceName)
        {
            var scManager = OpenSCManager(ServiceManagerRights.Connect);
            try
            {
                var serviceHandle = OpenService(scManager, serviceName, ServiceRights.QueryStatus);
                if (serviceHandle == IntPtr.Zero)
                {
                    return false;
                }
                CloseServiceHandle(serviceHandle);
                return true;
            }
            finally
            {
                CloseServiceHandle(scManager);
            }
        }

        /// <summary>
        /// Creates the service if it does not exist yet, then starts it. An existing service is
        /// started as it is, without changing its path, display name or description. The start
        /// result comes from StartService(string), so a create that succeeds followed by a failed
        /// start returns false. Example: fileName C:\app\svc.exe with arguments "-x" gives a
        /// command line of the quoted path followed by " -x".
        /// </summary>
        public static bool InstallAndStart(string serviceName, string displayName, string fileName, string arguments = null, string description = null)
        {
            var scManager = OpenSCManager(ServiceManagerRights.Connect | ServiceManagerRights.CreateService);
            // Quoting keeps a path with spaces from being split when arguments are appended after
            // it.
            fileName = fileName.AddQuotes();
            if (!string.IsNullOrEmpty(arguments))
            {
                fileName = $"{fileName} {arguments}";
            }
            try
            {
                // A zero handle here means the service could not be opened, which is taken to mean
                // it must be created.
                var serviceHandle = OpenService(scManager, serviceName, ServiceRights.QueryStatus | ServiceRights.Start);
                if (serviceHandle == IntPtr.Zero)
                {
                    // Start type AutoStart with Normal error control; null account and password
                    // arguments are passed, and the new handle gets ChangeConfig access so the
                    // description can be set on it.
                    serviceHandle = CreateService(scManager, serviceName, displayName, ServiceRights.ChangeConfig | ServiceRights.QueryStatus | ServiceRights.Start, SERVICE_WIN32_OWN_PROCESS, ServiceBootFlag.AutoStart, ServiceError.Normal, fileName, null, IntPtr.Zero, null, null, null);
                    if (!string.IsNullOrEmpty(description))
                    {
                        Log.Logger.LogDebug("Setting service {service} description to: {description}", serviceHandle, description);
                        SERVICE_DESCRIPTION lpInfo = new SERVICE_DESCRIPTION
                        {
                            lpDescription = description
                        };
                        // The result is only logged; a failed description update does not stop
                        // installation.
                        var r = ChangeServiceConfig2(serviceHandle, ServiceConfig.Description, ref lpInfo);
                        Log.Logger.LogDebug("Completed setting service description. Result: {descriptionResult}", r);
                    }
                }
                // Reached with zero only when CreateService itself failed.
                if (serviceHandle == IntPtr.Zero)
                {
                    throw new ApplicationException("Failed to install service.");
                }
                try
                {
                    // Starts by name through ServiceController, not through the handle opened
                    // above; the handle is kept open only until the start finishes.
                    return StartService(serviceName);
                }
                finally
                {
                    CloseServiceHandle(serviceHandle);
                }
            }
            finally
            {
                CloseServiceHandle(scManager);
            }
        }

        /// <summary>
        /// Starts the service and waits up to 30 seconds for Running. A timeout, an unknown service
        /// or a refused start is caught, logged, and returned as false.
        /// </summary>
        public static bool StartService(string serviceName)
        {
            try
            {
                Log.Logger.LogDebug("Starting {serviceName} Windows Service", serviceName);
                using (ServiceController controller = new ServiceController(serviceName))
                {
                    controller.Start();
                    controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    Log.Logger.LogDebug("Service Status for {serviceName} is {Status}.", serviceName, controller.Status.ToString());
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception while running the service {serviceName}", serviceName);
                return false;
            }
        }

        /// <summary>
        /// Stops the service if it is in any state other than Stopped, then starts it again. The
        /// wait for Stopped has no timeout, so a service that never stops blocks this call; the
        /// wait for Running is limited to 30 seconds.
        /// </summary>
        public static bool RestartService(string serviceName)
        {
            try
            {
                Log.Logger.LogDebug("Starting {serviceName} Windows Service", serviceName);
                using (ServiceController controller = new ServiceController(serviceName))
                {
                    if (controller.Status != ServiceControllerStatus.Stopped)
                    {
                        controller.Stop();
                        controller.WaitForStatus(ServiceControllerStatus.Stopped);
                    }
                    controller.Start();
                    controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    Log.Logger.LogDebug("Service Status for {serviceName} is {ServiceStatus}.", serviceName, controller.Status.ToString());
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception while running the service {serviceName}", serviceName);
                return false;
            }
        }

        /// <summary>
        /// Asks the service to stop and waits with no timeout. Any exception, such as a service
        /// that cannot accept the stop, yields false.
        /// </summary>
        public static bool StopService(string serviceName)
        {
            try
            {
                Log.Logger.LogDebug("Stopping {serviceName} Windows Service", serviceName);
                using (ServiceController controller = new ServiceController(serviceName))
                {
                    controller.Stop();
                    controller.WaitForStatus(ServiceControllerStatus.Stopped);
                    Log.Logger.LogDebug("Service Status for {serviceName} is {serviceStatus}.", serviceName, controller.Status.ToString());
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception while running the service {serviceName}", serviceName);
                return false;
            }
        }

        /// <summary>
        /// Returns NotFound when the service cannot be opened, the queried state when the query
        /// works, and Unknown when the status query throws, after logging it.
        /// </summary>
        public static ServiceState GetServiceStatus(string serviceName)
        {
            var scManager = OpenSCManager(ServiceManagerRights.Connect);
            try
            {
                var serviceHandle = OpenService(scManager, serviceName, ServiceRights.QueryStatus);
                if (serviceHandle == IntPtr.Zero)
                {
                    return ServiceState.NotFound;
                }
                try
                {
                    return GetServiceStatus(serviceHandle);
                }
                finally
                {
                    CloseServiceHandle(serviceHandle);
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception");
            }
            finally
            {
                CloseServiceHandle(scManager);
            }
            return ServiceState.Unknown;
        }

        /// <summary>
        /// Adds an entry for the INTERACTIVE group to the discretionary ACL of the service: write
        /// access is denied by default and set when grantWriteAccess is true. Returns false after
        /// logging to both the logger and the Windows event log on any failure, including an empty
        /// name.
        /// </summary>
        public static bool SetServicePermissions(string serviceName, bool grantWriteAccess = false)
        {
            try
            {
                if (string.IsNullOrEmpty(serviceName))
                    throw new ArgumentNullException(nameof(serviceName));

                using (ServiceController svcController = new ServiceController(serviceName, "."))
                {
                    // Reading ServiceName resolves the given name, which may be a display name, to
                    // the key name that the security APIs need, and fails if no such service
                    // exists.
                    serviceName = svcController.ServiceName;

                    //Get the service's existing security settings
                    IntPtr pDacl;
                    IntPtr pSecurityDesc, psidOwner, psidGroup;
                    // Only the DACL is requested; pDacl points inside the buffer returned in
                    // pSecurityDesc, so that buffer must stay alive until the new ACL is built.
                    var retVal = InteropDefinitions.GetNamedSecurityInfo(serviceName,
                        InteropDefinitions.SE_OBJECT_TYPE.SE_SERVICE,
                        InteropDefinitions.SECURITY_INFORMATION.DACL_SECURITY_INFORMATION,
                        out psidOwner, out psidGroup, out pDacl, out _, out pSecurityDesc);
                    if (retVal != 0)
                    {
                        throw new Exception(string.Format("GetNamedSecurityInfo-failed.Error Code - {0}", retVal));
                    }

                    //Set the access control
                    InteropDefinitions.EXPLICIT_ACCESS ea = new InteropDefinitions.EXPLICIT_ACCESS
                    {
                        AccessMode = (uint)(grantWriteAccess ? InteropDefinitions.ACCESS_MODE.SET_ACCESS : InteropDefinitions.ACCESS_MODE.DENY_ACCESS),
                        AccessPermissions = GENERIC_WRITE,
                        Inheritance = (uint)(InteropDefinitions.INHERIT_FLAGS.OBJECT_INHERIT_ACE | InteropDefinitions.INHERIT_FLAGS.CONTAINER_INHERIT_ACE),
                        trustee = new InteropDefinitions.TRUSTEE
                        {
                            Name = INTERACTIVE_USER,
                            TrusteeForm = InteropDefinitions.TRUSTEE_FORM.TRUSTEE_IS_NAME,
                            TrusteeType = InteropDefinitions.TRUSTEE_TYPE.TRUSTEE_IS_WELL_KNOWN_GROUP
                        }
                    };

                    IntPtr pNewAcl;
                    // Builds a new ACL from the old one plus this single entry; once it returns,
                    // the old descriptor is no longer needed and is freed before the result is
                    // checked.
                    var aclResult = InteropDefinitions.SetEntriesInAcl(1, ref ea, pDacl, out pNewAcl);
                    LocalFree(pSecurityDesc);
                    if (aclResult != 0)
                    {
                        throw new Exception(string.Format("SetEntriesInAcl-failed.Error Code - {0}", aclResult));
                    }

                    //Update the service objects security
                    uint n = InteropDefinitions.SetNamedSecurityInfo(serviceName, InteropDefinitions.SE_OBJECT_TYPE.SE_SERVICE,
                        InteropDefinitions.SECURITY_INFORMATION.DACL_SECURITY_INFORMATION, IntPtr.Zero, IntPtr.Zero, pNewAcl, IntPtr.Zero);
                    // The new ACL is freed right after it is applied, whether or not the apply
                    // succeeded.
                    LocalFree(pNewAcl);
                    if (n != 0)
                    {
                        throw new Exception(string.Format("SetNamedSecurityInfo failed.Error Code - {0}.", n));
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "SetServicePermissions");
                EventLog.WriteEntry("SetServicePermissions", ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Rewrites the command line and display name of an existing service, and its description
        /// if one is given, then starts it. Type, start type and error control stay unchanged. A
        /// service that cannot be opened, or a config change that fails, throws instead of
        /// returning false.
        /// </summary>
        public static bool ChangeConfigAndStart(string serviceName, string displayName, string fileName, string arguments = null, string description = null)
        {
            var scManager = OpenSCManager(ServiceManagerRights.AllAccess);
            var serviceHandle = OpenService(scManager, serviceName, ServiceRights.AllAccess);
            try
            {
                if (serviceHandle == IntPtr.Zero)
                {
                    throw new ApplicationException("Failed to Open service to change service config.");
                }
                if (!string.IsNullOrEmpty(description))
                {
                    Log.Logger.LogDebug("Setting service {service} description to: {description}", serviceHandle, description);
                    SERVICE_DESCRIPTION lpInfo = new SERVICE_DESCRIPTION
                    {
                        lpDescription = description
                    };
                    // As in InstallAndStart, a failed description update is only logged.
                    var r = ChangeServiceConfig2(serviceHandle, ServiceConfig.Description, ref lpInfo);
                    Log.Logger.LogDebug("Completed setting service description. Result: {descriptionResult}", r);
                }
                fileName = fileName.AddQuotes();
                if (!string.IsNullOrEmpty(arguments))
                {
                    fileName = $"{fileName} {arguments}";
                }
                // Null for load order group, dependencies, account and password leaves those
                // settings unchanged; SetLastError on this import makes the reported error code
                // meaningful.
                if (!ChangeServiceConfig(serviceHandle, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, fileName, null, IntPtr.Zero, null, null, null, displayName))
                {
                    throw new ApplicationException($"Failed to change service config BinaryPath:'{fileName}' DisplayName:'{displayName}'. error: {Marshal.GetLastWin32Error()}");
                }
                return StartService(serviceName);
            }
            finally
            {
                CloseServiceHandle(serviceHandle);
                CloseServiceHandle(scManager);
            }
        }

        /// <summary>
        /// Sends the stop control and then waits while the state is Stopping. The ControlService
        /// result and the wait result are ignored, and exceptions are logged, so callers continue
        /// whatever the outcome.
        /// </summary>
        private static void StopService(IntPtr hService)
        {
            try
            {
                SERVICE_STATUS lpServiceStatus = new SERVICE_STATUS();
                ControlService(hService, ServiceControl.Stop, lpServiceStatus);
                WaitForServiceStatus(hService, ServiceState.Stopping, ServiceState.Stopped);
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception");
            }
        }

        /// <summary>
        /// Throws when the query fails, which the public GetServiceStatus turns into Unknown.
        /// </summary>
        private static ServiceState GetServiceStatus(IntPtr hService)
        {
            SERVICE_STATUS lpServiceStatus = new SERVICE_STATUS();
            if (QueryServiceStatus(hService, lpServiceStatus) == 0)
            {
                throw new ApplicationException("Failed to query service status.");
            }
            return lpServiceStatus.CurrentState;
        }

        /// <summary>
        /// Polls while the service stays in waitStatus and returns whether it ended in
        /// desiredStatus. Each sleep is a tenth of the wait hint, kept between 1 and 10 seconds: a
        /// hint of 30000 ms sleeps 3000 ms, a hint of 5000 ms sleeps 1000 ms, and a hint of 200000
        /// ms sleeps 10000 ms. The loop gives up when the checkpoint has not advanced for longer
        /// than the wait hint, or when a query fails.
        /// </summary>
        private static bool WaitForServiceStatus(IntPtr hService, ServiceState waitStatus, ServiceState desiredStatus)
        {
            try
            {
                SERVICE_STATUS lpServiceStatus = new SERVICE_STATUS();
                // The result of this first query is not checked; a failed query leaves the default
                // state, which is compared as it is.
                QueryServiceStatus(hService, lpServiceStatus);
                if (lpServiceStatus.CurrentState == desiredStatus)
                {
                    return true;
                }
                int startTickCount = Environment.TickCount;
                int dwOldCheckPoint = lpServiceStatus.CheckPoint;
                while (lpServiceStatus.CurrentState == waitStatus)
                {
                    int waitTime = lpServiceStatus.WaitHint / 10;
                    if (waitTime < 1000)
                    {
                        waitTime = 1000;
                    }
                    else if (waitTime > 10000)
                    {
                        waitTime = 10000;
                    }
                    Thread.Sleep(waitTime);
                    if (QueryServiceStatus(hService, lpServiceStatus) == 0)
                    {
                        break;
                    }
                    // An advancing checkpoint shows progress, so the timeout window restarts from
                    // now.
                    if (lpServiceStatus.CheckPoint > dwOldCheckPoint)
                    {
                        startTickCount = Environment.TickCount;
                        dwOldCheckPoint = lpServiceStatus.CheckPoint;
                    }
                    else if (Environment.TickCount - startTickCount > lpServiceStatus.WaitHint)
                    {
                        break;
                    }
                }
                return lpServiceStatus.CurrentState == desiredStatus;
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception");
                throw;
            }
        }

        /// <summary>
        /// Connects to the manager on the local machine and its default database, and throws
        /// instead of returning a zero handle, so callers never need to check the result.
        /// </summary>
        private static IntPtr OpenSCManager(ServiceManagerRights serviceManagerRights)
        {
            var scManager = OpenSCManager(null, null, serviceManagerRights);
            if (scManager == IntPtr.Zero)
            {
                throw new ApplicationException("Could not connect to service control manager.");
            }
            return scManager;
        }

        /// <summary>
        /// ANSI entry points are named explicitly here and below, so service names are marshaled as
        /// ANSI strings.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerA")]
        private static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, ServiceManagerRights dwDesiredAccess);

        [DllImport("advapi32.dll", CharSet = CharSet.Ansi, EntryPoint = "OpenServiceA")]
        private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, ServiceRights dwDesiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "CreateServiceA")]
        private static extern IntPtr CreateService(IntPtr hSCManager, string lpServiceName, string lpDisplayName, ServiceRights dwDesiredAccess, int dwServiceType, ServiceBootFlag dwStartType, ServiceError dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies, string lp, string lpPassword);

        [DllImport("advapi32.dll", EntryPoint = "CloseServiceHandle")]
        private static extern int CloseServiceHandle(IntPtr hSCObject);

        [DllImport("advapi32.dll", EntryPoint = "QueryServiceStatus")]
        private static extern int QueryServiceStatus(IntPtr hService, SERVICE_STATUS lpServiceStatus);

        /// <summary>
        /// SetLastError is set only on this import and on ChangeServiceConfig, so
        /// Marshal.GetLastWin32Error is reliable only after those two calls.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int DeleteService(IntPtr hService);

        [DllImport("advapi32.dll")]
        private static extern int ControlService(IntPtr hService, ServiceControl dwControl, SERVICE_STATUS lpServiceStatus);

        [DllImport("advapi32.dll", EntryPoint = "StartServiceA")]
        private static extern int StartService(IntPtr hService, int dwNumServiceArgs, int lpServiceArgVectors);

        [DllImport("advapi32.dll")]
        private static extern bool ChangeServiceConfig2(IntPtr hService, ServiceConfig dwInfoLevel, [MarshalAs(UnmanagedType.Struct)] ref SERVICE_DESCRIPTION lpInfo);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern bool ChangeServiceConfig(IntPtr hService, uint nServiceType, uint nStartType, uint nErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, [In] char[] lpDependencies, string lpServiceStartName, string lpPassword, string lpDisplayName);

        [DllImport("kernel32.dll")]
        private static extern int GetLastError();

        /// <summary>
        /// Frees the buffers that GetNamedSecurityInfo and SetEntriesInAcl allocate for their
        /// output.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr hMem);
    }
}

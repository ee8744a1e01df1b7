/*
 * Installs, configures, starts, stops, restarts, queries and removes Windows services, mixing raw
 * advapi32 service-control calls with ServiceController. Handle-based methods open the service
 * control manager first, then the service, and close both in finally blocks. Private helpers such
 * as StopService(IntPtr), GetServiceStatus(IntPtr) and WaitForServiceStatus work on a handle that
 * is already open. Starting, restarting and stopping by name go through ServiceController, so
 * InstallAndStart and ChangeConfigAndStart end by calling StartService(string) after their native
 * work. SetServicePermissions edits the service DACL for the INTERACTIVE group. Some public
 * methods log errors and return false or a fallback state, while others let ApplicationException
 * reach the caller.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using VELVEREN.Win32.Utilities.Extensions;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;
using Inheritance = VELVEREN.Win32.Utilities.InteropDefinitions.ACCESS_INHERITANCE;

namespace VELVEREN.Win32.Utilities
{
    [ExcludeFromCodeCoverage]
    public class ServiceInstallHelper
    {
        /// <summary>
        /// Trustee name used by SetServicePermissions, resolved by name as a well-known group.
        /// </summary>
        private const string INTERACTIVE_USER = "INTERACTIVE";

        /// <summary>
        /// Win32 service type for a service that runs in its own process, passed to CreateService.
        /// </summary>
        private const int SERVICE_WIN32_OWN_PROCESS = 0x00000010;
        /// <summary>
        /// Passed to ChangeServiceConfig for type, start type and error control so those keep their
        /// current values.
        /// </summary>
        private const uint SERVICE_NO_CHANGE = 0xFFFFFFFF;

        #region structs

        /// <summary>
        /// Declared as a class so it is passed by reference and the native calls fill its fields.
        /// The field order, starting with dwServiceType, has to follow the native SERVICE_STATUS
        /// layout, and the getter-only properties receive their values only from those calls.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class SERVICE_STATUS
        {
            // ReSharper disable once PrivateFieldCanBeConvertedToLocalVariable
            private int dwServiceType;

            public ServiceState CurrentState { get; }
            public int ControlsAccepted { get; }
            public int Win32ExitCode { get; }
            public int ServiceSpecificExitCode { get; }
            public int CheckPoint { get; }
            public int WaitHint { get; }
        }
        
        /// <summary>
        /// Holds the text passed to ChangeServiceConfig2 at the Description info level.
        /// </summary>
        private struct SERVICE_DESCRIPTION
        {
            public string lpDescription;
        }
        #endregion
        #region OpenSCManager

        /// <summary>
        /// Bound to the ANSI entry point, so machine and database names are marshalled as ANSI
        /// strings; only the private overload below calls it, with both set to null.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerA")]
        private static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName,
            ServiceManagerRights dwDesiredAccess);

        #endregion

        #region OpenService

        [DllImport("advapi32.dll", EntryPoint = "OpenServiceA", CharSet = CharSet.Ansi)]
        private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName,
            ServiceRights dwDesiredAccess);

        #endregion

        #region CreateService

        [DllImport("advapi32.dll", EntryPoint = "CreateServiceA")]
        private static extern IntPtr CreateService(IntPtr hSCManager, string lpServiceName, string lpDisplayName,
                                                  ServiceRights dwDesiredAccess, int dwServiceType,
                                                  ServiceBootFlag dwStartType, ServiceError dwErrorControl,
                                                  string lpBinaryPathName, string lpLoadOrderGroup,
                                                  IntPtr lpdwTagId,
            string lpDependencies, string lp, string lpPassword);
        #endregion

        #region CloseServiceHandle

        [DllImport("advapi32.dll")]
        private static extern int CloseServiceHandle(IntPtr hSCObject);

        #endregion

        #region QueryServiceStatus

        /// <summary>
        /// Fills the status object in place and returns zero on failure.
        /// </summary>
        [DllImport("advapi32.dll")]
        private static extern int QueryServiceStatus(IntPtr hService, SERVICE_STATUS lpServiceStatus);

        #endregion

        #region DeleteService

        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int DeleteService(IntPtr hService);
        #endregion
        #region ControlService

        /// <summary>
        /// On return, the latest service status is written into the same class instance.
        /// </summary>
        [DllImport("advapi32.dll")]
        private static extern int ControlService(IntPtr hService, ServiceControl dwControl, SERVICE_STATUS lpServiceStatus);

        #endregion
        #region StartService

        [DllImport("advapi32.dll", EntryPoint = "StartServiceA")]
        private static extern int StartService(IntPtr hService, int dwNumServiceArgs, int lpServiceArgVectors);
        #endregion

        #region ChangeServiceConfig2
        [DllImport("advapi32.dll")]
        private static extern bool ChangeServiceConfig2(
            IntPtr hService,
            ServiceConfig dwInfoLevel,
            [MarshalAs(UnmanagedType.Struct)] ref SERVICE_DESCRIPTION lpInfo);
        #endregion

        /// <summary>
        /// Declared with SetLastError, so ChangeConfigAndStart can read the failure code through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool ChangeServiceConfig(
            IntPtr hService,
            uint nServiceType,
            uint nStartType,
            uint nErrorControl,
            string lpBinaryPathName,
            string lpLoadOrderGroup,
            IntPtr lpdwTagId,
            [In] char[] lpDependencies,
            string lpServiceStartName,
            string lpPassword,
            string lpDisplayName);

        [DllImport("kernel32.dll")]
        private static extern int GetLastError();

        /// <summary>
        /// Frees the buffers that the security APIs allocate in SetServicePermissions.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr hMem);

        /// <summary>
        /// Stops and then deletes the service. A missing service, a failed delete or any other
        /// exception inside the outer try is only logged, so the caller gets no signal. A failed
        /// connection to the control manager happens before that try and does reach the caller.
        /// </summary>
        public static void Uninstall(string serviceName)
        {
            IntPtr scman = OpenSCManager(ServiceManagerRights.Connect);
            try
            {
                // StandardRightsRequired includes DELETE, which DeleteService needs; Stop and
                // QueryStatus serve the stop-and-wait step.
                IntPtr service = OpenService(scman, serviceName,
                    ServiceRights.StandardRightsRequired | ServiceRights.Stop | ServiceRights.QueryStatus);
                if (service == IntPtr.Zero) throw new ApplicationException("Service not installed.");
                try
                {
                    // The stop helper swallows its own errors, so deletion is attempted even if
                    // the service did not stop.
                    StopService(service);
                    if (DeleteService(service) == 0)
                    {
                        // Read straight after the call, which is declared with SetLastError, so
                        // the code belongs to DeleteService.
                        int error = Marshal.GetLastWin32Error();
                        throw new ApplicationException("Could not delete service " + error);
                    }
                }
                finally
                {
                    CloseServiceHandle(service);
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Uninstalling Service - {serviceName} failed.", serviceName);
            }
            finally
            {
                CloseServiceHandle(scman);
            }
        }
        #region OpenSCManager
        /// <summary>
        /// Connects to the local machine's default service database. A zero handle becomes an
        /// ApplicationException, so callers never get IntPtr.Zero from this overload.
        /// </summary>
        private static IntPtr OpenSCManager(ServiceManagerRights serviceManagerRights)
        {
            IntPtr scman = OpenSCManager(null, null,
                serviceManagerRights);
            if (scman == IntPtr.Zero)
                throw new ApplicationException("Could not connect to service control manager.");
            return scman;
        }
        #endregion

        /// <summary>
        /// Checks whether the service by the given name is installed.
        /// </summary>
        /// <param name="serviceName">Name of Windows Service</param>
        /// <returns>True if installed else false</returns>
        public static bool ServiceIsInstalled(string serviceName)
        {
            // Outside the try, so a failed connection throws to the caller instead of returning
            // false.
            IntPtr serviceManager = OpenSCManager(ServiceManagerRights.Connect);

            try
            {
                // Only QueryStatus is requested, and a zero handle is reported as not installed.
                IntPtr service = OpenService(serviceManager, serviceName, ServiceRights.QueryStatus);

                if (service == IntPtr.Zero) return false;

                CloseServiceHandle(service);
                return true;
            }
            finally
            {
                CloseServiceHandle(serviceManager);
            }
        }

        /// <summary>
        /// Installs and Starts a service to run under Local System
        /// </summary>
        /// <param name="serviceName">Name of the Windows Service</param>
        /// <param name="displayName">Display name of the service</param>
        /// <param name="fileName">filename of the service</param>
        /// <returns>True if started successfully</returns>
        public static bool InstallAndStart(string serviceName, string displayName, string fileName,
            string arguments = null, string description = null)
        {
            // The CreateService right is requested in case the service does not exist yet.
            IntPtr scManager = OpenSCManager(ServiceManagerRights.Connect | ServiceManagerRights.CreateService);
            // AddQuotes is applied to the path only; then a space and the arguments are appended,
            // so the arguments stay outside whatever AddQuotes adds.
            fileName = fileName.AddQuotes();

            if (!string.IsNullOrEmpty(arguments))
            {
                fileName = String.Concat(fileName, " ", arguments);
            }

            try
            {
                IntPtr service = OpenService(scManager, serviceName, ServiceRights.QueryStatus | ServiceRights.Start);

                // Only a service that cannot be opened is created. An existing one is started as
                // it is, keeping its current path, display name and description.
                if (service == IntPtr.Zero)
                {
                    // Created as an auto-start, own-process service with a null start account,
                    // which the service control manager runs as Local System, and with no
                    // dependencies.
                    service = CreateService(scManager, serviceName, displayName,
                        ServiceRights.QueryStatus | ServiceRights.Start | ServiceRights.ChangeConfig,
                        SERVICE_WIN32_OWN_PROCESS, ServiceBootFlag.AutoStart,
                        ServiceError.Normal, fileName, null, IntPtr.Zero, null, null, null);

                    if (!string.IsNullOrEmpty(description))
                    {
                        Log.Logger.LogDebug("Setting service {service} description to: {description}", service, description);

                        var newDescription = new SERVICE_DESCRIPTION { lpDescription = description };

                        // The result is only logged, so a failed description does not stop
                        // installation.
                        bool descriptionResult = ChangeServiceConfig2(
                            service,
                            ServiceConfig.Description,
                            ref newDescription);

                        Log.Logger.LogDebug("Completed setting service description. Result: {descriptionResult}", descriptionResult);
                    }
                }

                // Reached with a zero handle only when CreateService also failed.
                if (service == IntPtr.Zero) throw new ApplicationException("Failed to install service.");
                try
                {
                    // Starting goes by name through ServiceController, so the native handle is
                    // only closed afterwards. The result is false when the start throws or the
                    // service is not running within 30 seconds.
                    return StartService(serviceName);
                }
                finally
                {
                    CloseServiceHandle(service);
                }
            }
            finally
            {
                CloseServiceHandle(scManager);
            }
        }

        /// <summary>
        /// Starts the windows service by service name
        /// </summary>
        /// <param name="serviceName">Name of the Windows Service</param>
        /// <returns></returns>
        public static bool StartService(string serviceName)
        {
            // Start throws if the service is already running or cannot start, and WaitForStatus
            // throws after 30 seconds; both land in the catch and yield false.
            try
            {
                Log.Logger.LogDebug("Starting {serviceName} Windows Service",
                    serviceName);

                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    serviceController.Start();
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));

                    Log.Logger.LogDebug("Service Status for {serviceName} is {Status}.",
                        serviceName, serviceController.Status.ToString());

                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception while running the service {serviceName}",
                    serviceName);

                return false;
            }
        }

        /// <summary>
        /// Restarts the windows service by service name
        /// </summary>
        /// <param name="serviceName">Name of the Windows Service</param>
        /// <returns></returns>
        public static bool RestartService(string serviceName)
        {
            try
            {
                Log.Logger.LogDebug("Starting {serviceName} Windows Service",
                    serviceName);

                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    // An already stopped service skips the stop. Otherwise the stop wait has no
                    // timeout and blocks until Stopped is reported.
                    if (serviceController.Status != ServiceControllerStatus.Stopped)
                    {
                        serviceController.Stop();
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                    }
                    serviceController.Start();
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));

                    Log.Logger.LogDebug("Service Status for {serviceName} is {ServiceStatus}.",
                        serviceName, serviceController.Status.ToString());

                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception while running the service {serviceName}",
                    serviceName);

                return false;
            }
        }

        /// <summary>
        /// Stops the windows service by service name
        /// </summary>
        /// <param name="serviceName">Name of the Windows Service</param>
        /// <returns></returns>
        public static bool StopService(string serviceName)
        {
            try
            {
                Log.Logger.LogDebug("Stopping {serviceName} Windows Service",
                    serviceName);

                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    // The wait below has no timeout, so this method blocks until the service
                    // reports Stopped. Stop on a service that is not running throws, and that
                    // yields false.
                    serviceController.Stop();
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped);

                    Log.Logger.LogDebug("Service Status for {serviceName} is {serviceStatus}.",
                        serviceName, serviceController.Status.ToString());

                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception while running the service {serviceName}",
                    serviceName);

                return false;
            }
        }

        /// <summary>
        /// Returns NotFound when the service cannot be opened and Unknown when querying throws. A
        /// failed connection to the control manager throws to the caller because it happens before
        /// the try.
        /// </summary>
        public static ServiceState GetServiceStatus(string serviceName)
        {
            IntPtr scman = OpenSCManager(ServiceManagerRights.Connect);

            try
            {
                IntPtr hService = OpenService(scman, serviceName,
                    ServiceRights.QueryStatus);
                if (hService == IntPtr.Zero) return ServiceState.NotFound;
                try
                {
                    return GetServiceStatus(hService);
                }
                finally
                {
                    CloseServiceHandle(hService);
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception");
            }
            finally
            {
                CloseServiceHandle(scman);
            }

            return ServiceState.Unknown;
        }

        #region StopService

        /// <summary>
        /// Sends the stop control and waits while the state is Stopping. The ControlService result
        /// is not checked and exceptions are logged, so the caller carries on either way.
        /// </summary>
        private static void StopService(IntPtr hService)
        {
            try
            {
                var status = new SERVICE_STATUS();
                ControlService(hService, ServiceControl.Stop, status);

                WaitForServiceStatus(hService, ServiceState.Stopping, ServiceState.Stopped);
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception");
            }
        }

        #endregion

        #region GetServiceStatus

        /// <summary>
        /// A zero result from QueryServiceStatus means the state field was not filled, so an
        /// exception is thrown instead of returning it.
        /// </summary>
        private static ServiceState GetServiceStatus(IntPtr hService)
        {
            var ssStatus = new SERVICE_STATUS();
            if (QueryServiceStatus(hService, ssStatus) == 0)
                throw new ApplicationException("Failed to query service status.");
            return ssStatus.CurrentState;
        }
        #endregion

        #region WaitForServiceStatus
        /// <summary>
        /// Polls until the service leaves waitStatus, then reports whether it reached
        /// desiredStatus. It returns at once if the service is already in desiredStatus. It gives
        /// up when a query fails or when CheckPoint stops rising for longer than WaitHint
        /// milliseconds. Exceptions are logged and rethrown.
        /// </summary>
        private static bool WaitForServiceStatus(IntPtr hService, ServiceState waitStatus, ServiceState desiredStatus)
        {
            try
            {
                var ssStatus = new SERVICE_STATUS();

                QueryServiceStatus(hService, ssStatus);
                if (ssStatus.CurrentState == desiredStatus) return true;

                // The progress timer starts here and is reset each time CheckPoint advances.
                int dwStartTickCount = Environment.TickCount;
                int dwOldCheckPoint = ssStatus.CheckPoint;

                while (ssStatus.CurrentState == waitStatus)
                {
                    //
                    // Do not wait longer than the wait hint. A good interval is 
                    // one tenth the wait hint, but no less than 1 second and no 
                    // more than 10 seconds. 

                    int dwWaitTime = ssStatus.WaitHint / 10;

                    // Example: a WaitHint of 30000 ms gives 3000 ms; 5000 gives 500, which is
                    // raised to 1000; 200000 gives 20000, which is lowered to 10000.
                    if (dwWaitTime < 1000) dwWaitTime = 1000;
                    else if (dwWaitTime > 10000) dwWaitTime = 10000;

                    Thread.Sleep(dwWaitTime);

                    // Check the status again. 
                    if (QueryServiceStatus(hService, ssStatus) == 0) break;

                    // Each rise in CheckPoint restarts the timer, so a service that is slow but
                    // still progressing can be waited on well past a single WaitHint.
                    if (ssStatus.CheckPoint > dwOldCheckPoint)
                    {
                        // The service is making progress.
                        dwStartTickCount = Environment.TickCount;
                        dwOldCheckPoint = ssStatus.CheckPoint;
                    }
                    else
                    {
                        if ((Environment.TickCount - dwStartTickCount) > ssStatus.WaitHint)
                        {
                            // No progress made within the wait hint
                            break;
                        }
                    }
                }
                // False when the loop stopped on a failed query, on a stall, or in a state other
                // than desiredStatus.
                return (ssStatus.CurrentState == desiredStatus);
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, "Exception");
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Sets the security access of the INTERACTIVE group to the service. Must be under Local System account to run this.
        /// Write access is set when granting write access, otherwise it is denied.
        /// </summary>
        /// <example>
        /// ServiceInstallHelper.SetServicePermissions("MyService");
        /// </example>
        /// <param name="serviceName">name of the service</param>
        /// <param name="grantWriteAccess">Whether to flag grant access to modify this service - default false</param>
        /// <returns>bool indicating pass or fail</returns>
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa379588(v=vs.85).aspx
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/aa382650(v=vs.85).aspx
        /// https://docs.microsoft.com/en-gb/windows/desktop/services/service-security-and-access-rights
        /// https://docs.microsoft.com/en-gb/windows/desktop/services/service-security-and-access-rights
        public static bool SetServicePermissions(string serviceName, bool grantWriteAccess = false)
        {
            // Errors in every step, including an empty name, are logged and written to the event
            // log, and the method then returns false.
            var logger = Log.Logger;

            const string eventSource = "SetServicePermissions";

            try
            {
                // Checked first, so an empty name is reported through the same catch, which
                // returns false.
                if (string.IsNullOrEmpty(serviceName))
                {
                    throw new ArgumentNullException(nameof(serviceName));
                }

                //At this time we need to be running as local system
                using (var serviceController = new ServiceController(serviceName, "."))
                {
                    // ServiceController accepts either the key name or the display name. Reading
                    // ServiceName resolves it to the key name the security APIs need, and throws
                    // into the catch if no such service exists on this machine.
                    serviceName = serviceController.ServiceName;

                    // Only the DACL is requested. dacl points inside the returned descriptor sd,
                    // which is why only sd is freed later.
                    var status = InteropDefinitions.GetNamedSecurityInfo(
                        serviceName,
                        InteropDefinitions.SE_OBJECT_TYPE.SE_SERVICE,
                        InteropDefinitions.SECURITY_INFORMATION.DACL_SECURITY_INFORMATION,
                        out IntPtr owner,
                        out IntPtr group,
                        out IntPtr dacl,
                        out IntPtr sacl,
                        out IntPtr sd);

                    if (status != 0)
                    {
                        throw new Exception($"GetNamedSecurityInfo-failed.Error Code - {status}");
                    }

                    try
                    {
                        var access = new InteropDefinitions.EXPLICIT_ACCESS();
                        // In the Win32 ACCESS_MODE enumeration, 2 is SET_ACCESS and 3 is
                        // DENY_ACCESS. The INTERACTIVE group therefore gets either an entry that
                        // sets GENERIC_WRITE or one that denies it.
                        access.AccessMode = (uint)(grantWriteAccess ? 2 : 3); // Update / Read Only
                        access.AccessPermissions = 0x40000000u; // GENERIC_WRITE
                        access.Inheritance = (uint)(Inheritance.OBJECT_INHERIT_ACE | Inheritance.CONTAINER_INHERIT_ACE);
                        access.trustee = new InteropDefinitions.TRUSTEE()
                        {
                            Name = INTERACTIVE_USER,
                            TrusteeForm = InteropDefinitions.TRUSTEE_FORM.TRUSTEE_IS_NAME,
                            TrusteeType = InteropDefinitions.TRUSTEE_TYPE.TRUSTEE_IS_WELL_KNOWN_GROUP
                        };

                        // Builds a new ACL from the existing DACL plus one entry. newDACL is a
                        // separate allocation that must be freed with LocalFree, which the inner
                        // finally does.
                        var setEntriesStatus = InteropDefinitions.SetEntriesInAcl(1, ref access, dacl, out IntPtr newDACL);

                        if (setEntriesStatus != 0)
                        {
                            throw new Exception($"SetEntriesInAcl-failed.Error Code - {setEntriesStatus}");
                        }

                        try
                        {
                            // Owner, group and SACL are passed as zero because only
                            // DACL_SECURITY_INFORMATION is being set.
                            var setNameSecurityStatus = InteropDefinitions.SetNamedSecurityInfo(
                                serviceName,
                                InteropDefinitions.SE_OBJECT_TYPE.SE_SERVICE,
                                InteropDefinitions.SECURITY_INFORMATION.DACL_SECURITY_INFORMATION,
                                IntPtr.Zero,
                                IntPtr.Zero,
                                newDACL,
                                IntPtr.Zero);

                            if (setNameSecurityStatus != 0)
                            {
                                throw new Exception($"SetNamedSecurityInfo failed.Error Code - {setNameSecurityStatus}.");
                            }
                        }
                        finally
                        {
                            LocalFree(newDACL);
                        }
                    }
                    finally
                    {
                        LocalFree(sd);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, eventSource);
                // Besides the logger, the message also goes to the Windows event log under the
                // SetServicePermissions source.
                EventLog.WriteEntry(eventSource, ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Change the service config and start the windows service.
        /// </summary>
        /// <param name="serviceName">Name of Windows Service</param>
        /// <param name="displayName">Display name of the service</param>
        /// <param name="fileName">The binary which will be started</param>
        /// <param name="arguments">The arguments which will be passed while binary execution</param>
        /// <param name="description">The service description</param>
        /// <returns>True if service started otherwise false.</returns>
        public static bool ChangeConfigAndStart(string serviceName, string displayName, string fileName,
            string arguments = null, string description = null)
        {
            // Full access is requested on both the manager and the service. The service is opened
            // before the try, so a failed connection throws before any handle exists. A failed
            // OpenService leads to the exception below, and both handles are still passed to
            // CloseServiceHandle.
            IntPtr scManager = OpenSCManager(ServiceManagerRights.AllAccess);
            IntPtr service = OpenService(scManager, serviceName, ServiceRights.AllAccess);

            try
            {
                if (service == IntPtr.Zero)
                    throw new ApplicationException("Failed to Open service to change service config.");

                // The description is set before the binary path, and its result is only logged, so
                // a failed description does not stop the config change.
                if (!string.IsNullOrEmpty(description))
                {
                    Log.Logger.LogDebug("Setting service {service} description to: {description}", service, description);

                    var newDescription = new SERVICE_DESCRIPTION { lpDescription = description };

                    bool descriptionResult = ChangeServiceConfig2(
                        service,
                        ServiceConfig.Description,
                        ref newDescription
                    );

                    Log.Logger.LogDebug("Completed setting service description. Result: {descriptionResult}", descriptionResult);
                }

                fileName = fileName.AddQuotes();

                if (!string.IsNullOrEmpty(arguments))
                {
                    fileName = String.Concat(fileName, " ", arguments);
                }

                // SERVICE_NO_CHANGE keeps type, start type and error control. Null order group,
                // dependencies, account and password also keep their current values, so only the
                // binary path and display name change.
                if (!ChangeServiceConfig(service, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, SERVICE_NO_CHANGE, fileName, null,
                    IntPtr.Zero, null, null, null, displayName))
                {
                    // GetLastWin32Error holds ChangeServiceConfig's error here because that import
                    // is declared with SetLastError.
                    throw new ApplicationException(
                        $"Failed to change service config BinaryPath:'{fileName}' DisplayName:'{displayName}'. error: {Marshal.GetLastWin32Error()}");
                }

                // If the service is already running, Start throws and this returns false; the
                // config change stays in place and the new path is used on the next start.
                return StartService(serviceName);
            }
            finally
            {
                CloseServiceHandle(service);
                CloseServiceHandle(scManager);
            }
        }
        
    }
}

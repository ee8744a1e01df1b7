/*
 * Installs, removes, starts, stops and queries Windows services through the Service Control
 * Manager, using direct advapi32 calls for the handle-based paths and ServiceController for
 * starting and restarting by name. Each public handle-based method first connects to the local SCM
 * through the private OpenSCManager wrapper, which throws instead of returning a zero handle. It
 * then opens the service with only the rights its task needs and closes both handles in finally
 * blocks. The handle-level StartService and StopService both poll through WaitForServiceStatus
 * until the service leaves its pending state. The class also sets recovery actions through
 * ServiceProperty and edits a service's DACL so the interactive users group gets read access.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.FileAction;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Entity.Service;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Interface;
using EvviNo.Hub.Win32Agent.HealthMonitoring.Common.InteropDefinitions;
using EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.ServiceHelper;

namespace EvviNo.Hub.Win32Agent.HealthMonitoringServiceBusiness.Implementation
{
    public class ServiceInstallHelper : IServiceInstallHelper
    {
        /// <summary>
        /// Trustee name for the ACL entry in SetServicePermissions, looked up by name as a
        /// well-known group.
        /// </summary>
        private const string INTERACTIVE_USER = "INTERACTIVE";
        /// <summary>
        /// Service type passed to CreateService, so the created service runs in a process of its
        /// own rather than a shared one.
        /// </summary>
        private const int SERVICE_WIN32_OWN_PROCESS = 0x00000010;
        
        /// <summary>
        /// Used only by SetServiceProperties to find the executable that the recovery action runs.
        /// </summary>
        private readonly IPerformFileActions fileActions;
        private readonly ILogger<ServiceInstallHelper> logger;
        #region DLLImports
        /// <summary>
        /// The ANSI entry points are bound for the SCM calls, so service names, display names and
        /// binary paths are marshalled as ANSI strings.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerA")]
        private static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, ServiceManagerRights dwDesiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "OpenServiceA", CharSet = CharSet.Ansi)]
        private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, ServiceRights dwDesiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "CreateServiceA")]
        private static extern IntPtr CreateService(IntPtr hSCManager, string lpServiceName, string lpDisplayName, ServiceRights dwDesiredAccess, int dwServiceType, ServiceBootFlag dwStartType, ServiceError dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies, string lp, string lpPassword);

        [DllImport("advapi32.dll", EntryPoint = "CloseServiceHandle")]
        private static extern int CloseServiceHandle(IntPtr hSCObject);

        [DllImport("advapi32.dll", EntryPoint = "QueryServiceStatus")]
        private static extern int QueryServiceStatus(IntPtr hService, SERVICE_STATUS lpServiceStatus);

        /// <summary>
        /// Only this import sets SetLastError, which is what lets Uninstall read the failure code
        /// through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "DeleteService", SetLastError = true)]
        private static extern int DeleteService(IntPtr hService);

        [DllImport("advapi32.dll", EntryPoint = "ControlService")]
        private static extern int ControlService(IntPtr hService, ServiceControl dwControl, SERVICE_STATUS lpServiceStatus);

        /// <summary>
        /// The argument vector is typed as a plain int, and the only caller passes 0 for both count
        /// and vector, so services are started without arguments.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "StartServiceA")]
        private static extern int StartService(IntPtr hService, int dwNumServiceArgs, int lpServiceArgVectors);

        /// <summary>
        /// Binds ChangeServiceConfig2; only the description level is used here, with
        /// SERVICE_DESCRIPTION passed by reference.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2")]
        static extern bool ChangeServiceConfig(IntPtr hService, ServiceConfig dwInfoLevel, [MarshalAs(UnmanagedType.Struct)] ref SERVICE_DESCRIPTION lpInfo);

        /// <summary>
        /// Releases the ACL and security descriptor buffers that SetEntriesInAcl and
        /// GetNamedSecurityInfo allocate.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern IntPtr LocalFree(IntPtr hMem);
        #endregion

        public ServiceInstallHelper(IPerformFileActions fileActions, ILogger<ServiceInstallHelper> logger)
        {
            this.fileActions = fileActions;
            this.logger = logger;
        }

        /// <summary>
        /// Stops and then deletes the service. A service that cannot be opened is logged and
        /// skipped without throwing, while any other failure is logged and rethrown. The SCM handle
        /// is closed in every case.
        /// </summary>
        public void Uninstall(string serviceName)
        {
            var scmHandle = OpenSCManager(ServiceManagerRights.Connect);
            try
            {
                // Stop and QueryStatus let StopService send the stop control and poll the result,
                // and StandardRightsRequired is requested with them so the same handle can also be
                // passed to DeleteService.
                var serviceHandle = OpenService(scmHandle, serviceName, ServiceRights.StandardRightsRequired | ServiceRights.Stop | ServiceRights.QueryStatus);
                if (serviceHandle != IntPtr.Zero)
                {
                    try
                    {
                        // StopService swallows its own errors, so a service that is already
                        // stopped still reaches DeleteService.
                        StopService(serviceHandle);
                        if (DeleteService(serviceHandle) == 0)
                        {
                            // This must be read straight after the failing call, before another
                            // P/Invoke can overwrite the stored error.
                            var error = Marshal.GetLastWin32Error();
                            throw new Win32Exception("Could not delete service " + error);
                        }
                    }
                    finally
                    {
                        CloseServiceHandle(serviceHandle);
                    }
                }
                else
                {
                    logger.LogError("Couldn't find the {serviceName}. Uninstallation skipped", serviceName);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Uninstalling Service - {serviceName} failed.", serviceName);
                throw;
            }
            finally
            {
                CloseServiceHandle(scmHandle);
            }
        }

        /// <summary>
        /// Any failure to open the service, including a denied QueryStatus right, is reported as
        /// not installed; only a failed SCM connection throws.
        /// </summary>
        public bool IsServiceInstalled(string serviceName)
        {
            var scmHandle = OpenSCManager(ServiceManagerRights.Connect);
            try
            {
                var serviceHandle = OpenService(scmHandle, serviceName, ServiceRights.QueryStatus);
                if (serviceHandle == IntPtr.Zero)
                {
                    return false;
                }
                // The handle is needed only to show that the service exists, so it is closed at
                // once.
                CloseServiceHandle(serviceHandle);
                return true;
            }
            finally
            {
                CloseServiceHandle(scmHandle);
            }
        }

        /// <summary>
        /// Opens the service if it exists; otherwise it creates it as an auto-start own-process
        /// service and optionally sets its description. It then starts the service by name. The
        /// result comes from StartInstalledService, so a failed start yields false, while a failed
        /// install throws Win32Exception.
        /// </summary>
        public bool InstallAndStart(string serviceName, string displayName, string fileName, string arguments = null, string description = null)
        {
            // A null account name makes CreateService run the new service as LocalSystem.
            const string logOnAsLocalSystemUser = null;
            var returnFlag = false;

            var scmHandle = OpenSCManager(ServiceManagerRights.Connect | ServiceManagerRights.CreateService);

            // Example: fileName svc.exe with arguments "-x" becomes "svc.exe -x", the command line
            // registered as the binary path. An existing service keeps its registered path because
            // this value reaches only CreateService.
            if (!string.IsNullOrEmpty(arguments))
            {
                fileName = fileName + " " + arguments;
            }

            try
            {
                var serviceRight = ServiceRights.QueryStatus | ServiceRights.Start;
                var serviceHandle = OpenService(scmHandle, serviceName, serviceRight);
                // Only a newly created service gets the description; an existing one is started
                // with its configuration unchanged.
                if (serviceHandle == IntPtr.Zero)
                {
                    serviceHandle = CreateService(
                        scmHandle,
                        serviceName,
                        displayName,
                        serviceRight | ServiceRights.ChangeConfig,
                        SERVICE_WIN32_OWN_PROCESS,
                        ServiceBootFlag.AutoStart,
                        ServiceError.Normal,
                        fileName,
                        null,
                        IntPtr.Zero,
                        null,
                        logOnAsLocalSystemUser,
                        null);

                    if (!string.IsNullOrEmpty(description))
                    {
                        logger.LogDebug("Setting service {service} description to: {description}", serviceHandle, description);

                        var serviceDescription = new SERVICE_DESCRIPTION()
                        {
                            lpDescription = description
                        };

                        // The boolean result is only logged; a failed description update does not
                        // abort the install.
                        var descriptionResult = ChangeServiceConfig(serviceHandle, ServiceConfig.ServiceConfigDescription, ref serviceDescription);

                        logger.LogDebug("Completed setting service description. Result: {descriptionResult}", descriptionResult);
                    }
                }

                // This catches a failed CreateService; an existing service already has a non-zero
                // handle from OpenService.
                if (serviceHandle == IntPtr.Zero)
                {
                    throw new Win32Exception("Failed to install service.");
                }

                try
                {
                    // The start goes through ServiceController by name rather than the open
                    // handle, which is held until the start finishes and then closed here.
                    returnFlag = StartInstalledService(serviceName);
                }
                finally
                {
                    CloseServiceHandle(serviceHandle);
                }
            }
            finally
            {
                CloseServiceHandle(scmHandle);
            }

            return returnFlag;

        }

        //safe method to start installed service
        public bool StartInstalledService(string serviceName)
        {
            // Starts the service and waits up to 30 seconds for Running. Any exception, such as a
            // failed start or a wait that runs out, is logged and turned into false.
            try
            {
                logger.LogDebug("Starting {serviceName} Windows Service", serviceName);
                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    serviceController.Start();
                    // WaitForStatus throws System.ServiceProcess.TimeoutException when 30 seconds
                    // pass without Running, and the catch below turns that into false.
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    logger.LogDebug("Service Status for {serviceName} is {Status}.", serviceName, serviceController.Status.ToString());
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error Occured while Starting the service {serviceName}", serviceName);
                return false;
            }
        }

        /// <summary>
        /// Stops the service when it is in any state other than Stopped, then starts it and waits
        /// up to 30 seconds for Running. Failures are logged and return false.
        /// </summary>
        public bool RestartService(string serviceName)
        {
            try
            {
                logger.LogDebug("Starting/Restarting {serviceName} Windows Service", serviceName);
                using (ServiceController serviceController = new ServiceController(serviceName))
                {
                    if (serviceController.Status != ServiceControllerStatus.Stopped)
                    {
                        serviceController.Stop();
                        // This wait has no timeout, so a service that never reaches Stopped holds
                        // the caller here.
                        serviceController.WaitForStatus(ServiceControllerStatus.Stopped);
                    }
                    serviceController.Start();
                    serviceController.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                    logger.LogDebug("Service Status for {serviceName} is {Status}.", serviceName, serviceController.Status.ToString());
                    return true;
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error occured while Restarting the service {serviceName}", serviceName);
                return false;
            }
        }

        /// <summary>
        /// Throws when the SCM or the service cannot be opened; whether the service actually
        /// reached Running is not reported to the caller.
        /// </summary>
        public void StartService(string name)
        {
            var scmHandle = OpenSCManager(ServiceManagerRights.Connect);
            try
            {
                var serviceHandle = OpenService(scmHandle, name, ServiceRights.QueryStatus | ServiceRights.Start);
                if (serviceHandle == IntPtr.Zero)
                {
                    throw new Win32Exception("Could not open service.");
                }
                try
                {
                    // The handle helper sends the start request and polls until the service is
                    // Running or its progress stalls.
                    StartService(serviceHandle);
                }
                finally
                {
                    CloseServiceHandle(serviceHandle);
                }
            }
            finally
            {
                CloseServiceHandle(scmHandle);
            }
        }

        /// <summary>
        /// Throws only when the SCM or the service cannot be opened; errors while stopping are
        /// swallowed by the handle helper.
        /// </summary>
        public void StopService(string serviceName)
        {
            var scmHandle = OpenSCManager(ServiceManagerRights.Connect);
            try
            {
                var serviceHandle = OpenService(scmHandle, serviceName, ServiceRights.QueryStatus | ServiceRights.Stop);
                if (serviceHandle == IntPtr.Zero)
                {
                    throw new Win32Exception("Could not open service.");
                }
                try
                {
                    StopService(serviceHandle);
                }
                finally
                {
                    CloseServiceHandle(serviceHandle);
                }
            }
            finally
            {
                CloseServiceHandle(scmHandle);
            }
        }

        /// <summary>
        /// Returns NotInstalled when the service cannot be opened. Otherwise it returns the state
        /// read by QueryServiceStatus, and the handle overload throws Win32Exception if that query
        /// fails.
        /// </summary>
        public ServiceInstallState GetServiceStatus(string serviceName)
        {
            var scmHandle = OpenSCManager(ServiceManagerRights.Connect);
            try
            {
                var serviceHandle = OpenService(scmHandle, serviceName, ServiceRights.QueryStatus);
                if (serviceHandle == IntPtr.Zero)
                {
                    return ServiceInstallState.NotInstalled;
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
            finally
            {
                CloseServiceHandle(scmHandle);
            }

        }

        /// <summary>
        /// Configures three identical failure actions of the given type, each run after 5000 ms,
        /// with the failure count reset after 86400 seconds (24 hours). Errors are logged and not
        /// rethrown.
        /// </summary>
        public void SetServiceProperties(string serviceName, ScActionType scActionType, string serviceFolderName, string serviceProcessName)
        {
            List<ScAction> actions = new List<ScAction>()
            {
                new ScAction { Type = (int)scActionType, Delay = 5000},
                new ScAction { Type = (int)scActionType, Delay = 5000},
                new ScAction { Type = (int)scActionType, Delay = 5000}
            };

            try
            {
                var executablePath = fileActions.GetRecoveryServicePath(serviceFolderName, serviceProcessName);
                int resetPeriodSeconds = 86400;
                // The recovery executable path is wrapped in double quotes so that a path
                // containing spaces is passed as one token.
                ServiceProperty.ChangeServiceProperty(serviceName, actions, resetPeriodSeconds, string.Empty,
                    true, "Restarting Service..", 2, $"\"{executablePath}\"");

                logger.LogDebug("The Service Recovery Properties for {serviceName} were modified successfully to {scActionType}", serviceName, scActionType.ToString());
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Modify Service recovery Properties");
            }
        }

        /// <summary>
        /// Adds an access entry for the interactive users group to the service's DACL. The current
        /// DACL is read, combined with the new entry by SetEntriesInAcl and written back. On any
        /// failure it logs, writes an event log entry and returns false.
        /// </summary>
        public bool SetServicePermissions(string serviceName, bool grantWriteAccess = false)
        {
            IntPtr oldACL;
            IntPtr newACL = IntPtr.Zero;
            IntPtr SD = IntPtr.Zero;
            IntPtr SID;
            IntPtr trusteeName;
            InteropDefinitions.EXPLICIT_ACCESS eA = new InteropDefinitions.EXPLICIT_ACCESS();

            try
            {
                // ServiceController serves only to resolve the given name to the service's
                // registered name before the security calls.
                using (ServiceController sc = new ServiceController(serviceName, "."))
                {
                    serviceName = sc.ServiceName;

                    // SD receives the security descriptor buffer, and oldACL points inside it;
                    // this is why only SD and the new ACL are freed later.
                    uint results = InteropDefinitions.GetNamedSecurityInfo(serviceName, InteropDefinitions.SE_OBJECT_TYPE.SE_SERVICE, InteropDefinitions.SECURITY_INFORMATION.DACL_SECURITY_INFORMATION,
                        out SID, out trusteeName, out oldACL, out _, out SD);

                    if (results != 0)
                    {
                        throw new Win32Exception($"GetNamedSecurityInfo-failed.Error Code - {results}");
                    }

                    // With grantWriteAccess the entry uses SET_ACCESS, which replaces the group's
                    // existing access; otherwise GRANT_ACCESS merges with it. The permission given
                    // is GenericRead in both cases.
                    eA.AccessMode = grantWriteAccess ? (uint)InteropDefinitions.ACCESS_MODE.SET_ACCESS : (uint)InteropDefinitions.ACCESS_MODE.GRANT_ACCESS;
                    eA.AccessPermissions = (uint)InteropDefinitions.GenericRights.GenericRead;
                    eA.Inheritance = (uint)(InteropDefinitions.INHERIT_FLAGS.CONTAINER_INHERIT_ACE | InteropDefinitions.INHERIT_FLAGS.OBJECT_INHERIT_ACE);
                    eA.Trustee.Name = INTERACTIVE_USER;
                    eA.Trustee.TrusteeForm = InteropDefinitions.TRUSTEE_FORM.TRUSTEE_IS_NAME;
                    eA.Trustee.TrusteeType = InteropDefinitions.TRUSTEE_TYPE.TRUSTEE_IS_WELL_KNOWN_GROUP;

                    // SetEntriesInAcl allocates a new ACL holding oldACL plus the single entry;
                    // the service's DACL stays unchanged until SetNamedSecurityInfo writes the new
                    // one.
                    var dwRes = InteropDefinitions.SetEntriesInAcl(1, ref eA, oldACL, ref newACL);
                    if (dwRes != 0)
                    {
                        throw new Win32Exception($"SetEntriesInAcl-failed.Error Code - {dwRes}");
                    }

                    // Only the DACL is written, so the owner, group and SACL arguments are zero.
                    uint dwError = InteropDefinitions.SetNamedSecurityInfo(serviceName, InteropDefinitions.SE_OBJECT_TYPE.SE_SERVICE, InteropDefinitions.SECURITY_INFORMATION.DACL_SECURITY_INFORMATION,
                        IntPtr.Zero, IntPtr.Zero, newACL, IntPtr.Zero);

                    if (dwError != 0)
                    {
                        throw new Win32Exception($"SetNamedSecurityInfo failed.Error Code - {dwError}.");
                    }

                    logger.LogDebug("Service Permissions are Set Succefully to {serviceName}", serviceName);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to Set service permissions.");
                EventLog.WriteEntry($"Set Service Permissions failed for " + serviceName, ex.Message);
                return false;
            }
            finally
            {
                // The zero checks cover failures that occur before either buffer was allocated;
                // oldACL needs no free of its own because it lies inside SD.
                if (newACL != IntPtr.Zero) LocalFree(newACL);
                if (SD != IntPtr.Zero) LocalFree(SD);
            }
            return true;
        }
        
        #region Helpers
        
        /// <summary>
        /// Sends the start request without checking its return value and relies on the polling wait
        /// to report whether the service reached Running.
        /// </summary>
        bool StartService(IntPtr hService)
        {
            StartService(hService, 0, 0);
            return WaitForServiceStatus(hService, ServiceInstallState.StartPending, ServiceInstallState.Running);
        }

        /// <summary>
        /// Sends the stop control and waits through StopPending to Stopped. An already stopped
        /// service returns from the wait at once because its state already matches.
        /// </summary>
        void StopService(IntPtr hService)
        {
            try
            {
                SERVICE_STATUS status = new SERVICE_STATUS();
                ControlService(hService, ServiceControl.Stop, status);
                WaitForServiceStatus(hService, ServiceInstallState.StopPending, ServiceInstallState.Stopped);
            }
            catch
            {
                //service doesnt exist
                //service already stopped
            }
        }

        /// <summary>
        /// Polls the service while it stays in waitStatus and returns whether it ends in
        /// desiredStatus. If it starts in neither state, the loop is skipped and the result is
        /// false.
        /// </summary>
        bool WaitForServiceStatus(IntPtr hService, ServiceInstallState waitStatus, ServiceInstallState desiredStatus)
        {
            try
            {
                SERVICE_STATUS status = new SERVICE_STATUS();

                QueryServiceStatus(hService, status);
                if (status.dwCurrentState == desiredStatus)
                {
                    return true;
                }

                int dwStartTickCount = Environment.TickCount;
                int dwOldCheckPoint = status.dwCheckPoint;

                while (status.dwCurrentState == waitStatus)
                {
                    // The sleep is a tenth of the service's wait hint, clamped to between 1 and 10
                    // seconds. Example: a 30000 ms hint sleeps 3000 ms, a 5000 ms hint gives 500
                    // and is raised to 1000, and a 200000 ms hint gives 20000 and is cut to 10000.
                    int dwWaitTime = status.dwWaitHint / 10;

                    if (dwWaitTime < 1000)
                    {
                        dwWaitTime = 1000;
                    }
                    else if (dwWaitTime > 10000)
                    {
                        dwWaitTime = 10000;
                    }

                    Thread.Sleep(dwWaitTime);

                    // A failed query ends the loop, and the last state read decides the result.
                    if (QueryServiceStatus(hService, status) == 0)
                    {
                        break;
                    }

                    // A rising checkpoint shows the service is still making progress, so the
                    // timeout clock restarts from now.
                    if (status.dwCheckPoint > dwOldCheckPoint)
                    {
                        dwStartTickCount = Environment.TickCount;
                        dwOldCheckPoint = status.dwCheckPoint;
                        continue;
                    }

                    // Gives up once no checkpoint progress has been seen for longer than the wait
                    // hint.
                    if (Environment.TickCount - dwStartTickCount > status.dwWaitHint)
                    {
                        break;
                    }
                }
                return status.dwCurrentState == desiredStatus;
            }
            catch (Exception ex)
            {
                logger.LogError("{EXCEPTION}", ex);
                throw;
            }
        }

        ServiceInstallState GetServiceStatus(IntPtr hService)
        {
            SERVICE_STATUS status = new SERVICE_STATUS();
            if (QueryServiceStatus(hService, status) == 0)
            {
                throw new Win32Exception("Failed to query service status.");
            }
            return status.dwCurrentState;
        }

        IntPtr OpenSCManager(ServiceManagerRights serviceManagerRights)
        {
            // Null machine and database names select the active services database on the local
            // computer.
            IntPtr scman = OpenSCManager(null, null, serviceManagerRights);
            if (scman == IntPtr.Zero)
            {
                throw new Win32Exception("Could not connect to service control manager.");
            }
            return scman;
        }

        /// <summary>
        /// Declared as a class so the marshaller passes a pointer and the native call fills the
        /// fields in place. The field order must match the native SERVICE_STATUS layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        class SERVICE_STATUS
        {
            /// <summary>
            /// This field is never read, but it must stay so that the fields after it keep their
            /// native offsets.
            /// </summary>
            int dwServiceType;
            public ServiceInstallState dwCurrentState;
            public int dwControlsAccepted;
            public int dwWin32ExitCode;
            public int dwServiceSpecificExitCode;
            public int dwCheckPoint;
            public int dwWaitHint;
        }

        struct SERVICE_DESCRIPTION
        {
            public string lpDescription;
        }


        #endregion
    }
}

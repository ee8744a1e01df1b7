/*
 * Models one Windows service for a mock of WMI's Win32_Service class, tied to the registry key
 * that holds that service's saved values. The public properties are plain data filled in from
 * outside, and the control methods never change them. Every method except Create passes name/value
 * pairs to Record, which writes each pair to that key through the injected registry manager and
 * returns 0. Create returns ModelBase.NotSupported and writes nothing.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using EvviNo.Hub.Device.Management.Models;
using VELVEREN.Win32.Utilities.RegistryManager;

namespace EvviNo.Hub.Device.Management.WinMock.Models
{
    public class Service : IService, IReportToConsole
    {
        private readonly IRegistryManager registryManager;
        private readonly RegistryKey key;

        /// <summary>
        /// The key is kept exactly as given. Nothing here opens, closes or disposes it, so the
        /// caller must keep it usable for as long as Record can still be called.
        /// </summary>
        public Service(IRegistryManager registryManager, RegistryKey key)
        {
            this.registryManager = registryManager;
            this.key = key;
        }

        public bool AcceptPause { get; set; }
        public bool AcceptStop { get; set; }
        public string Caption { get; set; }
        public uint CheckPoint { get; set; }
        public string CreationClassName { get; set; }
        public bool DelayedAutoStart { get; set; }
        public string Description { get; set; }
        public bool DesktopInteract { get; set; }
        public string DisplayName { get; set; }
        public string ErrorControl { get; set; }
        public uint ExitCode { get; set; }
        public DateTime InstallDate { get; set; }
        public string Name { get; set; }
        public string PathName { get; set; }
        public uint ProcessId { get; set; }
        public uint ServiceSpecificExitCode { get; set; }
        public string ServiceType { get; set; }
        public bool Started { get; set; }
        public string StartMode { get; set; }
        public string StartName { get; set; }
        public string State { get; set; }
        public string Status { get; set; }
        public string SystemCreationClassName { get; set; }
        public string SystemName { get; set; }
        public uint TagId { get; set; }
        public uint WaitHint { get; set; }

        /// <summary>
        /// Records the new settings under the service's key, so the next load shows them. As in
        /// WMI, a null argument leaves its setting unchanged.
        /// </summary>
        public uint Change(bool desktopInteract, string displayName, byte errorControl, string loadOrderGroup, string[] loadOrderGroupDependencies, string pathName, string[] serviceDependencies, byte serviceType, string startMode, string startName, string startPassword)
        {
            // The bool and byte arguments are boxed, so they are never null. DesktopInteract,
            // ErrorControl and ServiceType are therefore written on every call, and only the
            // string settings can be dropped. For example, with displayName and startName null and
            // pathName set, five values are written.
            var values = new (string name, object value)[] { ("DesktopInteract", desktopInteract), ("DisplayName", displayName), ("ErrorControl", errorControl), ("PathName", pathName), ("ServiceType", serviceType), ("StartMode", startMode), ("StartName", startName) };

            return Record(values.Where(v => v.value != null).ToArray());
        }

        public uint ChangeStartMode(string startMode) => Record(("StartMode", startMode));

        // Create makes another service; this model holds only its own service's key.
        public uint Create(bool desktopInteract, string displayName, byte errorControl, string loadOrderGroup, string[] loadOrderGroupDependencies, string name, string pathName, string[] serviceDependencies, byte serviceType, string startMode, string startName, string startPassword) => ModelBase.NotSupported;

        /// <summary>
        /// Delete and InterrogateService only write a marker value of true under the key. Nothing
        /// is removed.
        /// </summary>
        public uint Delete() => Record(("Delete", true));

        public uint InterrogateService() => Record(("InterrogateService", true));

        public uint PauseService() => Record(("State", "Paused"));

        public uint ResumeService() => Record(("State", "Running"));

        /// <summary>
        /// State and Started are written together so the saved pair stays consistent: Running with
        /// true here, and Stopped with false in StopService.
        /// </summary>
        public uint StartService() => Record(("State", "Running"), ("Started", true));

        public uint StopService() => Record(("State", "Stopped"), ("Started", false));

        public uint UserControlService(byte controlCode) => Record(("controlCode", controlCode));

        /// <summary>
        /// For a Name of Svc1, this yields Win32_Service.Name="Svc1", which is WMI object path
        /// form.
        /// </summary>
        public string ReportToConsole() => $"Win32_Service.Name=\"{Name}\"";

        /// <summary>
        /// Writes the values under the service's key, where the next load reads them, and
        /// reports success.
        /// </summary>
        private uint Record(params (string name, object value)[] values)
        {
            // Pairs are written in order with no rollback. If SetValue throws partway through, the
            // earlier values stay written and the exception reaches the caller instead of a return
            // code.
            foreach (var (name, value) in values)
            {
                registryManager.SetValue(key, name, value);
            }

            return 0;
        }
    }
}

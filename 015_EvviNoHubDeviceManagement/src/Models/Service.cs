/*
 * Wraps one CIM instance of a Windows service and exposes its control and configuration methods as
 * synchronous calls. The constructor only stores the instance, and the public properties are plain
 * auto-properties that nothing here fills from it. Each method opens a fresh local CIM session and
 * builds a collection of named input parameters. That collection is empty for the start, stop,
 * pause, resume, interrogate and delete calls. The method then invokes the CIM method of the same
 * name on the stored instance and unboxes the result as a uint status code. ReportToConsole prints
 * the Name property as an object-path style line.
 */
namespace EvviNo.Hub.Device.Management.Models
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Microsoft.Management.Infrastructure;
    using EvviNo.Hub.Device.Management;

    [ExcludeFromCodeCoverage]
    public partial class Service : IService, IReportToConsole
    {
        /// <summary>
        /// Every method runs against this instance rather than the property values, so changing
        /// Name or State on this object does not redirect or alter any call.
        /// </summary>
        private readonly CimInstance instance;

        /// <summary>
        /// Construction is limited to this assembly, and the argument is stored without checks.
        /// </summary>
        internal Service(CimInstance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// Setting any of these auto-properties changes only this object; none of them is read by
        /// the method calls.
        /// </summary>
        public string Caption { get; set; }

        public string Description { get; set; }

        public DateTime InstallDate { get; set; }

        public string Name { get; set; }

        public string Status { get; set; }

        public string CreationClassName { get; set; }

        public bool Started { get; set; }

        public string StartMode { get; set; }

        public string SystemCreationClassName { get; set; }

        public string SystemName { get; set; }

        public bool AcceptPause { get; set; }

        public bool AcceptStop { get; set; }

        public bool DesktopInteract { get; set; }

        public string DisplayName { get; set; }

        public string ErrorControl { get; set; }

        public uint ExitCode { get; set; }

        public string PathName { get; set; }

        public uint ServiceSpecificExitCode { get; set; }

        public string ServiceType { get; set; }

        public string StartName { get; set; }

        public string State { get; set; }

        public uint TagId { get; set; }

        public uint CheckPoint { get; set; }

        public bool DelayedAutoStart { get; set; }

        public uint ProcessId { get; set; }

        public uint WaitHint { get; set; }

        public uint StartService()
        {
            // A null computer name targets the local machine. Each call creates and disposes its
            // own session, so no connection state carries over from StartService to a later
            // StopService.
            using (var client = CimSession.Create(null))
            {
                // StartService needs no arguments, so an empty collection is passed.
                var methodParameters = new CimMethodParametersCollection
                {
                };
                // The provider's return code is unboxed from ReturnValue.Value, and the cast
                // throws InvalidCastException if the boxed value is not exactly a uint. Zero gets
                // no special handling here, so the caller has to read success or failure from the
                // returned code.
                return (uint)client.InvokeMethod(this.instance, "StartService", methodParameters).ReturnValue.Value;
            }
        }

        public uint StopService()
        {
            using (var client = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection
                {
                };
                return (uint)client.InvokeMethod(this.instance, "StopService", methodParameters).ReturnValue.Value;
            }
        }

        public uint PauseService()
        {
            using (var client = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection
                {
                };
                return (uint)client.InvokeMethod(this.instance, "PauseService", methodParameters).ReturnValue.Value;
            }
        }

        public uint ResumeService()
        {
            using (var client = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection
                {
                };
                return (uint)client.InvokeMethod(this.instance, "ResumeService", methodParameters).ReturnValue.Value;
            }
        }

        public uint InterrogateService()
        {
            using (var client = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection
                {
                };
                return (uint)client.InvokeMethod(this.instance, "InterrogateService", methodParameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// The byte is sent as CIM UInt8. All 256 possible values are passed through unchanged,
        /// with no check on which codes the service accepts.
        /// </summary>
        public uint UserControlService(byte controlCode)
        {
            using (var client = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create("ControlCode", controlCode, CimType.UInt8, CimFlags.In)
                };
                return (uint)client.InvokeMethod(this.instance, "UserControlService", methodParameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Create is invoked on the stored instance like every other method here, so a Service
        /// object must already exist before it can be called. The Name parameter it sends comes
        /// from the name argument, not from this object's Name property.
        /// </summary>
        public uint Create(bool desktopInteract, string displayName, byte errorControl, string loadOrderGroup, string[] loadOrderGroupDependencies, string name, string pathName, string[] serviceDependencies, byte serviceType, string startMode, string startName, string startPassword)
        {
            using (var client = CimSession.Create(null))
            {
                // The twelve parameters are named and typed one by one: the two dependency lists
                // go as StringArray and the two byte arguments as UInt8.
                var methodParameters = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create("DesktopInteract", desktopInteract, CimType.Boolean, CimFlags.In),
                    CimMethodParameter.Create("DisplayName", displayName, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("ErrorControl", errorControl, CimType.UInt8, CimFlags.In),
                    CimMethodParameter.Create("LoadOrderGroup", loadOrderGroup, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("LoadOrderGroupDependencies", loadOrderGroupDependencies, CimType.StringArray, CimFlags.In),
                    CimMethodParameter.Create("Name", name, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("PathName", pathName, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("ServiceDependencies", serviceDependencies, CimType.StringArray, CimFlags.In),
                    CimMethodParameter.Create("ServiceType", serviceType, CimType.UInt8, CimFlags.In),
                    CimMethodParameter.Create("StartMode", startMode, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("StartName", startName, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("StartPassword", startPassword, CimType.String, CimFlags.In)
                };
                return (uint)client.InvokeMethod(this.instance, "Create", methodParameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Change takes the same arguments as Create except name, in the same order and with the
        /// same CIM types, and sends them to Change on the wrapped instance.
        /// </summary>
        public uint Change(bool desktopInteract, string displayName, byte errorControl, string loadOrderGroup, string[] loadOrderGroupDependencies, string pathName, string[] serviceDependencies, byte serviceType, string startMode, string startName, string startPassword)
        {
            using (var client = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create("DesktopInteract", desktopInteract, CimType.Boolean, CimFlags.In),
                    CimMethodParameter.Create("DisplayName", displayName, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("ErrorControl", errorControl, CimType.UInt8, CimFlags.In),
                    CimMethodParameter.Create("LoadOrderGroup", loadOrderGroup, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("LoadOrderGroupDependencies", loadOrderGroupDependencies, CimType.StringArray, CimFlags.In),
                    CimMethodParameter.Create("PathName", pathName, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("ServiceDependencies", serviceDependencies, CimType.StringArray, CimFlags.In),
                    CimMethodParameter.Create("ServiceType", serviceType, CimType.UInt8, CimFlags.In),
                    CimMethodParameter.Create("StartMode", startMode, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("StartName", startName, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("StartPassword", startPassword, CimType.String, CimFlags.In)
                };
                return (uint)client.InvokeMethod(this.instance, "Change", methodParameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Only the StartMode string is sent, and it is passed without validation.
        /// </summary>
        public uint ChangeStartMode(string startMode)
        {
            using (var client = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create("StartMode", startMode, CimType.String, CimFlags.In)
                };
                return (uint)client.InvokeMethod(this.instance, "ChangeStartMode", methodParameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// After Delete returns, this object and its property values stay exactly as they were;
        /// nothing here clears or marks them.
        /// </summary>
        public uint Delete()
        {
            using (var client = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection
                {
                };
                return (uint)client.InvokeMethod(this.instance, "Delete", methodParameters).ReturnValue.Value;
            }
        }

        public string ReportToConsole()
        {
            // For a Name of "MySvc" this returns Win32_Service.Name="MySvc". A null Name yields
            // empty quotes.
            return $@"Win32_Service.Name=""{this.Name}""";
        }
    }
}

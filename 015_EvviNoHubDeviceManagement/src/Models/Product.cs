/*
 * Wraps one CIM instance of a Windows installer product so that its installer methods can be
 * called from managed code. The constructor keeps only the instance. The properties are plain
 * auto-properties, and nothing shown here copies values from the instance into them. Each action
 * method opens its own local CIM session, packs its arguments as named input parameters, invokes
 * the CIM method of the same name on the stored instance and returns the numeric result.
 * ReportToConsole formats three of the properties into one identifying line.
 */
namespace EvviNo.Hub.Device.Management.Models
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Microsoft.Management.Infrastructure;
    using EvviNo.Hub.Device.Management;

    [ExcludeFromCodeCoverage]
    public partial class Product : IProduct, IReportToConsole
    {
        /// <summary>
        /// Every method call targets this instance, which is fixed at construction. Editing Name,
        /// IdentifyingNumber or Version changes the report line but not which object the calls act
        /// on.
        /// </summary>
        private readonly CimInstance instance;

        /// <summary>
        /// Construction is limited to this assembly, and the argument is stored without any check.
        /// </summary>
        internal Product(CimInstance instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// The properties are independent of the wrapped instance: setting one changes only this
        /// object and is never sent with a method call.
        /// </summary>
        public ushort AssignmentType { get; set; }

        public string Caption { get; set; }

        public string Description { get; set; }

        public string ElementName { get; set; }

        public string HelpLink { get; set; }

        public string HelpTelephone { get; set; }

        public string IdentifyingNumber { get; set; }

        public string InstallDate { get; set; }

        public DateTime InstallDate2 { get; set; }

        public string InstallLocation { get; set; }

        public string InstallSource { get; set; }

        public short InstallState { get; set; }

        public string InstanceID { get; set; }

        public string Language { get; set; }

        public string LocalPackage { get; set; }

        public string Name { get; set; }

        public string PackageCache { get; set; }

        public string PackageCode { get; set; }

        public string PackageName { get; set; }

        public string ProductID { get; set; }

        public string RegCompany { get; set; }

        public string RegOwner { get; set; }

        public string SKUNumber { get; set; }

        public string Transforms { get; set; }

        public string URLInfoAbout { get; set; }

        public string URLUpdateInfo { get; set; }

        public string Vendor { get; set; }

        public string Version { get; set; }

        public uint WarrantyDuration { get; set; }

        public DateTime WarrantyStartDate { get; set; }

        public uint WordCount { get; set; }

        public uint Admin(string options, string packageLocation, string targetLocation)
        {
            // A null computer name makes the session target the local machine. The using block
            // disposes the session when the call returns, so no session outlives a single method
            // call.
            using (var client = CimSession.Create(null))
            {
                // The CIM method receives its arguments by these names, and each CimType is chosen
                // to match the C# value passed, here String for all three.
                var methodParameters = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create("Options", options, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("PackageLocation", packageLocation, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("TargetLocation", targetLocation, CimType.String, CimFlags.In)
                };
                // ReturnValue.Value is an object, and the (uint) cast unboxes it. The cast
                // succeeds only when the boxed value is exactly a uint; any other boxed numeric
                // type throws InvalidCastException rather than converting.
                return (uint)client.InvokeMethod(this.instance, "Admin", methodParameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// This follows the same pattern as Admin, with AllUsers sent as a CIM Boolean ahead of the
        /// two strings.
        /// </summary>
        public uint Advertise(bool allUsers, string options, string packageLocation)
        {
            using (var client = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create("AllUsers", allUsers, CimType.Boolean, CimFlags.In),
                    CimMethodParameter.Create("Options", options, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("PackageLocation", packageLocation, CimType.String, CimFlags.In)
                };
                return (uint)client.InvokeMethod(this.instance, "Advertise", methodParameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Both ushort arguments go out as CIM UInt16, matching their C# type, and are passed
        /// through without range checks.
        /// </summary>
        public uint Configure(ushort installLevel, ushort installState, string options)
        {
            using (var client = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create("InstallLevel", installLevel, CimType.UInt16, CimFlags.In),
                    CimMethodParameter.Create("InstallState", installState, CimType.UInt16, CimFlags.In),
                    CimMethodParameter.Create("Options", options, CimType.String, CimFlags.In)
                };
                return (uint)client.InvokeMethod(this.instance, "Configure", methodParameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// The parameter set is identical to Advertise's; only the method name string passed to
        /// InvokeMethod differs.
        /// </summary>
        public uint Install(bool allUsers, string options, string packageLocation)
        {
            using (var client = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create("AllUsers", allUsers, CimType.Boolean, CimFlags.In),
                    CimMethodParameter.Create("Options", options, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("PackageLocation", packageLocation, CimType.String, CimFlags.In)
                };
                return (uint)client.InvokeMethod(this.instance, "Install", methodParameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// The single ushort is sent as CIM UInt16 and is not validated here.
        /// </summary>
        public uint Reinstall(ushort reinstallMode)
        {
            using (var client = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create("ReinstallMode", reinstallMode, CimType.UInt16, CimFlags.In)
                };
                return (uint)client.InvokeMethod(this.instance, "Reinstall", methodParameters).ReturnValue.Value;
            }
        }

        public uint Uninstall()
        {
            using (var client = CimSession.Create(null))
            {
                // Uninstall takes no arguments, so an empty collection is passed.
                var methodParameters = new CimMethodParametersCollection
                {
                };
                return (uint)client.InvokeMethod(this.instance, "Uninstall", methodParameters).ReturnValue.Value;
            }
        }

        /// <summary>
        /// Only Options and PackageLocation are sent; unlike Install and Advertise, there is no
        /// AllUsers flag.
        /// </summary>
        public uint Upgrade(string options, string packageLocation)
        {
            using (var client = CimSession.Create(null))
            {
                var methodParameters = new CimMethodParametersCollection
                {
                    CimMethodParameter.Create("Options", options, CimType.String, CimFlags.In),
                    CimMethodParameter.Create("PackageLocation", packageLocation, CimType.String, CimFlags.In)
                };
                return (uint)client.InvokeMethod(this.instance, "Upgrade", methodParameters).ReturnValue.Value;
            }
        }

        public string ReportToConsole()
        {
            // In the verbatim interpolated string each doubled quote produces one quote mark,
            // which gives an object-path style line. For IdentifyingNumber "{A1}", Name "Tool" and
            // Version "2.0" the result is
            // Win32_Product.IdentifyingNumber="{A1}",Name="Tool",Version="2.0". A null property
            // appears as nothing between its quotes.
            return $@"Win32_Product.IdentifyingNumber=""{this.IdentifyingNumber}"",Name=""{this.Name}"",Version=""{this.Version}""";
        }
    }
}

/*
 * Wraps one CIM disk partition instance: it holds partition details as settable properties, finds
 * the logical disks associated with the partition, and calls the partition's Reset and
 * SetPowerState methods. Each query or method call opens its own local CimSession and disposes it
 * before returning, so no session is shared between calls. The stored CimInstance is the target of
 * every session call, and AssociatedLogicalDisks stays null until LoadAssociatedLogicalDisks runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Management.Infrastructure;

namespace EvviNo.Hub.Device.Management.Models
{
    [ExcludeFromCodeCoverage]
    public class DiskPartition : IDiskPartition, IReportToConsole
    {
        private readonly CimInstance cimInstance;

        /// <summary>
        /// Internal, so only this assembly creates partitions; the constructor copies no property
        /// values out of the instance.
        /// </summary>
        internal DiskPartition(CimInstance cimInstance) => this.cimInstance = cimInstance;

        #region IDiskPartition

        public ushort Access { get; set; }
        /// <summary>
        /// Only LoadAssociatedLogicalDisks assigns this, with a newly built list on each call.
        /// </summary>
        public ICollection<ILogicalDisk> AssociatedLogicalDisks { get; private set; }
        public ushort Availability { get; set; }
        public ulong BlockSize { get; set; }
        public bool Bootable { get; set; }
        public bool BootPartition { get; set; }
        public string Caption { get; set; }
        public uint ConfigManagerErrorCode { get; set; }
        public bool ConfigManagerUserConfig { get; set; }
        public string CreationClassName { get; set; }
        public string Description { get; set; }
        public string DeviceID { get; set; }
        public uint DiskIndex { get; set; }
        public bool ErrorCleared { get; set; }
        public string ErrorDescription { get; set; }
        public string ErrorMethodology { get; set; }
        public uint HiddenSectors { get; set; }
        public uint Index { get; set; }
        public DateTime InstallDate { get; set; }
        public uint LastErrorCode { get; set; }
        public string Name { get; set; }
        public ulong NumberOfBlocks { get; set; }
        public string PNPDeviceID { get; set; }
        public ushort[] PowerManagementCapabilities { get; set; }
        public bool PowerManagementSupported { get; set; }
        public bool PrimaryPartition { get; set; }
        public string Purpose { get; set; }
        public bool RewritePartition { get; set; }
        public ulong Size { get; set; }
        public ulong StartingOffset { get; set; }
        public string Status { get; set; }
        public ushort StatusInfo { get; set; }
        public string SystemCreationClassName { get; set; }
        public string SystemName { get; set; }
        public string Type { get; set; }

        public ICollection<ILogicalDisk> GetLogicalDisks()
        {
            var logicalDisks = new List<ILogicalDisk>();

            // A null computer name gives a session on the local machine; the foreach consumes all
            // results inside the using block, before the session is disposed.
            using (var session = CimSession.Create(null))
            {
                // Follows the Win32_LogicalDiskToPartition association from this partition in
                // root\CIMV2; when nothing is associated the method returns an empty list, not
                // null.
                foreach (var cit in session.EnumerateAssociatedInstances("root\\CIMV2", this.cimInstance, "Win32_LogicalDiskToPartition", "Win32_LogicalDisk ", null, null))
                {
                    var disk = new LogicalDisk(cit);
                    // Each associated instance is wrapped in a LogicalDisk, and the value
                    // LoadProperties returns for it is what gets stored.
                    logicalDisks.Add(cit.LoadProperties<ILogicalDisk>(disk));
                }
            }

            return logicalDisks;
        }

        /// <summary>
        /// Queries again on every call and replaces any earlier collection.
        /// </summary>
        public void LoadAssociatedLogicalDisks() => this.AssociatedLogicalDisks = this.GetLogicalDisks();

        #endregion IDiskPartition

        #region IReportToConsole

        /// <summary>
        /// Returns Name, which is null until a caller sets it.
        /// </summary>
        public string ReportToConsole() => this.Name;

        #endregion

        #region Instance Methods

        public uint Reset()
        {
            using (CimSession session = CimSession.Create(null))
            {
                var methodParamCollection = new CimMethodParametersCollection();

                // Reset takes no arguments, so an empty parameter collection is passed.
                var result = session.InvokeMethod(this.cimInstance, "Reset", methodParamCollection);

                // ReturnValue.Value is an object, and unboxing it to uint throws
                // InvalidCastException if the method returned any other type.
                return ((uint)result.ReturnValue.Value);
            }
        }

        public uint SetPowerState(ushort powerState, DateTime time)
        {
            using (var session = CimSession.Create(null))
            {
                var methodParamCollection = new CimMethodParametersCollection();

                // Both arguments are input-only, with CIM types UInt16 and DateTime that match the
                // C# types ushort and DateTime.
                methodParamCollection.Add(CimMethodParameter.Create("PowerState", powerState, Microsoft.Management.Infrastructure.CimType.UInt16, Microsoft.Management.Infrastructure.CimFlags.In));
                methodParamCollection.Add(CimMethodParameter.Create("Time", time, Microsoft.Management.Infrastructure.CimType.DateTime, Microsoft.Management.Infrastructure.CimFlags.In));

                var result = session.InvokeMethod(this.cimInstance, "SetPowerState", methodParamCollection);

                // Passes back the method's numeric status code unchanged, and unboxes it the same
                // way as Reset does.
                return ((uint)result.ReturnValue.Value);
            }
        }

        #endregion Instance Methods
    }
}

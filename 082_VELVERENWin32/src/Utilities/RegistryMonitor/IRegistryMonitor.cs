using System;
using System.IO;

namespace VELVEREN.Win32.Utilities.RegistryMonitor
{
    // ReSharper disable once InconsistentNaming
    // ReSharper disable once InheritdocConsiderUsage
    /// <inheritdoc />
    /// <summary>
    /// IRegistryMonitor interface should be implemented to monitor the change of a specified Windows registry hive.
    /// </summary>
    /// <remarks>
    /// The <see cref="T:VELVEREN.Win32.Utilities.RegistryMonitor.IRegistryMonitor" /> type exposes the following members.
    /// </remarks>
    public interface IRegistryMonitor : IDisposable
    {
        /// <summary>
        /// Occurs when a value in the specified registry key has been changed.
        /// </summary>
        event EventHandler RegistryChanged;

        /// <summary>
        /// Occurs when an item cannot be read from the registry.
        /// </summary>
        event ErrorEventHandler Error;

        /// <summary>
        /// Gets or sets the sub name of the registry key to monitor.
        /// </summary>
        string RegistrySubName { get; set; }
        
        /// <summary>
        /// Starts the monitoring.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the monitoring.
        /// </summary>
        void Stop();
    }

    ///<summary>
    /// Specifies changes to watch for in a registry key. This value can be a combination of one or more <see cref="RegChangeNotifyFilter"/> values.
    ///</summary>
    [Flags]
    // ReSharper disable once InconsistentNaming
    public enum RegChangeNotifyFilter
    {
        /// <summary>
        /// Notify the caller if a subkey is added or deleted.
        /// </summary>
        Key = 1,
            
        /// <summary>
        /// Notify the caller of changes to the attributes of the key,such as the security descriptor information.
        /// </summary>
        Attribute = 2,
            
        /// <summary>
        /// Notify the caller of changes to a value of the key. This can include adding or deleting a value, or changing an existing value.
        /// </summary>
        Value  = 4,
        
        /// <summary>
        /// Notify the caller of changes to the security descriptor of the key.
        /// </summary>
        Security = 8
    }
}

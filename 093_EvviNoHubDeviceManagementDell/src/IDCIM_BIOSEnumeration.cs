/*
 * Declares the settable properties that DCIM_BIOSEnumeration implements, so callers can handle a
 * record without depending on that concrete class.
 */
namespace EvviNo.Hub.Device.Management.Dell
{
    public interface IDCIM_BIOSEnumeration
    {
        string InstanceID { get; set; }
        string AttributeName { get; set; }
        string AttributeDisplayName { get; set; }
        string GroupID { get; set; }
        string GroupDisplayName { get; set; }
        string[] CurrentValue { get; set; }
        string[] PendingValue { get; set; }
        /// <summary>
        /// Being ushort, DisplayOrder ranges from 0 to 65535 and cannot be negative.
        /// </summary>
        ushort DisplayOrder { get; set; }
        string Dependency { get; set; }
        string[] PossibleValues { get; set; }
        string[] PossibleValuesDescription { get; set; }
    }
}

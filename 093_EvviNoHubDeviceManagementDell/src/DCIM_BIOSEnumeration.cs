/*
 * Holds one record as auto-implemented properties with no logic of its own, so code working
 * through IDCIM_BIOSEnumeration can fill and read it freely.
 */
namespace EvviNo.Hub.Device.Management.Dell
{
    public class DCIM_BIOSEnumeration : IDCIM_BIOSEnumeration
    {
        public string InstanceID { get; set; }
        public string AttributeName { get; set; }
        public string AttributeDisplayName { get; set; }
        public string GroupID { get; set; }
        public string GroupDisplayName { get; set; }
        /// <summary>
        /// Each array property stays null until assigned, and nothing here checks CurrentValue
        /// against PossibleValues.
        /// </summary>
        public string[] CurrentValue { get; set; }
        public string[] PendingValue { get; set; }
        public ushort DisplayOrder { get; set; }
        public string Dependency { get; set; }
        public string[] PossibleValues { get; set; }
        public string[] PossibleValuesDescription { get; set; }
    }
}

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// The Ownership Types between Company and Employee
    /// </summary>
    public enum DeviceOwnershipType
    {
        /// <summary>
        /// Any not defined ownership
        /// </summary>
        Any,
        /// <summary>
        /// Ownership set to Company, Only company admin has full control over this device
        /// </summary>
        CorporateDedicated,
        /// <summary>
        /// Ownership set to Employee, Only employee has full control over this device, Company admin cannot control this device.
        /// </summary>
        EmployeeOwned,
        /// <summary>
        /// Ownership set to Company, Corporate Admin has control over this device but also gives control to users to configure some settings on the device.
        /// </summary>
        CorporateShared,
        /// <summary>
        /// Ownership set to Unknown. Capablity/Workflow if required should ignore this device.
        /// </summary>
        Unknown
    }
}

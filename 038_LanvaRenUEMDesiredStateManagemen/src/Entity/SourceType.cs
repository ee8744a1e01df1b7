namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Values of <see cref="Source.Type"/> for sources that DSM itself adds.
    /// </summary>
    public static class SourceType
    {
        public const string Entitlement = "Entitlement";
        public const string ProductProvisioningSubResource = "ProductProvisioningSubResource";
    }
}

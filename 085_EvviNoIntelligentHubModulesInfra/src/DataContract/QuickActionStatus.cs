namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// The state of a quick action run on a device, as the name of a <see cref="QuickActionStatusType"/>.
    /// </summary>
    public class QuickActionStatus
    {
        public string Status { get; set; }
    }

    public enum QuickActionStatusType
    {
        PROCESSING
    }
}

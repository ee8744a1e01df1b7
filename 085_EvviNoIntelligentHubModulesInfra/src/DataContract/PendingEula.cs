namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    /// <summary>
    /// The EULA an entitlement still waits on; binds by name to the "pendingEULA" object.
    /// </summary>
    public class PendingEula
    {
        public string eulaUUID { get; set; }
    }
}

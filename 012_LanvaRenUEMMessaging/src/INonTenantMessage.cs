namespace LanvaRen.UEM.Messaging {
    /// <summary>
    /// A message which does not belong to a tenant (no <see cref="IMessage.TenantUuid"/>).
    /// </summary>
    public interface INonTenantMessage : IMessageBase {
    }
}

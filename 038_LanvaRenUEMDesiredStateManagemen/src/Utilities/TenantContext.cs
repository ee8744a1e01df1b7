using System;
using System.Threading;

namespace LanvaRen.UEM.DesiredStateManagement.Utilities
{
    /// <summary>
    /// The tenant the current asynchronous flow works for; null until a host sets it.
    /// </summary>
    public sealed class TenantContext
    {
        private static readonly AsyncLocal<TenantContext> context = new AsyncLocal<TenantContext>();

        public TenantContext(Guid tenantUuid)
        {
            TenantUuid = tenantUuid;
        }

        public static TenantContext Current
        {
            get => context.Value;
            set => context.Value = value;
        }

        public Guid TenantUuid { get; }
    }
}

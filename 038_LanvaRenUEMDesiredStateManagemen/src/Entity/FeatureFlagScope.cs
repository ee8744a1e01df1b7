namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Scope of a feature flag fetch request. Determines which resolution layers the resolver
    /// queries and the order in which their results take precedence.
    /// </summary>
    public enum FeatureFlagScope
    {
        /// <summary>
        /// Per-tenant fetch. Resolution order: serve resolver -> ff provider ->
        /// tenant override -> tenant merge -> global fallback. This is the historically
        /// default behavior and remains the default for all existing call sites.
        /// </summary>
        Tenant = 0,

        /// <summary>
        /// Tenant-agnostic fetch. Resolution order: serve resolver -> ff provider ->
        /// bundled defaults only (no tenant or global overrides). Intended for use by
        /// callers such as server-host that need to read flag values and emit metrics
        /// without a per-tenant context, and must not throw in that case.
        /// </summary>
        Global = 1,
    }
}

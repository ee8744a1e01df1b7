/*
 * Groups six integer timeout settings, one per outbound service, each zero unless configured; the
 * class is excluded from code coverage measurement.
 */
using System.Diagnostics.CodeAnalysis;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Configuration
{
    [ExcludeFromCodeCoverage]
    public class OutboundTimeoutConfiguration
    {
        public int UemApiTimeout { get; set; }
        public int ConfigApiTimeout { get; set; }
        public int DeviceStateTimeout { get; set; }
        public int EntitlementServiceTimeout { get; set; }
        public int DeviceSamplingTimeout { get; set; }
        public int UserManagementServiceApiTimeout { get; set; }
    }
}

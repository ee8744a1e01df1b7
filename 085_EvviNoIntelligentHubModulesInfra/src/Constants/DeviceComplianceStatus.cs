/*
 * A single PascalCase compliance status string, NotAvailable, equal to its member name.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;

public static class DeviceComplianceStatus
{
    public const string NotAvailable = "NotAvailable";
}

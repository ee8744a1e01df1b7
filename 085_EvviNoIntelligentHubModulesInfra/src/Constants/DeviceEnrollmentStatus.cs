/*
 * Enrollment status strings, each identical to its PascalCase member name. They cover two
 * wipe-pending states, two unenrolled variants, catalog-only, enrolled and pending-agent.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;

public static class DeviceEnrollmentStatus
{
    public const string EnterpriseWipePending = "EnterpriseWipePending";
    public const string Unenrolled = "Unenrolled";
    public const string DeviceWipePending = "DeviceWipePending";
    public const string UnenrolledByFeedbackService = "UnenrolledByFeedbackService";
    public const string AppCatalogOnly = "AppCatalogOnly";
    public const string Enrolled = "Enrolled";
    public const string PendingAgent = "PendingAgent";
}

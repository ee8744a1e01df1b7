/*
 * Defines the sort orders, queryable fields and match modes used for sorting and filtering in
 * EventLogQuery.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.EventLog.Client.Request
{
    public enum SortOrder
    {
        Asc,
        Desc
    }

    /// <summary>
    /// These values serve both as the keys of SortBy and as the term keys inside filters.
    /// </summary>
    public enum EventLogField
    {
        CreatedAt,
        EventLogUUID,
        CorrelationId,
        OrganizationGroupUUID,
        ParentOrganizationGroupUUID,
        EventSeverity,
        EventModule,
        EventCategoryGroup,
        EventGroupType,
        EventDirection,
        EventAction,
        EventSubAction,
        EventNotes,
        EnrollmentUserUUID,
        EnrollmentUserName,
        DeviceUUID,
        DeviceFriendlyName,
        AdminUserUUID,
        AdminUserName,
        EventAttributeName,
        OldValue,
        NewValue,
        EventSeverityNumeric,
        ApplicationGroup,
        ImpersonatingActor
    }

    /// <summary>
    /// Equals is the default of the single-term Filter.Add overload in EventLogQueryBuilder.
    /// </summary>
    public enum SearchCriteria
    {
        Equals,
        Like,
        AtLeast //for number
    }
}

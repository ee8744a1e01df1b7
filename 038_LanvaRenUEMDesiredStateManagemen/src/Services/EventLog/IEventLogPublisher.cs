/*
 * Declares asynchronous posting of a batch of schema-registry EventLog entries, scoped by
 * organization group identifiers and a tenant UUID.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;

namespace LanvaRen.UEM.DesiredStateManagement.Services.EventLog
{
    public interface IEventLogPublisher
    {
        Task PostEventsAsync(
            OrganizationGroupIdentifiers ogUuids,
            Guid tenantUuid,
            List<LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog> logEvents,
            CancellationToken cancellationToken);
    }
}

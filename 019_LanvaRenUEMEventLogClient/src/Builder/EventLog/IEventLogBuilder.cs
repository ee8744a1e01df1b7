/*
 * Defines a staged fluent interface for assembling an event log record. Each stage returns the
 * interface for the next one, so a caller must set up the record, then the correlation id,
 * organization, actor, device, enrollment user and changed attributes, in that order, before Build
 * becomes reachable. The optional stages offer a Skip method that moves on without setting
 * anything. One class can implement all stages and return itself from each.
 */
using System;
using System.Collections.Generic;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;

namespace LanvaRen.UEM.EventLog.Client.Builder.EventLog
{
    public interface IEventLogBuilder
    {
        ICorrelationIdBuilder InitializeWith(Guid uuid,
            DateTimeOffset createdAt,
            SchemaRegistry.V1.EventLogNs.Event @event,
            string source = null
            );
    }

    public interface ICorrelationIdBuilder
    {
        IOrganizationBuilder WithCorrelationId(Guid correlationId);
    }

    public interface IOrganizationBuilder
    {
        IActorBuilder WithOrganizationDetails(Guid tenantUuid, Guid organizationGroupUuid, List<Guid> parentUuids);
    }

    public interface IActorBuilder
    {
        IDeviceBuilder WithSystemActor();
        IDeviceBuilder WithActor(Guid adminUuid, string adminUserId, string adminUserName);

        IDeviceBuilder WithActor(Guid adminUuid, string adminUserId, string adminUserName,
            string impersonatingActor);

    }

    public interface IDeviceBuilder
    {
        IEnrollmentUserBuilder WithDeviceContext(Guid deviceUuid, string deviceFriendlyName);
        IEnrollmentUserBuilder SkipDeviceBuilder();
    }

    public interface IEnrollmentUserBuilder
    {
        IAttributesChangedBuilder WithEnrollmentUserContext(
            Guid enrollmentUserUuid, string userName, string userFullName);

        IAttributesChangedBuilder SkipEnrollmentUser();
    }

    public interface IAttributesChangedBuilder
    {
        /// <summary>
        /// Both ways out of this stage end the chain at IBuild, whose Build returns the assembled
        /// event log.
        /// </summary>
        IBuild<SchemaRegistry.V1.Uem.EventLog> WithAttributesChanged(List<AttributeChanged> attributesChanged);
        IBuild<SchemaRegistry.V1.Uem.EventLog> SkipAttributesChanged();
    }
}

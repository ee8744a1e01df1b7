/*
 * Implements all stages of the staged event log interface in one object. InitializeWith creates
 * the EventLog record in a private field. Each later stage checks its arguments, where it takes
 * any, writes into that same record and returns this instance typed as the next stage. Build hands
 * the record back. InitializeWith must run first, because the other stages write into the record
 * it creates. Calling InitializeWith again replaces the record, so one initialization yields one
 * event log.
 */
using System;
using System.Collections.Generic;
using LanvaRen.UEM.EventLog.Client.Builder.EventLog;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;

namespace LanvaRen.UEM.EventLog.Client.Builder
{
    public class EventLogBuilder : IEventLogBuilder, ICorrelationIdBuilder, IOrganizationBuilder, IActorBuilder,
        IDeviceBuilder, IEnrollmentUserBuilder, IAttributesChangedBuilder, IBuild<SchemaRegistry.V1.Uem.EventLog>
    {
        /// <summary>
        /// Used as the impersonating actor whenever no usable one is given, and always for the
        /// system actor.
        /// </summary>
        private const string Admin = "Admin";
        /// <summary>
        /// The record being assembled. It is null until InitializeWith runs, and Build returns it
        /// as it stands, without checking which stages ran.
        /// </summary>
        private SchemaRegistry.V1.Uem.EventLog eventLog;

        public SchemaRegistry.V1.Uem.EventLog Build()
        {
            return eventLog;
        }

        /// <summary>
        /// Rejects an empty uuid, the minimum or maximum DateTimeOffset value and a null event,
        /// then starts a fresh record, discarding any earlier one.
        /// </summary>
        public ICorrelationIdBuilder InitializeWith(Guid uuid, DateTimeOffset createdAt,
            SchemaRegistry.V1.EventLogNs.Event @event, string source = null)
        {
            if (uuid == Guid.Empty)
            {
                throw new ArgumentException("invalid uuid", nameof(uuid));
            }

            if (createdAt == DateTimeOffset.MinValue || createdAt == DateTimeOffset.MaxValue)
            {
                throw new ArgumentException("invalid createdAt", nameof(createdAt));
            }

            if (@event == null)
            {
                throw new ArgumentNullException(nameof(@event));
            }

            this.eventLog = new SchemaRegistry.V1.Uem.EventLog
            {
                Uuid = uuid,
                CreatedAt = createdAt,
                Event = @event
            };

            // The event context is only created when a source is given: a null source leaves it
            // unset, while an empty string still produces a "source" entry.
            if (source != null)
            {
                this.eventLog.EventContext = new Dictionary<string, string>
                {
                    { "source", source },
                };
            }

            return this;
        }

        public IOrganizationBuilder WithCorrelationId(Guid correlationId)
        {
            if (correlationId == Guid.Empty)
            {
                throw new ArgumentException("invalid correlationId", nameof(correlationId));
            }

            this.eventLog.SetCorrelationId(correlationId);

            return this;
        }

        public IActorBuilder WithOrganizationDetails(Guid tenantUuid, Guid organizationGroupUuid,
            List<Guid> parentUuids)
        {
            if (tenantUuid == Guid.Empty)
            {
                throw new ArgumentException("invalid tenant Uuid", nameof(tenantUuid));
            }

            if (organizationGroupUuid == Guid.Empty)
            {
                throw new ArgumentException("invalid organization group uuid", nameof(organizationGroupUuid));
            }

            // At least one parent organization group uuid is required, so an empty list fails the
            // same way as null.
            if (parentUuids == null || parentUuids.Count == 0)
            {
                throw new ArgumentException("invalid parent Uuids", nameof(parentUuids));
            }

            this.eventLog.TenantUuid = tenantUuid;
            this.eventLog.OrganizationGroup = new EventLogOrganizationGroup
            {
                ParentOrganizationGroupUuids = parentUuids,
                Uuid = organizationGroupUuid
            };
            return this;
        }

        /// <summary>
        /// Passes the Admin constant as the impersonating actor, so this overload gives the same
        /// result as passing a blank impersonating actor.
        /// </summary>
        public IDeviceBuilder WithActor(Guid adminUuid, string adminUserId, string adminUserName)
        {
            return this.WithActor(adminUuid, adminUserId, adminUserName, Admin);
        }

        public IDeviceBuilder WithActor(Guid adminUuid, string adminUserId, string adminUserName,
            string impersonatingActor)
        {
            if (adminUuid == Guid.Empty)
            {
                throw new ArgumentException("invalid admin uuid", nameof(adminUuid));
            }

            // Fails only when both the id and the name are null or empty; either one alone is
            // enough. Example: id "u1" with a null name passes, and no user name is set further
            // down.
            if (string.IsNullOrEmpty(adminUserId) && string.IsNullOrEmpty(adminUserName))
            {
                throw new ArgumentException("invalid admin user adminUserId or adminUserName");
            }

            this.eventLog.ActorType = ActorTypes.USER;
            // The user id is passed on even when it is empty, as long as the name made the check
            // above pass.
            this.eventLog.SetActorUserId(adminUserId);
            this.eventLog.SetActorIdentifier(adminUuid);
            // A null or whitespace-only value falls back to Admin, so a user actor built here
            // always gets an impersonating actor.
            if (!string.IsNullOrWhiteSpace(impersonatingActor))
            {
                this.eventLog.SetImpersonatingActor(impersonatingActor);
            }
            else
            {
                this.eventLog.SetImpersonatingActor(Admin);
            }

            if (!string.IsNullOrEmpty(adminUserName))
            {
                this.eventLog.SetActorUserName(adminUserName);
            }

            return this;
        }

        /// <summary>
        /// Sets only the actor type and the Admin impersonating actor; no user id, identifier or
        /// name is recorded.
        /// </summary>
        public IDeviceBuilder WithSystemActor()
        {
            this.eventLog.ActorType = ActorTypes.SYSTEM;
            this.eventLog.SetImpersonatingActor(Admin);
            return this;
        }

        public IEnrollmentUserBuilder WithDeviceContext(Guid deviceUuid, string deviceFriendlyName)
        {
            if (deviceUuid == Guid.Empty)
            {
                throw new ArgumentException("invalid device Uuid", nameof(deviceUuid));
            }

            this.eventLog.SetDeviceUuid(deviceUuid);
            // The friendly name is optional and is only set when it is non-empty.
            if (!string.IsNullOrEmpty(deviceFriendlyName))
            {
                this.eventLog.SetDeviceFriendlyName(deviceFriendlyName);
            }

            return this;
        }

        /// <summary>
        /// Returns the builder unchanged, so the device fields stay unset.
        /// </summary>
        public IEnrollmentUserBuilder SkipDeviceBuilder()
        {
            return this;
        }

        public IAttributesChangedBuilder WithEnrollmentUserContext(Guid enrollmentUserUuid, string userName,
            string userFullName)
        {
            if (enrollmentUserUuid == Guid.Empty)
            {
                throw new ArgumentException("invalid enrollment user Uuid", nameof(enrollmentUserUuid));
            }

            this.eventLog.SetEnrollmentUserUuid(enrollmentUserUuid);

            // The user name and full name are each optional and are only set when non-empty.
            if (!string.IsNullOrEmpty(userName))
            {
                this.eventLog.SetEnrollmentUserName(userName);
            }

            if (!string.IsNullOrEmpty(userFullName))
            {
                this.eventLog.SetEnrollmentUserFullName(userFullName);
            }

            return this;
        }

        public IAttributesChangedBuilder SkipEnrollmentUser()
        {
            return this;
        }

        public IBuild<SchemaRegistry.V1.Uem.EventLog> WithAttributesChanged(List<AttributeChanged> attributesChanged)
        {
            // An empty list is rejected just like null, so callers with no changes must use
            // SkipAttributesChanged instead.
            if (attributesChanged == null || attributesChanged.Count == 0)
            {
                throw new ArgumentException("invalid attributes Changed", nameof(attributesChanged));
            }

            this.eventLog.AttributesChanged = attributesChanged;
            return this;
        }

        public IBuild<SchemaRegistry.V1.Uem.EventLog> SkipAttributesChanged()
        {
            return this;
        }
    }
}

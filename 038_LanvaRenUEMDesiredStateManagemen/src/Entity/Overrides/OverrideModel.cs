/*
 * In-memory override whose resource id comes either from a directly set Guid or from a
 * RESOURCE_UUID ResourceIdentifier. It also carries a rule for when feedback is sent.
 */
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.Overrides
{
    public class OverrideModel
    {
        private Guid resourceUuid;

        public Guid UserUuid { get; set; }

        public Guid DeviceUuid { get; set; }

        /// <summary>
        /// The getter resolves in order: a non-empty stored Guid wins; otherwise a RESOURCE_UUID
        /// identifier whose Value parses as a Guid; otherwise Guid.Empty. Example: with no Guid
        /// set, the identifier {RESOURCE_UUID, "not-a-guid"} gives Guid.Empty.
        /// </summary>
        public Guid ResourceUuid
        {
            get
            {
                if (this.resourceUuid != Guid.Empty)
                {
                    return this.resourceUuid;
                }
                
                if (this.ResourceIdentifier is { Type: ResourceIdentifierType.RESOURCE_UUID })
                {
                    if (Guid.TryParse(this.ResourceIdentifier?.Value, out var parsedResourceUuid))
                    {
                        return parsedResourceUuid;
                    }
                }
                return Guid.Empty;
            }

            // Setting Guid.Empty does not turn off the identifier fallback, so the getter may
            // still return a parsed id.
            set
            {
                this.resourceUuid = value;
            }
        }

        public ResourceType ResourceType { get; set; }

        public string ActionType { get; set; }

        public string Target { get; set; }

        public Source Source { get; set; }

        public ResourcePolicy Policy { get; set; }

        public OverrideStatus? Status { get; set; }

        public IDictionary<string, string> MetaData { get; set; }

        public OverrideType OverrideType { get; set; }

        public string Version { get; set; }

        public DateTime? CreatedTime { get; set; }

        public DateTime? LastModifiedTime { get; set; }

        public ResourceIdentifier ResourceIdentifier { get; set; }
        
        public Guid TenantUuid { get; set; }

        /// <summary>
        /// Returns true for every override type except ONETIME_PERSISTABLE. That type sends only
        /// while Status is PENDING, so a null or any other Status gives false.
        /// </summary>
        public bool ShouldSendFeedbackForOverride()
        {
            if (this. OverrideType == Overrides.OverrideType.ONETIME_PERSISTABLE)
            {
                return OverrideType == Overrides.OverrideType.ONETIME_PERSISTABLE && Status == OverrideStatus.PENDING;
            }

            return true;
        }
    }
}

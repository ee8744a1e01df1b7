/*
 * Record of one baseline that combines its catalog data (name, version, root location group, blob
 * location and hash) with apply-state flags and timestamps. No JSON attributes are declared, so
 * any serialization uses the property names as written.
 */
using Core.Model;
using System;
using System.Collections.Generic;

namespace VELVEREN.Win32.BaselineGPO.Model
{
    public class PayloadResult
    {
        public Guid BaselineUuid { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string TemplateName { get; set; }

        public int Version { get; set; }

        public Guid RootLocationGroupUUID { get; set; }

        public string RootLocationGroupName { get; set; }

        public int AssignmentCount { get; set; }

        public Guid? ExternalGuid { get; set; }

        /// <summary>
        /// Both policy flags start as true, so a record built without metadata reads as having
        /// machine and user policies until a caller sets them to false.
        /// </summary>
        public bool HasMachinePolicies { get; set; } = true;
        public bool HasUserPolicies { get; set; } = true;
        public IdValue Id { get; set; }

        public bool IsActive { get; set; }

        /// <summary>
        /// A Uri here but a string in BaselineMetadata, so copying between the two needs a
        /// conversion.
        /// </summary>
        public Uri BlobUri { get; set; }

        public BaselineTemplateType BaselineTemplateType { get; set; }

        public bool IsDeleted { get; set; }

        public bool HasPrerequisiteError { get; set; }

        public List<Metadata> MetadataCollection { get; set; }

        public bool BaselineAppliedStatus { get; set; }

        public bool ReapplyStatus { get; set; }

        public bool IsAdmxMachinePoliciesApplied { get; set; }

        public bool IsAdmxUserPoliciesApplied { get; set; }

        public HashAlgorithm BlobHashAlgorithm { get; set; }

        public string BlobHash { get; set; }

        public Status Status { get; set; }

        public DateTime? LastAppliedDate { get; set; }

        public DateTime? CreatedOn { get; set; }
    }
}

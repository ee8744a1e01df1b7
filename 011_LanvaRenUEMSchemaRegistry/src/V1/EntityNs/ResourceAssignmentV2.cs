using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
    /// <summary>
    /// Resource assignment configuration with smart group and AssignmentExpression-based
    /// inclusion/exclusion. Inclusion fields are mutually exclusive; same for
    /// exclusion fields.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContract(Name = "EntityResourceAssignmentV2", UseProtoMembersOnly = true, Origin = "entity_ns.resource_assignment_v2.proto"), Alias("entity_ns.resource_assignment_v2", SchemaUri="avro://entity_ns/resource_assignment_v2")]
    public sealed class ResourceAssignmentV2 : IEquatable<ResourceAssignmentV2>, ICommonEntity, IEntity, IValidatable, IValidatableInternal
    {
        static ResourceAssignmentV2()
        {
            Validator.ComplexRuleFor<ResourceAssignmentV2>(assignment =>
            {
                var inclSmartGroups = assignment.IncludedSmartGroupUuids?.Count > 0;
                var inclExpr = !string.IsNullOrWhiteSpace(assignment.IncludedAssignmentExpression);
                var exclSmartGroups = assignment.ExcludedSmartGroupUuids?.Count > 0;
                var exclExpr = !string.IsNullOrWhiteSpace(assignment.ExcludedAssignmentExpression);
                if (inclSmartGroups && inclExpr)
                {
                    return new[] { "Only one of included_smart_group_uuids or included_assignment_expression should be set." };
                }
                if (exclSmartGroups && exclExpr)
                {
                    return new[] { "Only one of excluded_smart_group_uuids or excluded_assignment_expression should be set." };
                }
                return Array.Empty<string>();
            });
        }


        private System.Collections.Generic.IList<System.Guid> _IncludedSmartGroupUuidsField;
        private System.Collections.Generic.IList<System.Guid> _ExcludedSmartGroupUuidsField;
        private string _IncludedAssignmentExpressionField;
        private string _ExcludedAssignmentExpressionField;

        public static bool operator ==(ResourceAssignmentV2 left, ResourceAssignmentV2 right)
        {
            return object.Equals(left, right);
        }
        public static bool operator !=(ResourceAssignmentV2 left, ResourceAssignmentV2 right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(ResourceAssignmentV2 other)
        {
            return (other != null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as ResourceAssignmentV2);
        }
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new
            {
                 IncludedSmartGroupUuids = CollectionKey.Of(IncludedSmartGroupUuids),
                 ExcludedSmartGroupUuids = CollectionKey.Of(ExcludedSmartGroupUuids),
                 IncludedAssignmentExpression,
                 ExcludedAssignmentExpression
            };
        }

        private void SetUniqueKeys(dynamic value)
        {
            IncludedSmartGroupUuids = value.IncludedSmartGroupUuids;
            ExcludedSmartGroupUuids = value.ExcludedSmartGroupUuids;
            IncludedAssignmentExpression = value.IncludedAssignmentExpression;
            ExcludedAssignmentExpression = value.ExcludedAssignmentExpression;
        }

        /// <summary>
        /// IncludedSmartGroupUuids is a list of smart group uuids to include.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public System.Collections.Generic.IList<System.Guid> IncludedSmartGroupUuids {
            get { return _IncludedSmartGroupUuidsField; }
            set   { _IncludedSmartGroupUuidsField = Validator.ValidateAndReturn(this, "included_smart_group_uuids", value, true); }
        }

        [Alias("included_smart_group_uuids", IsNullable=true), JsonProperty("included_smart_group_uuids"), System.Text.Json.Serialization.JsonPropertyName("included_smart_group_uuids"), ProtoBuf.ProtoMember(1, Name="included_smart_group_uuids")]
        public IImmutableList<string> @SerializedIncludedSmartGroupUuids {
            get { return IncludedSmartGroupUuids?.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList(); }
            set { IncludedSmartGroupUuids = value?.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<System.Guid>()).ToList(); }
        }

        /// <summary>
        /// ExcludedSmartGroupUuids is a list of smart group uuids to exclude.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore, System.Text.Json.Serialization.JsonIgnore]
        public System.Collections.Generic.IList<System.Guid> ExcludedSmartGroupUuids {
            get { return _ExcludedSmartGroupUuidsField; }
            set   { _ExcludedSmartGroupUuidsField = Validator.ValidateAndReturn(this, "excluded_smart_group_uuids", value, true); }
        }

        [Alias("excluded_smart_group_uuids", IsNullable=true), JsonProperty("excluded_smart_group_uuids"), System.Text.Json.Serialization.JsonPropertyName("excluded_smart_group_uuids"), ProtoBuf.ProtoMember(2, Name="excluded_smart_group_uuids")]
        public IImmutableList<string> @SerializedExcludedSmartGroupUuids {
            get { return ExcludedSmartGroupUuids?.Select(val => ConvertLogicalType.ToSerializedUuid(val) ?? DefaultValue.For<string>()).ToImmutableList(); }
            set { ExcludedSmartGroupUuids = value?.Select(val => ConvertLogicalType.FromSerializedUuid(val) ?? DefaultValue.For<System.Guid>()).ToList(); }
        }

        /// <summary>
        /// IncludedAssignmentExpression defines which resources to include.
        /// </summary>
        [Alias("included_assignment_expression", IsNullable=true), System.Text.Json.Serialization.JsonPropertyName("included_assignment_expression"), JsonProperty("included_assignment_expression"), ProtoBuf.ProtoMember(3, Name="included_assignment_expression"), ProtoBuf.NullWrappedValue]
        public string IncludedAssignmentExpression {
            get { return _IncludedAssignmentExpressionField; }
            set   { _IncludedAssignmentExpressionField = Validator.ValidateAndReturn(this, "included_assignment_expression", value, true); }
        }

        /// <summary>
        /// ExcludedAssignmentExpression defines which resources to exclude.
        /// </summary>
        [Alias("excluded_assignment_expression", IsNullable=true), System.Text.Json.Serialization.JsonPropertyName("excluded_assignment_expression"), JsonProperty("excluded_assignment_expression"), ProtoBuf.ProtoMember(4, Name="excluded_assignment_expression"), ProtoBuf.NullWrappedValue]
        public string ExcludedAssignmentExpression {
            get { return _ExcludedAssignmentExpressionField; }
            set   { _ExcludedAssignmentExpressionField = Validator.ValidateAndReturn(this, "excluded_assignment_expression", value, true); }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
    }
}

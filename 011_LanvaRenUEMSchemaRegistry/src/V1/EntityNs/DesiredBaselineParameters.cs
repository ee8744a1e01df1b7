using Avro;
using Avro.Generic;
using Avro.Specific;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.ObjectPool;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.CodeDom.Compiler;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using V1 = global::LanvaRen.UEM.SchemaRegistry.V1;
using LanvaRen.UEM.Messaging;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;

namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(Name = @"EntityDesiredBaselineParameters", UseProtoMembersOnly = true, Origin=@"entity_ns.desired_baseline_parameters.proto")]
    [Alias(@"entity_ns.desired_baseline_parameters", SchemaUri = @"avro://entity_ns/desired_baseline_parameters")] public sealed class DesiredBaselineParameters : global::System.IEquatable<DesiredBaselineParameters>, global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ICommonEntity, global::LanvaRen.UEM.SchemaRegistry.IEntity, global::LanvaRen.UEM.SchemaRegistry.IValidatable, global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
    {
        private string _ResourceTemplateNameField;
        [Alias(@"resource_template_name", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("resource_template_name")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("resource_template_name")]
        [global::ProtoBuf.ProtoMember(1, Name=@"resource_template_name")]
        [global::ProtoBuf.NullWrappedValue()]
        public string ResourceTemplateName { get => _ResourceTemplateNameField; set => _ResourceTemplateNameField = Validator.ValidateAndReturn(this, "resource_template_name", value, true); }

        private bool? _IsResourceComplianceNotApplicableField;
        [Alias(@"is_resource_compliance_not_applicable", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_resource_compliance_not_applicable")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_resource_compliance_not_applicable")]
        [global::ProtoBuf.ProtoMember(2, Name=@"is_resource_compliance_not_applicable")]
        [global::ProtoBuf.NullWrappedValue()]
        public bool? IsResourceComplianceNotApplicable { get => _IsResourceComplianceNotApplicableField; set => _IsResourceComplianceNotApplicableField = Validator.ValidateAndReturn(this, "is_resource_compliance_not_applicable", value, true); }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Determines whether specified instances are considered equal.
        /// </summary>
        /// <param name="left">Left instance.</param>
        /// <param name="right">Right instance.</param>
        /// <returns>True if the instances are equal; otherwise false.</returns>
        public static bool operator ==(DesiredBaselineParameters left, DesiredBaselineParameters right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Determines whether specified instances are not considered equal.
        /// </summary>
        /// <param name="left">Left instance.</param>
        /// <param name="right">Right instance.</param>
        /// <returns>True if the instances are not equal; otherwise false.</returns>
        public static bool operator !=(DesiredBaselineParameters left, DesiredBaselineParameters right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current System.Object.
        /// </summary>
        /// <param name="other">The System.Object to compare with the current System.Object.</param>
        /// <returns>
        /// true if the specified System.Object is equal to the current System.Object; otherwise, false.</returns>
        public bool Equals(DesiredBaselineParameters other)
        {
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current System.Object.
        /// </summary>
        /// <param name="obj">The System.Object to compare with the current System.Object.</param>
        /// <returns>
        /// true if the specified System.Object is equal to the current System.Object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            return Equals(obj as DesiredBaselineParameters);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.</returns>
        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<EntityNs.DesiredBaselineParameters>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new { ResourceTemplateName, IsResourceComplianceNotApplicable };
        }

        private void SetUniqueKeys(dynamic value)
        {
            this.ResourceTemplateName = value.ResourceTemplateName;
            this.IsResourceComplianceNotApplicable = value.IsResourceComplianceNotApplicable;
        }
    }
}

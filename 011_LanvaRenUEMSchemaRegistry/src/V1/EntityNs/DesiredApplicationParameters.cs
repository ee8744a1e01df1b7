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
    [global::ProtoBuf.ProtoContract(Name = @"EntityDesiredApplicationParameters", UseProtoMembersOnly = true, Origin=@"entity_ns.desired_application_parameters.proto")]
    [Alias(@"entity_ns.desired_application_parameters", SchemaUri = @"avro://entity_ns/desired_application_parameters")] public sealed class DesiredApplicationParameters : global::System.IEquatable<DesiredApplicationParameters>, global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ICommonEntity, global::LanvaRen.UEM.SchemaRegistry.IEntity, global::LanvaRen.UEM.SchemaRegistry.IValidatable, global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
    {
        private bool? _IsRemovedOnUnenrollField;
        [Alias(@"is_removed_on_unenroll", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_removed_on_unenroll")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_removed_on_unenroll")]
        [global::ProtoBuf.ProtoMember(1, Name=@"is_removed_on_unenroll")]
        [global::ProtoBuf.NullWrappedValue()]
        public bool? IsRemovedOnUnenroll { get => _IsRemovedOnUnenrollField; set => _IsRemovedOnUnenrollField = Validator.ValidateAndReturn(this, "is_removed_on_unenroll", value, true); }

        private bool? _IsBackupPreventedField;
        [Alias(@"is_backup_prevented", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("is_backup_prevented")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("is_backup_prevented")]
        [global::ProtoBuf.ProtoMember(2, Name=@"is_backup_prevented")]
        [global::ProtoBuf.NullWrappedValue()]
        public bool? IsBackupPrevented { get => _IsBackupPreventedField; set => _IsBackupPreventedField = Validator.ValidateAndReturn(this, "is_backup_prevented", value, true); }

        private string _DeploymentModeField;
        [Alias(@"deployment_mode", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("deployment_mode")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("deployment_mode")]
        [global::ProtoBuf.ProtoMember(3, Name=@"deployment_mode")]
        [global::ProtoBuf.NullWrappedValue()]
        public string DeploymentMode { get => _DeploymentModeField; set => _DeploymentModeField = Validator.ValidateAndReturn(this, "deployment_mode", value, true); }

        private System.DateTimeOffset? _ResourceEffectiveAtField;
        [global::Newtonsoft.Json.JsonIgnore()]
        [global::System.Text.Json.Serialization.JsonIgnore()]
        public System.DateTimeOffset? ResourceEffectiveAt { get => _ResourceEffectiveAtField; set => _ResourceEffectiveAtField = Validator.ValidateAndReturn(this, "resource_effective_at", value, true); }

        [Alias(@"resource_effective_at", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("resource_effective_at")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("resource_effective_at")]
        [global::ProtoBuf.ProtoMember(4, Name=@"resource_effective_at")]
        [global::ProtoBuf.NullWrappedValue()]
        public string SerializedResourceEffectiveAt { get => ConvertLogicalType.ToSerializedIso8601Utc(ResourceEffectiveAt); set => ResourceEffectiveAt = ConvertLogicalType.FromSerializedIso8601Utc(value); }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Determines whether specified instances are considered equal.
        /// </summary>
        /// <param name="left">Left instance.</param>
        /// <param name="right">Right instance.</param>
        /// <returns>True if the instances are equal; otherwise false.</returns>
        public static bool operator ==(DesiredApplicationParameters left, DesiredApplicationParameters right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Determines whether specified instances are not considered equal.
        /// </summary>
        /// <param name="left">Left instance.</param>
        /// <param name="right">Right instance.</param>
        /// <returns>True if the instances are not equal; otherwise false.</returns>
        public static bool operator !=(DesiredApplicationParameters left, DesiredApplicationParameters right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current System.Object.
        /// </summary>
        /// <param name="other">The System.Object to compare with the current System.Object.</param>
        /// <returns>
        /// true if the specified System.Object is equal to the current System.Object; otherwise, false.</returns>
        public bool Equals(DesiredApplicationParameters other)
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
            return Equals(obj as DesiredApplicationParameters);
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
            return Validator.ConvertErrorMap<EntityNs.DesiredApplicationParameters>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new { IsRemovedOnUnenroll, IsBackupPrevented, DeploymentMode, ResourceEffectiveAt };
        }

        private void SetUniqueKeys(dynamic value)
        {
            this.IsRemovedOnUnenroll = value.IsRemovedOnUnenroll;
            this.IsBackupPrevented = value.IsBackupPrevented;
            this.DeploymentMode = value.DeploymentMode;
            this.ResourceEffectiveAt = value.ResourceEffectiveAt;
        }
    }
}

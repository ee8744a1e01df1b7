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
    [global::ProtoBuf.ProtoContract(Name = @"EntityDesiredProfileParameters", UseProtoMembersOnly = true, Origin=@"entity_ns.desired_profile_parameters.proto")]
    [Alias(@"entity_ns.desired_profile_parameters", SchemaUri = @"avro://entity_ns/desired_profile_parameters")] public sealed class DesiredProfileParameters : global::System.IEquatable<DesiredProfileParameters>, global::LanvaRen.UEM.SchemaRegistry.V1.EntityNs.ICommonEntity, global::LanvaRen.UEM.SchemaRegistry.IEntity, global::LanvaRen.UEM.SchemaRegistry.IValidatable, global::LanvaRen.UEM.SchemaRegistry.IValidatableInternal
    {
        private SupportedDesiredProfileParametersResourceTarget? _ResourceTargetField;
        [Alias(@"resource_target", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("resource_target")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("resource_target")]
        [global::ProtoBuf.ProtoMember(1, Name=@"resource_target")]
        public SupportedDesiredProfileParametersResourceTarget? ResourceTarget { get => _ResourceTargetField; set => _ResourceTargetField = Validator.ValidateAndReturn(this, "resource_target", value, true); }

        private SupportedDesiredProfileParametersResourceContext? _ResourceContextField;
        [Alias(@"resource_context", IsNullable=true)]
        [global::Newtonsoft.Json.JsonPropertyAttribute("resource_context")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("resource_context")]
        [global::ProtoBuf.ProtoMember(2, Name=@"resource_context")]
        public SupportedDesiredProfileParametersResourceContext? ResourceContext { get => _ResourceContextField; set => _ResourceContextField = Validator.ValidateAndReturn(this, "resource_context", value, true); }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Determines whether specified instances are considered equal.
        /// </summary>
        /// <param name="left">Left instance.</param>
        /// <param name="right">Right instance.</param>
        /// <returns>True if the instances are equal; otherwise false.</returns>
        public static bool operator ==(DesiredProfileParameters left, DesiredProfileParameters right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Determines whether specified instances are not considered equal.
        /// </summary>
        /// <param name="left">Left instance.</param>
        /// <param name="right">Right instance.</param>
        /// <returns>True if the instances are not equal; otherwise false.</returns>
        public static bool operator !=(DesiredProfileParameters left, DesiredProfileParameters right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current System.Object.
        /// </summary>
        /// <param name="other">The System.Object to compare with the current System.Object.</param>
        /// <returns>
        /// true if the specified System.Object is equal to the current System.Object; otherwise, false.</returns>
        public bool Equals(DesiredProfileParameters other)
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
            return Equals(obj as DesiredProfileParameters);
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
            return Validator.ConvertErrorMap<EntityNs.DesiredProfileParameters>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new { ResourceTarget, ResourceContext };
        }

        private void SetUniqueKeys(dynamic value)
        {
            this.ResourceTarget = value.ResourceTarget;
            this.ResourceContext = value.ResourceContext;
        }
    }
}

/*
 * Carries one attribute change: a reference path, a change type and the attribute's value as raw
 * bytes, exposed to protobuf and both JSON serializers under snake_case names. Every property
 * write passes through Validator.ValidateAndReturn with that wire name, and Validate later reads
 * the results through this instance's ErrorMap. SetValueAsync fills the reference and the bytes
 * from a property expression and a caller-supplied serializer. GetValueAsync works the other way:
 * it resolves the referenced property's type and hands the bytes to a deserializer chosen by
 * schema name and payload format. Equality compares all three values, with the bytes compared by
 * content.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.EventNs {
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Runtime.CompilerServices;
    using Microsoft.Extensions.ObjectPool;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;


    /// <summary>Describes an attribute change by a given alias_path and a serialized value of the
    /// attribute. Use this to modify columns of a row by column name.</summary>
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "EventAttributeChange", Origin = "event_ns.attribute_change.proto")]
    [Alias("event_ns.attribute_change", SchemaUri = "avro://event_ns/attribute_change")]
    public sealed class AttributeChange: IEquatable<AttributeChange>, LanvaRen.UEM.SchemaRegistry.IEvent, IValidatable, IValidatableInternal, ICommonEvent {

        #region Backing fields
        private string _AttributeReferenceField = default!;
        private SupportedAttributeChangeType _ChangeTypeField = default!;
        private byte[] _ValueField = default!;
        #endregion

        #region Property definitions 
        [Alias("attribute_reference", IsNullable = false)]
        [ProtoBuf.ProtoMember(1, Name = "attribute_reference")]
        [Newtonsoft.Json.JsonProperty("attribute_reference")]
        [System.Text.Json.Serialization.JsonPropertyName("attribute_reference")]
        public string AttributeReference {
                get {
                    return this._AttributeReferenceField;
                }

                set {
                    // The name passed is the wire name, not the C# property name, and the last
                    // argument mirrors IsNullable on the Alias attribute above.
                    this._AttributeReferenceField = Validator.ValidateAndReturn(this, "attribute_reference", value, false);
                }
            }

        [Alias("change_type", IsNullable = false)]
        [ProtoBuf.ProtoMember(2, Name = "change_type")]
        [Newtonsoft.Json.JsonProperty("change_type")]
        [System.Text.Json.Serialization.JsonPropertyName("change_type")]
        public SupportedAttributeChangeType ChangeType {
                get {
                    return this._ChangeTypeField;
                }

                set {
                    this._ChangeTypeField = Validator.ValidateAndReturn(this, "change_type", value, false);
                }
            }

        [Alias("value", IsNullable = false)]
        [ProtoBuf.ProtoMember(3, Name = "value")]
        [Newtonsoft.Json.JsonProperty("value")]
        [System.Text.Json.Serialization.JsonPropertyName("value")]
        public byte[] Value {
                get {
                    return this._ValueField;
                }

                set {
                    this._ValueField = Validator.ValidateAndReturn(this, "value", value, false);
                }
            }


        /// <summary>
        /// Each instance owns its own error dictionary, reachable only through the internal
        /// validation interface.
        /// </summary>
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new Dictionary<string, object>();



        /// <summary>
        /// Returns null without calling the conversion when AttributeReference is null, and
        /// GetValueAsync turns that null into its not-set error.
        /// </summary>
        public Type? GetPropertyType<T>() => this.AttributeReference?.ToPropertyType<T>();

        public async Task<object> GetValueAsync<TEntity>(ISerializerFactory<global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedEventProtocolPayloadFormat> serializerFactory, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.SupportedEventProtocolPayloadFormat payloadFormat, CancellationToken cancellationToken = default) {
            ArgCheck.ThrowIfNull(serializerFactory, nameof(serializerFactory));
            // Arguments are checked before the type lookup, so a bad factory or format fails with
            // an argument error even when AttributeReference is unset.
            ArgCheck.ThrowIfNotDefined(payloadFormat, nameof(payloadFormat));
            ArgCheck.ThrowIfDefault(payloadFormat, nameof(payloadFormat));

            var propertyType = this.GetPropertyType<TEntity>()
                ?? throw new InvalidOperationException($"Property '{nameof(this.AttributeReference)}' is not set.");

            // The schema name prefers the Value of the resolved type's Alias attribute. A type
            // without that attribute is looked up by its assembly-qualified name instead.
            var schemaName = propertyType.GetCustomAttribute<AliasAttribute>()?.Value ?? propertyType.AssemblyQualifiedName;
            return await serializerFactory
                .GetDeserializer(schemaName!, payloadFormat)
                .DeserializeAsync(this.Value, cancellationToken)
                .ConfigureAwait(false)
                ;
        }

        public async Task SetValueAsync<TEntity, TProp>(
            Expression<Func<TEntity, TProp>> property,
            TProp value,
            Func<TProp, CancellationToken, Task<byte[]>> serializeAsync,
            CancellationToken cancellationToken = default)
        {
            ArgCheck.ThrowIfNull(property, nameof(property));
            ArgCheck.ThrowIfNull(serializeAsync, nameof(serializeAsync));

            // AttributeReference is assigned before the serializer is awaited. If serializeAsync
            // throws or is cancelled, the reference already names the new property while Value
            // still holds the old bytes. ChangeType is never touched here.
            this.AttributeReference = property.ToAliasPath();
            this.Value = await serializeAsync(value, cancellationToken).ConfigureAwait(false);
        }

        #endregion

        #region Equality operators

        /// <summary>
        /// The two-argument Equals is object.Equals, which returns true for two nulls and false for
        /// exactly one null. Otherwise it calls the override below.
        /// </summary>
        public static bool operator ==(AttributeChange left, AttributeChange right) => Equals(left, right);

        public static bool operator !=(AttributeChange left, AttributeChange right) => !Equals(left, right);

        public bool Equals(AttributeChange other) => other is not null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj) => Equals(obj as AttributeChange);

        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();
        #endregion

        #region Validatable implementation
        IImmutableDictionary<string, object> IValidatable.Validate(string? groupName) => Validator.ConvertErrorMap(this, null, groupName);

        /// <summary>
        /// Anonymous-type equality compares members by value, but arrays compare by reference, so
        /// Value is Base64-encoded. For example, two instances holding separate arrays {1, 2} both
        /// yield "AQI=" and are equal. The key reads mutable properties, so the hash code changes
        /// whenever any of them is set.
        /// </summary>
        private object GetUniqueKeys() => new {
            this.AttributeReference,
            this.ChangeType,
            Value = this.Value is null ? null : Convert.ToBase64String(this.Value),
        };

        private void SetUniqueKeys(dynamic value) {
            this.AttributeReference = value.AttributeReference;
            this.ChangeType = value.ChangeType;
            this.Value = value.Value;
        }
        #endregion
    }
}

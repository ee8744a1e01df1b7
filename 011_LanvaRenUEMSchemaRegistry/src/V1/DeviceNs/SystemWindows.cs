/*
 * Holds one optional operating system SKU for a Windows device and maps it to protobuf field 1 and
 * to both JSON serializers under the name operating_system_sku. Each assignment goes through
 * Validator.ValidateAndReturn, and the property keeps whatever that call returns. Equality and
 * hashing use only the SKU, wrapped in an anonymous object whose value equality the language
 * supplies, so two instances with the same SKU, or both with none, are equal.
 */
using Avro.Specific;
using ProtoBuf;
using LanvaRen.UEM.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Collections.Immutable;
using System.Text.Json.Serialization;
using LanvaRen.UEM.SchemaRegistry.V1;

namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly=true, Name=@"DeviceSystemWindows", Origin=@"device_ns.system.proto")]
    public sealed class SystemWindows : global::System.IEquatable<SystemWindows>, global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.IDeviceEntity, IEntity, IValidatable, IValidatableInternal
    {
        private global::System.Nullable<SupportedOperatingSystemSku> _OperatingSystemSkuField;
        [AliasAttribute("operating_system_sku", IsNullable=true)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name=@"operating_system_sku")]
        [global::Newtonsoft.Json.JsonPropertyAttribute("operating_system_sku")]
        [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("operating_system_sku")]
        public global::System.Nullable<SupportedOperatingSystemSku> OperatingSystemSku
        {
            get
            {
                return this._OperatingSystemSkuField;
            }
            set
            {
                // The field receives the validator's return value rather than the raw value, and
                // isNullable is true to match IsNullable on the alias above.
                this._OperatingSystemSkuField = global::LanvaRen.UEM.SchemaRegistry.Validator.ValidateAndReturn<global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemWindows, global::System.Nullable<SupportedOperatingSystemSku>>(this, "operating_system_sku", value, isNullable: true);
            }
        }

        /// <summary>
        /// Each instance starts with its own empty map, reachable only through the explicitly
        /// implemented internal interface.
        /// </summary>
        global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.
            ErrorMap
        { get; } = new global::System.Collections.Generic.Dictionary<string, object>();



        public static bool operator ==(
            SystemWindows left,
            SystemWindows right)
        {
            // object.Equals checks reference identity and nulls before it calls the virtual
            // Equals, so comparing two nulls gives true and comparing a null with an instance
            // gives false.
            return object.Equals(left, right);
        }
        public static bool operator !=(
            SystemWindows left,
            SystemWindows right)
        {
            return !object.Equals(left, right);
        }

        public bool Equals(global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemWindows other)
        {
            // other != null uses the operator, which returns through object.Equals on the null
            // argument without calling this method again, so there is no recursion.
            return other != null && GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as global::LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.SystemWindows);
        }


        public override int GetHashCode()
        {
            return GetUniqueKeys().GetHashCode();
        }

        /// <summary>
        /// Passes the instance, a null second argument and the caller's group name to
        /// Validator.ConvertErrorMap.
        /// </summary>
        global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.
            Validate(
            string groupName)
        { return global::LanvaRen.UEM.SchemaRegistry.Validator.ConvertErrorMap(this, null, groupName); }

        private object GetUniqueKeys()
        {
            return new { OperatingSystemSku };
        }

        /// <summary>
        /// Reads OperatingSystemSku from any object at run time and assigns it through the
        /// validating setter, so the key is checked in the same way as a normal assignment.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        { OperatingSystemSku = value.OperatingSystemSku;
        }
    }
}

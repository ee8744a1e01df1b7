using Avro;
using Avro.Specific;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
namespace LanvaRen.UEM.SchemaRegistry.V1.ApplicationNs{
    /// <summary>
    /// Geneated by LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator v8.2.9692.199
    /// </summary>
    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContract(UseProtoMembersOnly = true, Name = "ApplicationApplicationThirdPartyAssets", Origin = "application_ns.adp_delivery_android_for_work.proto")]
    public sealed class ApplicationThirdPartyAssets : IEquatable<ApplicationThirdPartyAssets>, IApplicationEntity, IEntity, IValidatable, IValidatableInternal
    {
        #region "Backing Fields"

        private int? _PreReleaseVersionField;

        private SupportedApplicationAutoUpdatePriority _AutoUpdatePriorityField;

        private Guid? _ConfigurationBlobUuidField;
        #endregion

        /// <summary>
        /// Nullable integer types as property
        /// </summary>
        [Alias("pre_release_version", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(1, Name = "pre_release_version")]
        [global::ProtoBuf.NullWrappedValue()]
        [JsonPropertyName("pre_release_version")]
        [Newtonsoft.Json.JsonProperty("pre_release_version")]
        public int? PreReleaseVersion
        {
            get
            {
                return _PreReleaseVersionField;
            }
            set
            {
                _PreReleaseVersionField = Validator.ValidateAndReturn(this, "pre_release_version", value, true);
            }
        }
        /// <summary>
        /// Non-nullable entity type as property
        /// </summary>
        [Alias("auto_update_priority", IsNullable = false)]
        [global::ProtoBuf.ProtoMember(2, Name = "auto_update_priority")]
        [JsonPropertyName("auto_update_priority")]
        [Newtonsoft.Json.JsonProperty("auto_update_priority")]
        public SupportedApplicationAutoUpdatePriority AutoUpdatePriority
        {
            get
            {
                return _AutoUpdatePriorityField;
            }
            set
            {
                _AutoUpdatePriorityField = Validator.ValidateAndReturn(this, "auto_update_priority", value, false);
            }
        }
        /// <summary>
        /// To represent nullable logical Guid property
        /// </summary>
        [JsonIgnore]
        [Newtonsoft.Json.JsonIgnore]
        public Guid? ConfigurationBlobUuid
        {
            get
            {
                return _ConfigurationBlobUuidField;
            }
            set
            {
                _ConfigurationBlobUuidField = Validator.ValidateAndReturn(this, "configuration_blob_uuid", value, true);
            }
        }
        /// <summary>
        /// To represent nullable logical Guid property
        /// </summary>
        [Alias("configuration_blob_uuid", IsNullable = true)]
        [global::ProtoBuf.ProtoMember(3, Name = "configuration_blob_uuid")]
        [global::ProtoBuf.NullWrappedValue()]
        [JsonPropertyName("configuration_blob_uuid")]
        [Newtonsoft.Json.JsonProperty("configuration_blob_uuid")]
        public string SerializedConfigurationBlobUuid
        {
            get
            {
                return ConvertLogicalType.ToSerializedUuid(ConfigurationBlobUuid);
            }
            set
            {
                ConfigurationBlobUuid = ConvertLogicalType.FromSerializedUuid(value);
            }
        }
        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
        #region IEquatable Methods
        #pragma warning disable CS0660, CS0661
        public static bool operator ==(ApplicationThirdPartyAssets left, ApplicationThirdPartyAssets right)
        {
            return object.Equals(left, right);
        }
        #pragma warning restore CS0660, CS0661
        public static bool operator !=(ApplicationThirdPartyAssets left, ApplicationThirdPartyAssets right)
        {
            return !object.Equals(left, right);
        }
        public bool Equals(ApplicationThirdPartyAssets other)
        {
            return other is not null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }
        public override bool Equals(object obj)
        {
            return this.Equals(obj as ApplicationThirdPartyAssets);
        }
        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }
        #endregion
        #region IValidation Methods

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap(this, null, groupName);
        }
        #endregion
        #region Unique Key Filters

        /// <summary>
        /// Retrieve the values of the properties that make this object unique.
        /// </summary>
        /// <remarks>
        /// This function can be used to determine if there exists an object with a specific
        /// combination of values in storage. The resulting object can be used to invoke a call to check
        /// and likely invoke update. (Normally this is used with the Create function).
        /// This method also gets used extensively in the Equals and GetHashCode overrides that this class uses.
        /// </remarks>
        private object GetUniqueKeys()
        {
            return new
            {
                PreReleaseVersion,
                AutoUpdatePriority,
                ConfigurationBlobUuid
            };
        }

        /// <summary>
        /// Set the values for the unique properties we read off the database into our structure.
        /// </summary>
        /// <param name="value">Should be an anonymous object as returned by GetUniqueKeys. Properties 
        /// can be of any order as long as the property names and type match that of the unique keys.
        /// </param>
        private void SetUniqueKeys(dynamic value)
        {
            PreReleaseVersion = value.PreReleaseVersion;
            AutoUpdatePriority = value.AutoUpdatePriority;
            ConfigurationBlobUuid = value.ConfigurationBlobUuid;
        }
        #endregion
    }
}

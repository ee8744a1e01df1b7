namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    using LanvaRen.UEM.Messaging;
    using LanvaRen.UEM.SchemaRegistry;
    using global::Avro;
    using global::Avro.Specific;
    using Microsoft.CSharp.RuntimeBinder;
    using Newtonsoft.Json;
    using global::System;
    using global::System.CodeDom.Compiler;
    using global::System.Collections.Generic;
    using global::System.Collections.Immutable;
    using global::System.Linq.Expressions;
    using global::System.Runtime.CompilerServices;

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceP2pBranchCache", Origin = "device_ns.application.proto")]
    public sealed class P2pBranchCache : global::System.IEquatable<P2pBranchCache>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
    {
        private SupportedBranchCacheEnablementStatus _BranchCacheEnablementStatusField;
        private long? _BytesFromCacheField;
        private long? _BytesFromServerField;
        private SupportedOriginSourceTypes _OriginSourceTypeField;

        [Alias("branch_cache_enablement_status", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = "branch_cache_enablement_status")]
        [JsonProperty("branch_cache_enablement_status")]
        [global::System.Text.Json.Serialization.JsonPropertyName("branch_cache_enablement_status")]
        public SupportedBranchCacheEnablementStatus BranchCacheEnablementStatus
        {
            get
            {
                return this._BranchCacheEnablementStatusField;
            }
            set
            {
                this._BranchCacheEnablementStatusField = Validator.ValidateAndReturn<P2pBranchCache, SupportedBranchCacheEnablementStatus>(this, "branch_cache_enablement_status", value, false);
            }
        }

        [Alias("bytes_from_cache", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = "bytes_from_cache")]
        [global::ProtoBuf.NullWrappedValueAttribute]
        [JsonProperty("bytes_from_cache")]
        [global::System.Text.Json.Serialization.JsonPropertyName("bytes_from_cache")]
        public long? BytesFromCache
        {
            get
            {
                return this._BytesFromCacheField;
            }
            set
            {
                this._BytesFromCacheField = Validator.ValidateAndReturn<P2pBranchCache, long?>(this, "bytes_from_cache", value, true);
            }
        }

        [Alias("bytes_from_server", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = "bytes_from_server")]
        [global::ProtoBuf.NullWrappedValueAttribute]
        [JsonProperty("bytes_from_server")]
        [global::System.Text.Json.Serialization.JsonPropertyName("bytes_from_server")]
        public long? BytesFromServer
        {
            get
            {
                return this._BytesFromServerField;
            }
            set
            {
                this._BytesFromServerField = Validator.ValidateAndReturn<P2pBranchCache, long?>(this, "bytes_from_server", value, true);
            }
        }

        [Alias("origin_source_type", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(4, Name = "origin_source_type")]
        [JsonProperty("origin_source_type")]
        [global::System.Text.Json.Serialization.JsonPropertyName("origin_source_type")]
        public SupportedOriginSourceTypes OriginSourceType
        {
            get
            {
                return this._OriginSourceTypeField;
            }
            set
            {
                this._OriginSourceTypeField = Validator.ValidateAndReturn<P2pBranchCache, SupportedOriginSourceTypes>(this, "origin_source_type", value, false);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Compares left to right for equality.
        /// </summary>
        /// <param name="left">
        /// An instance of <see cref="LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.P2pBranchCache"/>.
        /// </param>
        /// <param name="right">
        /// An instance of <see cref="LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.P2pBranchCache"/>.
        /// </param>
        /// <returns>
        /// Boolean value representing whether the two instances are considered equal.
        /// </returns>
        public static bool operator ==(
            LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.P2pBranchCache left,
            LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.P2pBranchCache right)
        {
            return object.Equals(left, right);
        }

        /// <summary>
        /// Compares left to right for inequality.
        /// </summary>
        /// <param name="left">
        /// An instance of <see cref="LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.P2pBranchCache"/>.
        /// </param>
        /// <param name="right">
        /// An instance of <see cref="LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.P2pBranchCache"/>.
        /// </param>
        /// <returns>
        /// Boolean value representing whether the two instances are considered inequal.
        /// </returns>
        public static bool operator !=(
            LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.P2pBranchCache left,
            LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.P2pBranchCache right)
        {
            return !object.Equals(left, right);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="other">
        /// The instance to compare to.
        /// </param>
        /// <returns>
        /// True if the current instance is considered equal to the other instance.
        /// </returns>
        public bool Equals(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.P2pBranchCache other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">
        /// The instance to compare to.
        /// </param>
        /// <returns>
        /// True if the current instance is considered equal to the other instance.
        /// </returns>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.P2pBranchCache);
        }

        /// <summary>
        /// Returns an integer representing the current instance for use in
        /// hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>
        /// An integer value that is the hash code for this instance.
        /// </returns>
        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<P2pBranchCache>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new
            {
                this.BranchCacheEnablementStatus,
                this.BytesFromCache,
                this.BytesFromServer,
                this.OriginSourceType
            };
        }

        private void SetUniqueKeys(object value)
        {
            this.BranchCacheEnablementStatus = (SupportedBranchCacheEnablementStatus)((dynamic)value).BranchCacheEnablementStatus;
            this.BytesFromCache = (global::System.Nullable<long>)((dynamic)value).BytesFromCache;
            this.BytesFromServer = (global::System.Nullable<long>)((dynamic)value).BytesFromServer;
            this.OriginSourceType = (SupportedOriginSourceTypes)((dynamic)value).OriginSourceType;
        }
    }

    [GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [ProtoBuf.ProtoContractAttribute(UseProtoMembersOnly = true, Name = "DeviceApplicationWindows", Origin = "device_ns.application.proto")]
    public sealed class ApplicationWindows : global::System.IEquatable<ApplicationWindows>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal
    {
        private string _WingetIdField;
        private string _WingetSourceField;
        private SupportedApplicationReportedArchitecture _ApplicationReportedArchitectureField;

        [Alias("winget_id", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(1, Name = "winget_id")]
        [global::ProtoBuf.NullWrappedValueAttribute]
        [JsonProperty("winget_id")]
        [global::System.Text.Json.Serialization.JsonPropertyName("winget_id")]
        public string WingetId
        {
            get
            {
                return this._WingetIdField;
            }
            set
            {
                this._WingetIdField = Validator.ValidateAndReturn<ApplicationWindows, string>(this, "winget_id", value, true);
            }
        }

        [Alias("winget_source", IsNullable = true)]
        [global::ProtoBuf.ProtoMemberAttribute(2, Name = "winget_source")]
        [global::ProtoBuf.NullWrappedValueAttribute]
        [JsonProperty("winget_source")]
        [global::System.Text.Json.Serialization.JsonPropertyName("winget_source")]
        public string WingetSource
        {
            get
            {
                return this._WingetSourceField;
            }
            set
            {
                this._WingetSourceField = Validator.ValidateAndReturn<ApplicationWindows, string>(this, "winget_source", value, true);
            }
        }

        [Alias("application_reported_architecture", IsNullable = false)]
        [global::ProtoBuf.ProtoMemberAttribute(3, Name = "application_reported_architecture")]
        [JsonProperty("application_reported_architecture")]
        [global::System.Text.Json.Serialization.JsonPropertyName("application_reported_architecture")]
        public SupportedApplicationReportedArchitecture ApplicationReportedArchitecture
        {
            get
            {
                return this._ApplicationReportedArchitectureField;
            }
            set
            {
                this._ApplicationReportedArchitectureField = Validator.ValidateAndReturn<ApplicationWindows, SupportedApplicationReportedArchitecture>(this, "application_reported_architecture", value, false);
            }
        }

        IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();

        /// <summary>
        /// Compares left to right for equality.
        /// </summary>
        /// <param name="left">
        /// An instance of <see cref="LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ApplicationWindows"/>.
        /// </param>
        /// <param name="right">
        /// An instance of <see cref="LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ApplicationWindows"/>.
        /// </param>
        /// <returns>
        /// Boolean value representing whether the two instances are considered equal.
        /// </returns>
        public static bool operator ==(
            LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ApplicationWindows left,
            LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ApplicationWindows right)
        {
            return object.Equals(left, right);
        }

        /// <summary>
        /// Compares left to right for inequality.
        /// </summary>
        /// <param name="left">
        /// An instance of <see cref="LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ApplicationWindows"/>.
        /// </param>
        /// <param name="right">
        /// An instance of <see cref="LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ApplicationWindows"/>.
        /// </param>
        /// <returns>
        /// Boolean value representing whether the two instances are considered inequal.
        /// </returns>
        public static bool operator !=(
            LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ApplicationWindows left,
            LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ApplicationWindows right)
        {
            return !object.Equals(left, right);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="other">
        /// The instance to compare to.
        /// </param>
        /// <returns>
        /// True if the current instance is considered equal to the other instance.
        /// </returns>
        public bool Equals(LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ApplicationWindows other)
        {
            return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">
        /// The instance to compare to.
        /// </param>
        /// <returns>
        /// True if the current instance is considered equal to the other instance.
        /// </returns>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as LanvaRen.UEM.SchemaRegistry.V1.DeviceNs.ApplicationWindows);
        }

        /// <summary>
        /// Returns an integer representing the current instance for use in
        /// hashing algorithms and data structures like a hash table.
        /// </summary>
        /// <returns>
        /// An integer value that is the hash code for this instance.
        /// </returns>
        public override int GetHashCode()
        {
            return this.GetUniqueKeys().GetHashCode();
        }

        IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
        {
            return Validator.ConvertErrorMap<ApplicationWindows>(this, null, groupName);
        }

        private object GetUniqueKeys()
        {
            return new
            {
                this.WingetId,
                this.WingetSource,
                this.ApplicationReportedArchitecture
            };
        }

        private void SetUniqueKeys(object value)
        {
            this.WingetId = (string)((dynamic)value).WingetId;
            this.WingetSource = (string)((dynamic)value).WingetSource;
            this.ApplicationReportedArchitecture = (SupportedApplicationReportedArchitecture)((dynamic)value).ApplicationReportedArchitecture;
        }
    }
}

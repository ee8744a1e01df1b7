/*
 * Describes one Windows service reported by a device as a record of ten members that protobuf-net,
 * Newtonsoft.Json and System.Text.Json all map by the same snake_case names. Every setter passes
 * its value through Validator.ValidateAndReturn with the member's wire name and a nullability flag
 * matching its Alias attribute, and stores what that call returns. Equality and hashing are both
 * built from the one anonymous object GetUniqueKeys produces, which keeps them consistent with
 * each other. Validate hands this instance, which carries its own ErrorMap, to
 * Validator.ConvertErrorMap and returns the result.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.DeviceNs
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
    [global::ProtoBuf.ProtoContractAttribute(Name=@"DeviceServiceWindows", Origin=@"device_ns.service.proto", UseProtoMembersOnly=true)]
    public sealed class ServiceWindows : global::System.IEquatable<ServiceWindows>, IDeviceEntity, IEntity, IValidatable, IValidatableInternal

    {
      #region Properties

      private string _NameField;

      /// <summary>
      /// The proto member numbers 1 to 10 on these properties identify each value on the protobuf
      /// wire, so renumbering any of them would make previously encoded data decode into the wrong
      /// member.
      /// </summary>
      [Alias(@"name", IsNullable = false)]
      [global::ProtoBuf.ProtoMemberAttribute(1, Name=@"name")]
      [global::Newtonsoft.Json.JsonPropertyAttribute("name")]
      [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("name")]
      public string Name
      {
        get => _NameField;
        // The false argument matches IsNullable = false on the Alias above, and the field keeps
        // the return value of ValidateAndReturn rather than value itself; the other non-list
        // setters follow the same pattern.
        set => _NameField = Validator.ValidateAndReturn(this, "name", value, false);
      }

      private string _DisplayNameField;

      [Alias(@"display_name", IsNullable = false)]
      [global::ProtoBuf.ProtoMemberAttribute(2, Name=@"display_name")]
      [global::Newtonsoft.Json.JsonPropertyAttribute("display_name")]
      [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("display_name")]
      public string DisplayName
      {
        get => _DisplayNameField;
        set => _DisplayNameField = Validator.ValidateAndReturn(this, "display_name", value, false);
      }

      private string _DescriptionField;

      [Alias(@"description", IsNullable = false)]
      [global::ProtoBuf.ProtoMemberAttribute(3, Name=@"description")]
      [global::Newtonsoft.Json.JsonPropertyAttribute("description")]
      [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("description")]
      public string Description
      {
        get => _DescriptionField;
        set => _DescriptionField = Validator.ValidateAndReturn(this, "description", value, false);
      }

      private SupportedServiceState _StateField;

      [Alias(@"state", IsNullable = false)]
      [global::ProtoBuf.ProtoMemberAttribute(4, Name=@"state")]
      [global::Newtonsoft.Json.JsonPropertyAttribute("state")]
      [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("state")]
      public SupportedServiceState State
      {
        get => _StateField;
        set => _StateField = Validator.ValidateAndReturn(this, "state", value, false);
      }

      private string _StartModeField;

      [Alias(@"start_mode", IsNullable = false)]
      [global::ProtoBuf.ProtoMemberAttribute(5, Name=@"start_mode")]
      [global::Newtonsoft.Json.JsonPropertyAttribute("start_mode")]
      [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("start_mode")]
      public string StartMode
      {
        get => _StartModeField;
        set => _StartModeField = Validator.ValidateAndReturn(this, "start_mode", value, false);
      }

      private string _StartNameField;

      [Alias(@"start_name", IsNullable = false)]
      [global::ProtoBuf.ProtoMemberAttribute(6, Name=@"start_name")]
      [global::Newtonsoft.Json.JsonPropertyAttribute("start_name")]
      [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("start_name")]
      public string StartName
      {
        get => _StartNameField;
        set => _StartNameField = Validator.ValidateAndReturn(this, "start_name", value, false);
      }

      private bool _CanPauseAndContinueField;

      [Alias(@"can_pause_and_continue", IsNullable = false)]
      [global::ProtoBuf.ProtoMemberAttribute(7, Name=@"can_pause_and_continue")]
      [global::Newtonsoft.Json.JsonPropertyAttribute("can_pause_and_continue")]
      [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("can_pause_and_continue")]
      public bool CanPauseAndContinue
      {
        get => _CanPauseAndContinueField;
        set => _CanPauseAndContinueField = Validator.ValidateAndReturn(this, "can_pause_and_continue", value, false);
      }

      private bool _CanStopField;

      [Alias(@"can_stop", IsNullable = false)]
      [global::ProtoBuf.ProtoMemberAttribute(8, Name=@"can_stop")]
      [global::Newtonsoft.Json.JsonPropertyAttribute("can_stop")]
      [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("can_stop")]
      public bool CanStop
      {
        get => _CanStopField;
        set => _CanStopField = Validator.ValidateAndReturn(this, "can_stop", value, false);
      }

      private string _PathField;

      [Alias(@"path", IsNullable = false)]
      [global::ProtoBuf.ProtoMemberAttribute(9, Name=@"path")]
      [global::Newtonsoft.Json.JsonPropertyAttribute("path")]
      [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("path")]
      public string Path
      {
        get => _PathField;
        set => _PathField = Validator.ValidateAndReturn(this, "path", value, false);
      }

      private global::System.Collections.Generic.IList<string> _DependentServicesField;

      [Alias(@"dependent_services", IsNullable = true)]
      [global::ProtoBuf.ProtoMemberAttribute(10, Name=@"dependent_services")]
      [global::Newtonsoft.Json.JsonPropertyAttribute("dependent_services")]
      [global::System.Text.Json.Serialization.JsonPropertyNameAttribute("dependent_services")]
      public global::System.Collections.Generic.IList<string> DependentServices
      {
        get => _DependentServicesField;
        // Only this member passes true, matching its IsNullable = true alias, so it is the one
        // member declared as allowed to hold null.
        set => _DependentServicesField = Validator.ValidateAndReturn(this, "dependent_services", value, true);
      }

      /// <summary>
      /// Each instance gets its own empty dictionary at construction, and because the
      /// implementation is explicit it is reachable only through an IValidatableInternal reference,
      /// not from ordinary callers of the class.
      /// </summary>
      global::System.Collections.Generic.IDictionary<string, object> IValidatableInternal.ErrorMap { get; } = new global::System.Collections.Generic.Dictionary<string, object>();
      #endregion

      #region Eq/Ord

      /// <summary>
      /// object.Equals(left, right) returns true for two nulls and false when just one is null
      /// without calling the instance Equals, so neither operator throws on null operands; for
      /// example null == record gives false.
      /// </summary>
      public static bool operator==(ServiceWindows left, ServiceWindows right)
      {
        return object.Equals(left, right);
      }

      public static bool operator!=(ServiceWindows left, ServiceWindows right)
      {
        return !object.Equals(left, right);
      }

      /// <summary>
      /// The other != null test goes through operator!=, which reaches static object.Equals and
      /// returns on the null comparison without calling back into this method, so there is no
      /// recursion.
      /// </summary>
      public bool Equals(ServiceWindows other)
      {
        // Two records are equal only when all ten members match. Anonymous-type equality compares
        // each member with its default comparer; DependentServices is wrapped so that two lists
        // with the same items match, as do two nulls.
        return other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());
      }

      /// <summary>
      /// A null obj or one of another type becomes null through the as cast, which the typed
      /// overload turns into false.
      /// </summary>
      public override bool Equals(object obj)
      {
        return this.Equals(obj as ServiceWindows);
      }

      /// <summary>
      /// The hash combines all ten members, so it changes whenever any property is set or the
      /// list's items change; a record used as a dictionary key or kept in a HashSet must not be
      /// modified while stored, or lookups stop finding it.
      /// </summary>
      public override int GetHashCode()
      {
        return this.GetUniqueKeys().GetHashCode();
      }

      /// <summary>
      /// A new anonymous object is built on every call, so each Equals and GetHashCode allocates;
      /// sharing this one builder is what keeps equal records producing equal hashes.
      /// </summary>
      private object GetUniqueKeys()
      {
        return new
        {
          Name = Name,
          DisplayName = DisplayName,
          Description = Description,
          State = State,
          StartMode = StartMode,
          StartName = StartName,
          CanPauseAndContinue = CanPauseAndContinue,
          CanStop = CanStop,
          Path = Path,
          DependentServices = CollectionKey.Of(DependentServices)
        };
      }

      /// <summary>
      /// value is bound at run time, so it must expose all ten member names or a
      /// RuntimeBinderException is thrown partway through, leaving the earlier members already
      /// assigned. Each assignment goes through the property setter, so values are validated
      /// exactly as in ordinary assignment, in the order listed.
      /// </summary>
      private void SetUniqueKeys(dynamic value)
      {
        Name                 = value.Name;
        DisplayName          = value.DisplayName;
        Description          = value.Description;
        State                = value.State;
        StartMode            = value.StartMode;
        StartName            = value.StartName;
        CanPauseAndContinue  = value.CanPauseAndContinue;
        CanStop              = value.CanStop;
        Path                 = value.Path;
        DependentServices    = value.DependentServices;
      }
      #endregion
      #region Validation

      /// <summary>
      /// The second argument is passed as null and groupName is forwarded unchanged; the map comes
      /// back typed as IImmutableDictionary.
      /// </summary>
      global::System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
      {
        return Validator.ConvertErrorMap<ServiceWindows>(this, null, groupName);
      }
      #endregion
    }
}

/*
 * Carries two string fields and converts them to and from the protobuf wire format with
 * Google.Protobuf. Parsing through Parser or MergeFrom(CodedInputStream) ends in
 * InternalMergeFrom, and WriteTo ends in InternalWriteTo, whose output CalculateSize must measure
 * exactly. Tags the parser does not recognize are kept in _unknownFields, so they survive a parse
 * and rewrite and count in Equals, GetHashCode and Clone.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace EvviNo.Hub.Audits.DSM {

[System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
public sealed class DesiredState : pb::IMessage<DesiredState> , pb::IBufferMessage {
	/// <summary>
	/// Stays null until an unrecognized field is read or merged in; each use either checks for null
	/// or goes through UnknownFieldSet helpers that accept null.
	/// </summary>
	private pb::UnknownFieldSet _unknownFields;
	private static readonly pb::MessageParser<DesiredState> _parser = new pb::MessageParser<DesiredState>(() => new DesiredState());
	public static pb::MessageParser<DesiredState> Parser { get { return _parser; } }
	public static pbr::MessageDescriptor Descriptor {
		get { return DSMAuditReflection.Descriptor.MessageTypes[0]; }
	}
	pbr::MessageDescriptor pb::IMessage.Descriptor {
		get { return Descriptor; }
	}
	public const int DsmStateFieldNumber = 1;
	public const int DsmActionsFieldNumber = 2;
	private string dsmState_ = "";
	private string dsmActions_ = "";
	public DesiredState() {
	}
	public DesiredState(DesiredState other) : this() {
		dsmState_ = other.dsmState_;
		dsmActions_ = other.dsmActions_;
		_unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
	}
	public DesiredState Clone() {
		return new DesiredState(this);
	}
	public string DsmState {
		get {
			return dsmState_;
		}
		set {
			// Null throws ArgumentNullException; assign an empty string to clear the field.
			dsmState_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
		}
	}
	public string DsmActions {
		get {
			return dsmActions_;
		}
		set {
			dsmActions_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
		}
	}
	public override bool Equals(object other) {
		return Equals(other as DesiredState);
	}
	public bool Equals(DesiredState other) {
		if (ReferenceEquals(other, null)) {
			return false;
		}
		if (ReferenceEquals(other, this)) {
			return true;
		}
		if (DsmState != other.DsmState) return false;
		if (DsmActions != other.DsmActions) return false;
		return Equals(_unknownFields, other._unknownFields);
	}
	public override int GetHashCode() {
		int hash = 1;
		if (DsmState.Length != 0) hash ^= DsmState.GetHashCode();
		if (DsmActions.Length != 0) hash ^= DsmActions.GetHashCode();
		if (_unknownFields != null) {
			hash ^= _unknownFields.GetHashCode();
		}
		return hash;
	}
	public override string ToString() {
		return pb::JsonFormatter.ToDiagnosticString(this);
	}
	public void WriteTo(pb::CodedOutputStream output) {
		output.WriteRawMessage(this);
	}
	void pb::IBufferMessage.InternalWriteTo(ref pb::WriteContext output) {
		if (DsmState.Length != 0) {
			// Tag 10 is field 1 with wire type 2, length-delimited: (1 << 3) | 2 = 10, and 18
			// below is (2 << 3) | 2. Empty strings are not written at all.
			output.WriteRawTag(10);
			output.WriteString(DsmState);
		}
		if (DsmActions.Length != 0) {
			output.WriteRawTag(18);
			output.WriteString(DsmActions);
		}
		if (_unknownFields != null) {
			_unknownFields.WriteTo(ref output);
		}
	}
	public int CalculateSize() {
		int size = 0;
		if (DsmState.Length != 0) {
			// One tag byte plus the length prefix plus the UTF-8 bytes, so "abc" costs 1 + 1 + 3 =
			// 5.
			size += 1 + pb::CodedOutputStream.ComputeStringSize(DsmState);
		}
		if (DsmActions.Length != 0) {
			size += 1 + pb::CodedOutputStream.ComputeStringSize(DsmActions);
		}
		if (_unknownFields != null) {
			size += _unknownFields.CalculateSize();
		}
		return size;
	}
	public void MergeFrom(DesiredState other) {
		if (other == null) {
			return;
		}
		// Only non-empty values overwrite, so merging in a message with an empty DsmState keeps
		// the current value.
		if (other.DsmState.Length != 0) {
			DsmState = other.DsmState;
		}
		if (other.DsmActions.Length != 0) {
			DsmActions = other.DsmActions;
		}
		_unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
	}
	public void MergeFrom(pb::CodedInputStream input) {
		input.ReadRawMessage(this);
	}
	void pb::IBufferMessage.InternalMergeFrom(ref pb::ParseContext input) {
		uint tag;
		while ((tag = input.ReadTag()) != 0) {
		// The low three bits of a tag hold the wire type, and wire type 4 is end-group.
		if ((tag & 7) == 4) {
			// Abort on any end group tag.
			return;
		}
		// A field that appears twice on the wire is read twice, so the last value wins.
		switch(tag) {
				default:
					_unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, ref input);
					break;
				case 10: {
					DsmState = input.ReadString();
					break;
				}
				case 18: {
					DsmActions = input.ReadString();
					break;
				}
			}
		}
	}
}

}

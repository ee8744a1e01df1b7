using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.CodeDom.Compiler;
using LanvaRen.UEM.Messaging;
using Avro.Generic;
using Avro.Specific;
using LanvaRen.UEM.SchemaRegistry;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
 	/// <summary>
 	/// Entity holding the customer support information, which will be displayed on the client side for end customer reference on to whom (Partner/Customer) they should reach for help.
 	/// Holds email address, phone number and url (URL of the help page)
	/// </summary>
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	[ProtoBuf.ProtoContract(Name = "UemBookSupport", UseProtoMembersOnly = true, Origin = "uem.book.proto")]
	public sealed partial class BookSupport : IEquatable<BookSupport>, IBookEntity, IEntity, IValidatable, IValidatableInternal
	{
		private string _EmailAddressField;
		private string _PhoneNumberField;
		private string _UrlField;

		static partial void OnInit();

		static BookSupport()
		{
				OnInit();
		}

		/// <summary>
 		/// Email address for the customer support
		/// </summary>
		[Alias("email_address", IsNullable = true)]
		[ProtoBuf.ProtoMember(1, Name = "email_address")]
		[ProtoBuf.NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("email_address")]
		[System.Text.Json.Serialization.JsonPropertyName("email_address")]
		public string EmailAddress
		{
			get
			{
				return _EmailAddressField;
			}
			set
			{
				_EmailAddressField = Validator.ValidateAndReturn<BookSupport, string>(this, "email_address", value, true);
			}
		}

		/// <summary>
 		/// Phone number of the customer support
		/// </summary>
		[Alias("phone_number", IsNullable = true)]
		[ProtoBuf.ProtoMember(2, Name = "phone_number")]
		[ProtoBuf.NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("phone_number")]
		[System.Text.Json.Serialization.JsonPropertyName("phone_number")]
		public string PhoneNumber
		{
			get
			{
				return _PhoneNumberField;
			}
			set
			{
				_PhoneNumberField = Validator.ValidateAndReturn<BookSupport, string>(this, "phone_number", value, true);
			}
		}

		/// <summary>
 		/// The URL of the help page for the customer support
		/// </summary>
		[Alias("url", IsNullable = true)]
		[ProtoBuf.ProtoMember(3, Name = "url")]
		[ProtoBuf.NullWrappedValue]
		[Newtonsoft.Json.JsonProperty("url")]
		[System.Text.Json.Serialization.JsonPropertyName("url")]
		public string Url
		{
			get
			{
				return _UrlField;
			}
			set
			{
				_UrlField = Validator.ValidateAndReturn<BookSupport, string>(this, "url", value, true);
			}
		}
		IDictionary<string, object> IValidatableInternal.ErrorMap
		{
			get;
		} = new global::System.Collections.Generic.Dictionary<string, object>();
		public static bool operator ==(BookSupport left, BookSupport right)
		{
			return object.Equals(left, right);
		}
		public static bool operator !=(BookSupport left, BookSupport right)
		{
			return !object.Equals(left, right);
		}
		public bool Equals(BookSupport other)
		{
			return (other != null) && GetUniqueKeys().Equals(other.GetUniqueKeys());
		}
		public override bool Equals(object obj)
		{
			return this.Equals(obj as BookSupport);
		}
		public override int GetHashCode()
		{
			return GetUniqueKeys().GetHashCode();
		}
		IImmutableDictionary<string, object> IValidatable.Validate(string groupName)
		{
			return Validator.ConvertErrorMap(this, null, groupName);
		}
		object GetUniqueKeys()
		{
			return new
			{
				EmailAddress,
				PhoneNumber,
				Url
			};
		}
		void SetUniqueKeys(object value)
		{
			EmailAddress = ((dynamic)value).EmailAddress;
			PhoneNumber = ((dynamic)value).PhoneNumber;
			Url = ((dynamic)value).Url;
		}
    }
}

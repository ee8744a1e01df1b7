/*
 * Carries an account's credentials and device details for authentication. It can be serialized as
 * XML under the root and type name AWAuthenticationRequest, and also through data-contract
 * serialization. The parameterless constructor serves serializers that create the object and then
 * set its properties. The other two constructors copy their arguments into the properties, and the
 * longer one also sets Identifier. Every property is public read-write and marked both XmlElement
 * and DataMember, so each one takes part in both kinds of serialization.
 */
namespace EvviNo.Hub.Sdk.Console.Authentication
{
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using EvviNo.Hub.Sdk.Enums;

    [XmlRoot(ElementName = "AWAuthenticationRequest")]
    [XmlType(TypeName = "AWAuthenticationRequest")]
    [DataContract]
    [ExcludeFromCodeCoverage]
    public sealed class AuthenticatorAccount : IAuthenticatorAccount
    {
        public AuthenticatorAccount()
        {
        }

        /// <summary>
        /// This overload leaves Identifier at its default of 0.
        /// </summary>
        public AuthenticatorAccount(
            string username,
            string password,
            string activationCode,
            string udid,
            DeviceType deviceType,
            string bundleid,
            string requestingApp,
            string authenticationType,
            string authenticationGroup,
            string token)
        {
            this.Username = username;
            this.Password = password;
            this.ActivationCode = activationCode;
            this.Udid = udid;
            this.DeviceType = deviceType;
            this.BundleId = bundleid;
            this.RequestingApp = requestingApp;
            this.AuthenticationType = authenticationType;
            this.AuthenticationGroup = authenticationGroup;
            this.Token = token;
        }

        public AuthenticatorAccount(
            string username,
            string password,
            string activationCode,
            string udid,
            DeviceType deviceType,
            string bundleid,
            string requestingApp,
            string authenticationType,
            string authenticationGroup,
            string token,
            int identifier)
        {
            this.Username = username;
            this.Password = password;
            this.ActivationCode = activationCode;
            this.Udid = udid;
            this.DeviceType = deviceType;
            this.BundleId = bundleid;
            this.RequestingApp = requestingApp;
            this.AuthenticationType = authenticationType;
            this.AuthenticationGroup = authenticationGroup;
            this.Token = token;
            this.Identifier = identifier;
        }

        /// <summary>
        /// With no element name given, XmlSerializer uses the property name, so this is written as
        /// an ActivationCode element.
        /// </summary>
        [XmlElement]
        [DataMember]
        public string ActivationCode { get; set; }

        [XmlElement]
        [DataMember]
        public string AuthenticationGroup { get; set; }

        [XmlElement]
        [DataMember]
        public string AuthenticationType { get; set; }

        [XmlElement]
        [DataMember]
        public string BundleId { get; set; }

        /// <summary>
        /// XmlSerializer writes this enum by its member name, not its number.
        /// </summary>
        [XmlElement]
        [DataMember]
        public DeviceType DeviceType { get; set; }

        /// <summary>
        /// As an int, Identifier is always serialized, and a value that was never set appears as 0.
        /// </summary>
        [XmlElement]
        [DataMember]
        public int Identifier { get; set; }

        [XmlElement]
        [DataMember]
        public string Password { get; set; }

        [XmlElement]
        [DataMember]
        public string RequestingApp { get; set; }

        [XmlElement]
        [DataMember]
        public string Token { get; set; }

        [XmlElement]
        [DataMember]
        public string Udid { get; set; }

        [XmlElement]
        [DataMember]
        public string Username { get; set; }
    }
}

/*
 * Turns a Wi-Fi profile's key/value settings into SyncML command text: Replace commands that
 * install a WLAN profile XML and an optional proxy, and Delete commands that remove the profile.
 * For install, GenerateInstallPayload picks the first payload dictionary of the Wi-Fi type.
 * CheckAllWifiSettings and its chained switches copy each key into the passed XSD objects or into
 * instance fields. AddWifiSettingToXML then serializes the WLAN profile, HTML-encodes it and
 * appends one Replace, and the protocol updaters serialize OneX EAP blocks and splice them in
 * after the encoded authEncryption closing tag. The instance fields are the shared state between
 * parsing and building, so parsing must run first; commandPattern is set at the start of each
 * public call and read by every identifier built after it.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Serialization;
    using LanvaRen.UEM.SyncML.Generator.Implementations;
    using LanvaRen.UEM.SyncML.Generator.Interfaces;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
    using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
    using LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.ProfileBaseXSD;
    using LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.WifiXsd;
    using Newtonsoft.Json;

    /// <summary>
    /// Represents the WiFi Payload implementation of <see cref="IPayloadGenerator"/>
    /// </summary>
    public class WifiPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// Command format for removing an existing Wi-Fi profile
        /// </summary>
        private const string CommandToRemoveWiFiProfile = "<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./cimv2/MDM_WirelessProfileXml/MDM_WirelessProfileXml.Name=%22{1}%22</LocURI></Target></Item></Delete>";

        /// <summary>
        /// Value for <see cref="WifiPayloadGenerator.cacheUserData"/>
        /// </summary>
        private readonly bool cacheUserData = true;

        /// <summary>
        /// Command format for removing an existing Wi-Fi V2 profile
        /// </summary>
        private const string CommandToRemoveWiFiV2Profile = "<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./Vendor/MSFT/WiFi/Profile/{1}/WlanXml</LocURI></Target></Item></Delete>";

        /// <summary>
        /// Represents Pattern for every commands
        /// </summary>
        private string commandPattern = string.Empty;

        /// <summary>
        /// Provides transaction identifiers.
        /// </summary>
        private readonly ITransactionProvider transactionProvider;

        /// <summary>
        /// Represents URL key
        /// </summary>
        private string url;

        /// <summary>
        /// Represents inner Identity key
        /// </summary>
        private string innerIdentity;

        /// <summary>
        /// Represents port key
        /// </summary>
        private string port;

        /// <summary>
        /// Represents UserName key
        /// </summary>
        private string userName;

        /// <summary>
        /// Represents password key
        /// </summary>
        private string password;

        /// <summary>
        /// Represents trust key
        /// </summary>
        private string[] trust;

        /// <summary>
        /// Represents trustList key
        /// </summary>
        private string trustList;

        /// <summary>
        /// Represents wPACustomPayload key
        /// </summary>
        private string wPACustomPayload;

        /// <summary>
        /// Represents proxy key
        /// </summary>
        private bool proxy;

        /// <summary>
        /// Represents IsOpen flag whether WiFi security is open or not
        /// </summary>
        private bool isOpen;

        /// <summary>
        /// Represents IsEnterprise flag
        /// </summary>
        private bool isEnterprise;

        /// <summary>
        /// Represents IsCustom flag
        /// </summary>
        private bool isCustom;

        /// <summary>
        /// Represents AllowTrustExceptions flag
        /// </summary>
        private bool allowTrustExceptions;

        /// <summary>
        /// Represents EAPTLS flag
        /// </summary>
        private bool eapTls;

        /// <summary>
        /// Represents EAPTTTLS flag
        /// </summary>
        private bool eapTtls;

        /// <summary>
        /// Represents MSPEAP flag
        /// </summary>
        private bool msPeap;

        /// <summary>
        /// Represents Crypto Binding key
        /// </summary>
        private bool requireCryptoBinding;

        /// <summary>
        /// Represents WinLogOnCredentials key
        /// </summary>
        private bool useWinLogOnCredentials;

        /// <summary>
        /// Represents DisableUserPromptforServerValidation flag
        /// </summary>
        private bool disableUserPromptforServerValidation;

        /// <summary>
        /// Represents PerformServerValidation key
        /// </summary>
        private bool performServerValidation;

        /// <summary>
        /// Represents AcceptServerNames key
        /// </summary>
        private bool acceptServerNames;

        /// <summary>
        /// Represents DifferentUserName key
        /// </summary>
        private bool differentUserName;

        /// <summary>
        /// Represents EnableQuarantineChecks key
        /// </summary>
        private bool enableQuarantineChecks;

        /// <summary>
        /// Represents Fast Reconnect key
        /// </summary>
        private bool fastReconnect = true;

        /// <summary>
        /// Represents IdentityPrivacy key
        /// </summary>
        private bool identityPrivacy = true;

        /// <summary>
        /// Represents InnerEapOptional key
        /// </summary>
        private bool innerEapOptional;

        /// <summary>
        /// Represents Anonymous Identity key
        /// </summary>
        private string anonymousIdentity;

        /// <summary>
        /// Initializes a new instance of the <see cref="WifiPayloadGenerator" /> class.
        /// </summary>
        /// <param name="transactionProvider">Transaction provider</param>
        public WifiPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            // A caller may pass null, and then a TransactionProvider is created here, so
            // transactionProvider is never null inside the class and the identifier code does not
            // check it.
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        #region Properties
        
        /// <summary>
        /// Gets a value indicating whether the generated remove payload can be safely cached or not.
        /// </summary>
        public bool IsRemovePayloadCacheable => true;
        #endregion

        #region Public API

        /// <summary>
        /// Generate install or supervised payload based on passed parameters.
        /// </summary>
        /// <param name="profileContextData">Profile context data</param>
        /// <param name="deviceContext">Device Context</param>
        /// <returns>install or supervised payload generated separate with command separator.</returns>
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // Stored in a field because AddWifiSettingToXML and GetIdentifier read the prefix from
            // the instance rather than from a parameter, so it must be set before either runs.
            this.commandPattern = profileContextData.CommandPrefix;
            // With prefix "P" and transaction id 5 this gives "P.5"; with a null or empty prefix
            // it gives just "5". This identifier is used only by the proxy command, because
            // AddWifiSettingToXML reads its own from the provider.
            var identifier = string.IsNullOrEmpty(this.commandPattern) ? this.transactionProvider.GetTransactionIdentifier : string.Format("{0}.{1}", this.commandPattern, this.transactionProvider.GetTransactionIdentifier);

            // First throws InvalidOperationException when no dictionary has this PayloadType. The
            // indexer throws KeyNotFoundException for any dictionary reached before the match that
            // lacks a PayloadType key. Only the first Wi-Fi dictionary is installed, while the
            // remove path loops over all of them.
            var wifiPayloadGroup = profileContextData.ProfilePayloadSettings.ProfilePayload.First(x => x["PayloadType"] == "com.lanvaren.winrt.wifi");
            // These four objects start empty and CheckAllWifiSettings fills them in place;
            // AddWifiSettingToXML then copies values out of them into the objects it serializes.
            var wlanProfile = new WLANProfile();
            var authEncryption = new WLANProfileMSMSecurityAuthEncryption();
            var security = new WLANProfileMSMSecuritySharedKey();
            // Has a single slot, and only HiddenNetworkSettings places an SSIDConfig in it, so the
            // slot stays null when that key is missing or holds another value.
            var ssidConfigArray = new WLANProfileSSIDConfig[1];
            // {0} and {4} wrap the item in the Replace tags, {5} is the CmdID, {1} the LocURI, {2}
            // the Meta content and {3} the Data. The format calls below pass the arguments in this
            // order.
            var replaceCommand = "{0}<CmdID>{5}</CmdID><Item><Target><LocURI>{1}</LocURI></Target><Meta>{2}</Meta><Data>{3}</Data></Item>{4}";
            var metaXML = " <Format xmlns=\"syncml:metinf\">xml</Format><Type xmlns=\"syncml:metinf\">text/plain</Type>";
            // User mode applies only when ProfileContext matches the name of Context.User ignoring
            // case, such as "user" or "USER". Any other value selects machine mode. The chosen
            // enum value is serialized into every generated OneX block.
            var oneXAuthMode = profileContextData.ProfilePayloadSettings.ProfileContext.Equals(Context.User.ToString(), StringComparison.OrdinalIgnoreCase) ? WifiXsd.OneXAuthMode.user : WifiXsd.OneXAuthMode.machine;
            var replaceKey = "<Replace>";
            var replaceKeyEnd = "</Replace>";
            var localUriWifi = new StringBuilder(string.Empty);
            var proxyData = new StringBuilder(string.Empty);

            // Parsing comes first because every later step reads the fields it sets. isEnterprise
            // and isOpen decide the security section, and the protocol flags, trust list and
            // validation flags steer the updaters.
            this.CheckAllWifiSettings(wifiPayloadGroup, authEncryption, wlanProfile, security, ssidConfigArray);
            // The appended Data is HTML-encoded WLAN XML, so its authEncryption closing tag
            // appears as "&lt;/authEncryption&gt;". That encoded text holds the marker the three
            // updaters below replace, which is why they run after this call.
            this.AddWifiSettingToXML(authEncryption, localUriWifi, security, wlanProfile, ssidConfigArray, deviceContext.ModelFamily);

            // A non-empty trust list turns off the server-validation prompt and overrides the
            // DisableUserPromptforServerValidation key. This has to happen before the updaters,
            // which copy the flag into their ServerValidation elements.
            if (!string.IsNullOrEmpty(this.trustList))
            {
                this.disableUserPromptforServerValidation = true;
            }

            // Checked after the trust list so that TLSAllowTrustExceptions wins: when both a trust
            // list and this flag are set, the prompt flag ends up false.
            if (this.allowTrustExceptions)
            {
                this.disableUserPromptforServerValidation = false;
            }

            // These three updaters each splice their OneX XML in right after the encoded
            // "/authEncryption&gt;" marker, and each Replace hits every occurrence of it. If more
            // than one protocol flag is set, the blocks stack after the marker in reverse call
            // order.
            this.UpdatePayloadForEapTlsProtocol(localUriWifi, oneXAuthMode);
            this.UpdatePayloadForMSPEAPProtocol(localUriWifi, oneXAuthMode);
            // Besides the custom OneX block, this call adds TrustedRootCA entries after every
            // encoded empty ServerNames tag, so it has to run last to see the tags the two
            // previous updaters wrote.
            this.UpdatePayloadForCustomProtocol(localUriWifi, oneXAuthMode);

            // The cast compares enum underlying values, so only families ordered below
            // Win10Desktop get a proxy Replace. For Win10Desktop and later, the WifiProxy, URL and
            // Port keys produce no output.
            if (this.proxy && (int)deviceContext.ModelFamily < (int)ModelFamily.Win10Desktop)
            {
                // Builds "url:port" as given. URL "proxy" with Port "8080" gives "proxy:8080", and
                // a missing URL or Port appends nothing for that part, leaving ":8080" or
                // "proxy:".
                proxyData.Append(this.url);
                proxyData.Append(":");
                proxyData.Append(this.port);
                // The profile name is percent-escaped for the LocURI, so "My Net" becomes
                // "My%20Net". Unlike the WLAN Replace, this LocURI is not HTML-encoded, and the
                // meta keeps the xml format with the text/plain type.
                localUriWifi.Append(string.Format(replaceCommand, replaceKey, string.Format("./Vendor/MSFT/WiFi/Profile/{0}/Proxy", Uri.EscapeDataString(wlanProfile.name)), metaXML, proxyData, replaceKeyEnd, identifier));
            }

            // XmlWriter over a StringWriter declares utf-16, and after HTML-encoding that
            // declaration has this escaped form. AppendOneXXml already cleared the OneX blocks'
            // declarations, so this removes the one from the WLAN profile XML.
            localUriWifi.Replace("&lt;?xml version=&quot;1.0&quot; encoding=&quot;utf-16&quot;?&gt;", string.Empty);
            // Only encoded quotes are turned back into plain quotes; &lt; and &gt; stay escaped,
            // so the Data still carries the profile as escaped text whose attribute values use
            // plain quotes. This runs over the whole builder, including the LocURIs and the
            // encoded custom payload.
            localUriWifi.Replace("&quot;", "\"");
            return localUriWifi.ToString();
        }

        /// <summary>
        /// Generate remove payload based in passed parameter.
        /// </summary>
        /// <param name="profileContextData">Profile Context Data</param>
        /// <param name="deviceContext">Device Context</param>
        /// <returns>remove payload generated separated with command separator.</returns>
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // Unlike install, every Wi-Fi dictionary is handled here; when there is none, the
            // empty string is returned.
            var removePayload = new StringBuilder();
            // Set before the GetIdentifier calls below, since that method reads the prefix from
            // this field.
            this.commandPattern = profileContextData.CommandPrefix;
            foreach (var wifiPayloadGroup in profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == "com.lanvaren.winrt.wifi"))
            {
                // The indexer throws KeyNotFoundException when a matching dictionary has no SSID
                // key. The SSID is percent-escaped first, as the install LocURI does with the
                // profile name, so "My Net" becomes "My%20Net" before it is HTML-encoded.
                var ssid = System.Text.Encodings.Web.HtmlEncoder.Default.Encode(Uri.EscapeDataString(wifiPayloadGroup["SSID"]));
                // Two Delete commands go out per SSID, one for each LocURI form the install path
                // can write, whatever the device family. Each command calls GetIdentifier
                // separately, so each CmdID comes from its own provider read.
                removePayload.Append(string.Format(WifiPayloadGenerator.CommandToRemoveWiFiProfile, this.GetIdentifier(), ssid));
                removePayload.Append(string.Format(WifiPayloadGenerator.CommandToRemoveWiFiV2Profile, this.GetIdentifier(), ssid));
            }

            return removePayload.ToString();
        }
        #endregion

        /// <summary>
        /// Method to Update Payload For Custom Protocol  LOcalURI Payload.
        /// </summary>
        /// <param name="wifiPayload">WifiPayload StringBuilder</param>
        /// <param name="authMode">WifiPayload AuthMode</param>
        private void UpdatePayloadForCustomProtocol(StringBuilder wifiPayload, OneXAuthMode authMode)
        {
            // The template is already HTML-encoded so the block fits the encoded profile text it
            // is spliced into. {0} receives the authMode enum value, user or machine, and {1} the
            // custom payload.
            var customPayloadCommand = "&lt;OneX xmlns=&quot;http://www.microsoft.com/networking/OneX/v1&quot;&gt;&lt;authMode&gt;{0}&lt;/authMode&gt;{1}&lt;/OneX&gt;";
            // Requires WPA or WPA2 authentication, which sets isEnterprise, as well as isCustom,
            // which either the WPACustomPayLoad key or a Protocols value of Custom sets.
            if (this.isEnterprise && this.isCustom)
            {
                // The custom payload is HTML-encoded so its markup travels as escaped text like
                // the rest of the profile. The template variable is reused to hold the filled
                // string.
                customPayloadCommand = string.Format(customPayloadCommand, authMode, System.Text.Encodings.Web.HtmlEncoder.Default.Encode(this.wPACustomPayload));
                var customNewData = new StringBuilder(string.Empty);
                customNewData.Append("/authEncryption&gt;");
                customNewData.Append(customPayloadCommand);
                // Every encoded authEncryption closing tag gets the custom block appended after
                // it. Replace changes the caller's builder in place and returns that same builder.
                wifiPayload = wifiPayload.Replace("/authEncryption&gt;", customNewData.ToString());
            }

            // Runs whenever a trust list is set and the profile is not custom, whatever the
            // protocol flags are. The marker is the encoded form of an empty element that
            // XmlWriter writes as "<ServerNames />".
            if (!string.IsNullOrEmpty(this.trustList) && !this.isCustom)
            {
                var sNewData = new StringBuilder(string.Empty);
                sNewData.Append("ServerNames /&gt;");
                // Inserts one TrustedRootCA element per entry from the comma split, with the entry
                // text as is. "a,b" yields "a" and "b", while "a, b" keeps the leading space in
                // the second entry.
                for (var i = 0; this.trust.Length > i; i++)
                {
                    sNewData.Append("&lt;TrustedRootCA&gt;" + this.trust[i] + "&lt;/TrustedRootCA&gt;");
                }

                // Every matching empty ServerNames tag in the builder receives the same list, so
                // with more than one EAP block each block gets its own copy.
                wifiPayload.Replace("ServerNames /&gt;", sNewData.ToString());
            }
        }

        /// <summary>
        /// Method to Update Payload For MSPEAP Protocol  LOcalURI Payload.
        /// </summary>
        /// <param name="wifiPayload">WifiPayload StringBuilder</param>
        /// <param name="authMode">WifiPayload AuthMode</param>
        private void UpdatePayloadForMSPEAPProtocol(StringBuilder wifiPayload, WifiXsd.OneXAuthMode authMode)
        {
            // String.Equals here is ordinal and case-sensitive, so InnerIdentity must be exactly
            // "MSCHAPv2"; other spellings produce no PEAP block.
            if (this.msPeap && this.innerIdentity.Equals("MSCHAPv2"))
            {
                // The prompt flag is read after GenerateInstallPayload has applied the trust-list
                // and trust-exception overrides.
                var username1 = new ServerValidationParameters1
                {
                    DisableUserPromptForServerValidation = this.disableUserPromptforServerValidation,
                    DisableUserPromptForServerValidationSpecified = true,
                    ServerNames = new ServerValidationParametersServerNames1()
                };

                // Only the Windows logon-credential choice is set for the inner method, and it is
                // marked as specified so XmlSerializer writes it even when false.
                var eapak1 = new EapType
                {
                    UseWinLogonCredentials = this.useWinLogOnCredentials,
                    UseWinLogonCredentialsSpecified = true
                };

                var peapExtensions1 = new PeapExtensionsTypeV2();

                var peapExtensions = new PeapExtensionsType
                {
                    AcceptServerName = this.acceptServerNames,
                    AcceptServerNameSpecified = true,
                    PerformServerValidation = this.performServerValidation,
                    PeapExtensionsV2 = peapExtensions1,
                    PerformServerValidationSpecified = true
                };

                // Wraps the inner settings with type "26"; UpdateXMLForMSPEA then places the whole
                // EapType2 inside an outer layer.
                var config1 = new BaseEapParameters
                {
                    Item = eapak1,
                    Type = "26"
                };

                // Unlike the EAP-TLS inner variant, InnerEapOptional is fixed to false here, and
                // quarantine checks follow the EnableQuarantineChecks key.
                var eapType = new EapType2
                {
                    Eap = config1,
                    EnableQuarantineChecks = this.enableQuarantineChecks,
                    FastReconnect = this.fastReconnect,
                    FastReconnectSpecified = true,
                    InnerEapOptional = false,
                    InnerEapOptionalSpecified = true,
                    PeapExtensions = peapExtensions,
                    RequireCryptoBinding = this.requireCryptoBinding,
                    ServerValidation = username1
                };

                // Shares the outer wrapping, serialization and splicing with the EAP-TLS inner
                // variant through this call.
                this.UpdateXMLForMSPEA(wifiPayload, authMode, eapType);
            }

            // Both checks read the same string, so at most one of the two PEAP variants is
            // appended.
            if (this.msPeap && this.innerIdentity.Equals("EAP-TLS"))
            {
                this.MSPEAPProtocolWithEapTls(wifiPayload, authMode);
            }
        }

        /// <summary>
        /// XMl updation for MSPEA
        /// </summary>
        /// <param name="wifiPayload">WiFi payload</param>
        /// <param name="authMode">OnnXAuthMode value</param>
        /// <param name="eaptype1">EaptType2</param>
        private void UpdateXMLForMSPEA(StringBuilder wifiPayload, OneXAuthMode authMode, EapType2 eaptype1)
        {
            // Builds the outer layer: the config and the method element both carry type 25, around
            // whichever inner EapType2 the caller built.
            var config3 = new BaseEapParameters
            {
                Type = "25",
                Item = eaptype1
            };

            var config2 = new Config1();
            config2.Item = config3;

            var eapMethod = new EapHostConfigEapMethod
            {
                AuthorId = 0,
                Type = 25,
                VendorId = 0,
                VendorType = 0
            };

            // EapHostConfig pairs the method identity with its parameters. The Config tag gets its
            // namespace later, in AppendOneXXml.
            var onexeapconfig = new OneXEAPConfig
            {
                EapHostConfig = new EapHostConfig
                {
                    EapMethod = eapMethod,
                    Config = config2
                }
            };

            // The PEAP block sets authPeriod and maxAuthFailures and marks authPeriod as
            // specified. cacheUserData is marked as not specified.
            var onex = new OneX
            {
                authMode = authMode,
                authModeSpecified = true,
                authPeriod = OneXAuthPeriod.Item1,
                maxAuthFailures = OneXMaxAuthFailures.Item100,
                authPeriodSpecified = true,
                cacheUserData = false,
                cacheUserDataSpecified = false,
                EAPConfig = onexeapconfig
            };

            this.AppendOneXXml(wifiPayload, onex);
        }

        /// <summary>
        /// Appends the one x xml.
        /// </summary>
        /// <param name="wifiPayload">The wifi payload.</param>
        /// <param name="onex">The onex.</param>
        private void AppendOneXXml(StringBuilder wifiPayload, OneX onex)
        {
            // The empty prefix makes the OneX namespace the default one, so the serialized
            // elements carry no prefix.
            var ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, "http://www.microsoft.com/networking/OneX/v1");
            var serializer = new XmlSerializer(typeof(OneX));
            var config = new StringBuilder();
            string onexser;
            using (var textwriter = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(textwriter))
                {
                    // XmlWriter over a StringWriter writes a declaration naming utf-16, which is
                    // removed after encoding.
                    serializer.Serialize(xmlWriter, onex, ns);
                    onexser = textwriter.ToString();
                }
            }

            // The OneX XML is HTML-encoded to match the encoded profile text that holds the
            // "/authEncryption&gt;" marker.
            config.Append(System.Text.Encodings.Web.HtmlEncoder.Default.Encode(onexser));
            // After encoding, the declaration has this escaped form, and it is cleared so the OneX
            // block can sit inside the profile text.
            config.Replace("&lt;?xml version=&quot;1.0&quot; encoding=&quot;utf-16&quot;?&gt;", string.Empty);
            // Adds the EapHostConfig namespace to every encoded Config opening tag that has no
            // attributes. A tag that already carries attributes does not match.
            config.Replace("&lt;Config&gt;", "&lt;Config xmlns=&quot;http://www.microsoft.com/provisioning/EapHostConfig&quot;&gt;");
            var newDatas = new StringBuilder(string.Empty);
            newDatas.Append("/authEncryption&gt;");
            newDatas.Append(config);
            // Appends the OneX block after every encoded authEncryption closing tag and keeps the
            // marker in place, so later updaters can still find it.
            wifiPayload.Replace("/authEncryption&gt;", newDatas.ToString());
        }

        /// <summary>
        /// MSPEAPProtocols the with eap TLS.
        /// </summary>
        /// <param name="wifiPayload">The wifi payload.</param>
        /// <param name="authMode">The authentication mode.</param>
        private void MSPEAPProtocolWithEapTls(StringBuilder wifiPayload, OneXAuthMode authMode)
        {
            // The client certificate is chosen by simple certificate selection, the same
            // credential source the other two TLS builders use.
            var bClientCertCselectionSimple = new CertSelection
            {
                SimpleCertSelection = true,
                SimpleCertSelectionSpecified = true
            };

            var bClientCreCred = new CredentialsSourceParameters
            {
                Item = bClientCertCselectionSimple
            };

            // Two server-validation objects of different types are built: this one, with
            // AcceptServerName set, goes on the PEAP layer, and the next one goes on the inner TLS
            // method.
            var username1 = new ServerValidationParameters1
            {
                DisableUserPromptForServerValidation = this.disableUserPromptforServerValidation,
                DisableUserPromptForServerValidationSpecified = true,
                ServerNames = new ServerValidationParametersServerNames1
                {
                    AcceptServerName = this.acceptServerNames,
                    AcceptServerNameSpecified = true
                }
            };

            var eaptls = new ServerValidationParameters
            {
                DisableUserPromptForServerValidation = this.disableUserPromptforServerValidation,
                DisableUserPromptForServerValidationSpecified = true,
                ServerNames = new ServerValidationParametersServerNames()
            };

            // Server validation, accepted server names and different-username on the inner TLS
            // method all follow the parsed keys, and TLSExtensions is left null.
            var eapTLS = new EapType1
            {
                AcceptServerName = this.acceptServerNames,
                AcceptServerNameSpecified = true,
                CredentialsSource = bClientCreCred,
                DifferentUsername = this.differentUserName,
                DifferentUsernameSpecified = true,
                PerformServerValidation = this.performServerValidation,
                PerformServerValidationSpecified = true,
                ServerValidation = eaptls,
                TLSExtensions = null
            };

            // Uses the same type value "13" as the plain EAP-TLS block built in
            // UpdatePayloadForEapTlsProtocol.
            var config3 = new BaseEapParameters
            {
                Item = eapTLS,
                Type = "13"
            };

            var peapExtensions1 = new PeapExtensionsTypeV2();

            var peapExtensions = new PeapExtensionsType
            {
                AcceptServerName = this.acceptServerNames,
                AcceptServerNameSpecified = true,
                PerformServerValidation = this.performServerValidation,
                PeapExtensionsV2 = peapExtensions1,
                PerformServerValidationSpecified = true
            };

            // Quarantine checks are always enabled here and InnerEapOptional follows the parsed
            // key, the reverse of the MSCHAPv2 variant.
            var eapType = new EapType2
            {
                Eap = config3,
                EnableQuarantineChecks = true,
                FastReconnect = this.fastReconnect,
                FastReconnectSpecified = true,
                RequireCryptoBinding = this.requireCryptoBinding,
                InnerEapOptional = this.innerEapOptional,
                InnerEapOptionalSpecified = true,
                PeapExtensions = peapExtensions,
                ServerValidation = username1
            };

            // Placed inside the same outer type-25 layer as the MSCHAPv2 variant.
            this.UpdateXMLForMSPEA(wifiPayload, authMode, eapType);
        }

        /// <summary>
        /// Update payload for Eap TLS Protocol
        /// </summary>
        /// <param name="wifiPayload">Wifipayload string builder</param>
        /// <param name="authMode">Auth mode to be used</param>
        private void UpdatePayloadForEapTlsProtocol(StringBuilder wifiPayload, OneXAuthMode authMode)
        {
            // Independent of the other protocol flags: a Protocols value of EAPTLS adds this
            // block.
            if (this.eapTls)
            {
                var bClientCertCselectionSimple = new CertSelection
                {
                    SimpleCertSelection = true,
                    SimpleCertSelectionSpecified = true
                };

                var bClientCreCred = new CredentialsSourceParameters
                {
                    Item = bClientCertCselectionSimple
                };

                // Server validation with a new, unfilled ServerNames object and the prompt flag as
                // overridden by GenerateInstallPayload.
                var username1 = new ServerValidationParameters
                {
                    DisableUserPromptForServerValidation = this.disableUserPromptforServerValidation,
                    DisableUserPromptForServerValidationSpecified = true,
                    ServerNames = new ServerValidationParametersServerNames()
                };

                // PerformServerValidation is fixed to true here, unlike the PEAP and TTLS
                // variants, which take it from the parsed key.
                var eapTLS = new EapType1
                {
                    AcceptServerName = this.acceptServerNames,
                    AcceptServerNameSpecified = true,
                    CredentialsSource = bClientCreCred,
                    DifferentUsername = this.differentUserName,
                    DifferentUsernameSpecified = true,
                    PerformServerValidation = true,
                    PerformServerValidationSpecified = true,
                    ServerValidation = username1,
                    TLSExtensions = null
                };

                var config3 = new BaseEapParameters
                {
                    Type = "13",
                    Item = eapTLS
                };

                var config2 = new Config1();
                config2.Item = config3;

                // Only Type and AuthorId are assigned, so VendorId and VendorType keep their
                // defaults.
                var eapMethod = new EapHostConfigEapMethod
                {
                    Type = 13,
                    AuthorId = 0
                };

                var onexeapconfig = new OneXEAPConfig
                {
                    EapHostConfig = new EapHostConfig
                    {
                        Config = config2,
                        EapMethod = eapMethod
                    }
                };

                // authPeriod and cacheUserData are both marked as not specified in this block.
                var onex = new OneX
                {
                    authMode = authMode,
                    authModeSpecified = true,
                    authPeriodSpecified = false,
                    cacheUserData = this.cacheUserData,
                    cacheUserDataSpecified = false,
                    EAPConfig = onexeapconfig
                };

                this.AppendOneXXml(wifiPayload, onex);
            }

            // Two exact-match checks on innerIdentity; since the field holds one value, at most
            // one TTLS variant runs.
            if (this.eapTtls && this.innerIdentity.Equals("EAP-TLS"))
            {
                this.WithEapTlsIdentity(wifiPayload, authMode);
            }

            if (this.eapTtls && this.innerIdentity.Equals("MSCHAPv2"))
            {
                this.WithMsChapV2Identity(wifiPayload, authMode);
            }
        }

        /// <summary>
        /// Withs the ms chap v2 identity.
        /// </summary>
        /// <param name="wifiPayload">The wifi payload.</param>
        /// <param name="authMode">The authentication mode.</param>
        private void WithMsChapV2Identity(StringBuilder wifiPayload, OneXAuthMode authMode)
        {
            // The TTLS prompt is written as enabled, with DisablePrompt false, whatever the parsed
            // prompt flag is, and no server names are set.
            var eapttls = new EapTtlsServerValidation
            {
                DisablePrompt = false,
                DisablePromptSpecified = true,
                ServerNames = null
            };

            // The parsed Username and Password are placed into the serialized inner-method XML
            // together with the logon-credential choice.
            var eap = new EapType
            {
                UseWinLogonCredentials = this.useWinLogOnCredentials,
                UseWinLogonCredentialsSpecified = true,
                Username = this.userName,
                Password = this.password
            };

            // The phase-1 anonymous identity is the fixed text "anonymous", while the TLS variant
            // uses the AnonymousIdentity key.
            var eapttls1 = new EapTtlsPhase1Identity
            {
                AnonymousIdentity = "anonymous",
                IdentityPrivacy = this.identityPrivacy,
                IdentityPrivacySpecified = true
            };

            var config3 = new BaseEapParameters
            {
                Item = eap,
                Type = "26"
            };

            var config2 = new Config1();
            config2.Item = config3;

            // Two method identities are built: this one, AuthorId 311 with type 21, describes the
            // outer method, and the next one, type 26, describes the inner method.
            var config2key1 = new EapHostConfigEapMethod
            {
                AuthorId = 311,
                Type = 21,
                VendorId = 0,
                VendorType = 0
            };

            var config2key = new EapHostConfigEapMethod
            {
                AuthorId = 0,
                Type = 26,
                VendorId = 0,
                VendorType = 0
            };

            // The inner EapHostConfig pairs the type-26 identity with the Config built above.
            var eapHostConfig = new EapHostConfig();
            eapHostConfig.EapMethod = config2key;
            eapHostConfig.Config = config2;

            var eapttls2 = new EapTtlsPhase2Authentication
            {
                EapHostConfig = eapHostConfig
            };

            var eapttlsdata = new EapTtls
            {
                Phase1Identity = eapttls1,
                Phase2Authentication = eapttls2,
                ServerValidation = eapttls
            };

            // Reassigning config2 does not affect eapHostConfig, which still refers to the first
            // Config1; the new one wraps the whole EapTtls structure for the outer level.
            config2 = new Config1();
            config2.Item = eapttlsdata;

            // At the outer level, the outer method identity is paired with the TTLS config holding
            // phase 1, phase 2 and server validation.
            var onexeapconfig = new OneXEAPConfig
            {
                EapHostConfig = new EapHostConfig
                {
                    EapMethod = config2key1,
                    Config = config2
                }
            };

            // Uses the same authPeriod, failure limit and cacheUserData settings as the PEAP outer
            // block.
            var onex = new OneX
            {
                authMode = authMode,
                authModeSpecified = true,
                authPeriod = OneXAuthPeriod.Item1,
                maxAuthFailures = OneXMaxAuthFailures.Item100,
                authPeriodSpecified = true,
                cacheUserData = false,
                cacheUserDataSpecified = false,
                EAPConfig = onexeapconfig
            };

            this.AppendOneXXml(wifiPayload, onex);
        }

        /// <summary>
        /// Withs the eap TLS identity.
        /// </summary>
        /// <param name="wifiPayload">The wifi payload.</param>
        /// <param name="authMode">The authentication mode.</param>
        private void WithEapTlsIdentity(StringBuilder wifiPayload, OneXAuthMode authMode)
        {
            var bClientCertCselectionSimple = new CertSelection
            {
                SimpleCertSelection = true,
                SimpleCertSelectionSpecified = true
            };

            var bClientCreCred = new CredentialsSourceParameters
            {
                Item = bClientCertCselectionSimple
            };

            // For the inner TLS method, AcceptServerName is set on the ServerNames object but
            // marked as not specified.
            var username1 = new ServerValidationParameters
            {
                DisableUserPromptForServerValidation = this.disableUserPromptforServerValidation,
                DisableUserPromptForServerValidationSpecified = true,
                ServerNames = new ServerValidationParametersServerNames
                {
                    AcceptServerName = this.acceptServerNames,
                    AcceptServerNameSpecified = false
                }
            };

            // Unlike the MSCHAPv2 variant, the TTLS prompt here follows the parsed prompt flag
            // after the trust-list overrides.
            var eapttls = new EapTtlsServerValidation
            {
                DisablePrompt = this.disableUserPromptforServerValidation,
                DisablePromptSpecified = true,
                ServerNames = null
            };

            var eaptls = new EapType1
            {
                AcceptServerName = this.acceptServerNames,
                AcceptServerNameSpecified = true,
                CredentialsSource = bClientCreCred,
                DifferentUsername = this.differentUserName,
                DifferentUsernameSpecified = true,
                PerformServerValidation = this.performServerValidation,
                PerformServerValidationSpecified = true,
                ServerValidation = username1,
                TLSExtensions = null
            };

            // Takes the AnonymousIdentity key's value, and the field holds null when the key is
            // absent.
            var eapttls1 = new EapTtlsPhase1Identity
            {
                AnonymousIdentity = this.anonymousIdentity,
                IdentityPrivacy = this.identityPrivacy,
                IdentityPrivacySpecified = true
            };

            var config3 = new BaseEapParameters
            {
                Item = eaptls,
                Type = "13"
            };

            var config2 = new Config1();
            config2.Item = config3;

            var config2key1 = new EapHostConfigEapMethod
            {
                AuthorId = 311,
                Type = 21,
                VendorId = 0,
                VendorType = 0
            };

            // The inner method identity has type 13, matching the inner config. The outer identity
            // repeats the AuthorId 311, type 21 pair of the MSCHAPv2 variant.
            var config2key = new EapHostConfigEapMethod
            {
                AuthorId = 0,
                Type = 13,
                VendorId = 0,
                VendorType = 0
            };

            var eapHostConfig = new EapHostConfig();
            eapHostConfig.EapMethod = config2key;
            eapHostConfig.Config = config2;

            var eapttls2 = new EapTtlsPhase2Authentication
            {
                EapHostConfig = eapHostConfig
            };

            var eapttlsdata = new EapTtls
            {
                Phase1Identity = eapttls1,
                Phase2Authentication = eapttls2,
                ServerValidation = eapttls
            };

            // As in the MSCHAPv2 variant, reassigning the variable leaves eapHostConfig with the
            // first Config1.
            config2 = new Config1();
            config2.Item = eapttlsdata;

            var onexeapconfig = new OneXEAPConfig
            {
                EapHostConfig = new EapHostConfig
                {
                    EapMethod = config2key1,
                    Config = config2
                }
            };

            // authPeriod is marked as not specified here, unlike in the MSCHAPv2 variant.
            var onex = new OneX
            {
                authMode = authMode,
                authModeSpecified = true,
                authPeriodSpecified = false,
                cacheUserData = false,
                cacheUserDataSpecified = false,
                EAPConfig = onexeapconfig
            };

            this.AppendOneXXml(wifiPayload, onex);
        }

        /// <summary>
        /// Method to Add Wifi Setting To XML for Local uri payload.
        /// </summary>
        /// <param name="authEncryption">WLAN Profile MSM Security Auth Encryption object</param>
        /// <param name="wifiPayload">WifiPayload string builder</param>
        /// <param name="security">WLAN Profile MSM Security Shared Key object</param>
        /// <param name="wlanProfile">WLAN Profile object</param>
        /// <param name="ssidConfigArray">WLAN Profile SSID Config Array</param>
        /// <param name="modelFamily">The model family.</param>
        private void AddWifiSettingToXML(WLANProfileMSMSecurityAuthEncryption authEncryption, StringBuilder wifiPayload, WLANProfileMSMSecuritySharedKey security, WLANProfile wlanProfile, WLANProfileSSIDConfig[] ssidConfigArray, ModelFamily modelFamily)
        {
            var replaceKey = "<Replace>";
            var replaceKeyEnd = "</Replace>";
            // Follows the same rule as GetIdentifier and reads the prefix that
            // GenerateInstallPayload stored.
            var identifier = string.IsNullOrEmpty(this.commandPattern) ? this.transactionProvider.GetTransactionIdentifier : string.Format("{0}.{1}", this.commandPattern, this.transactionProvider.GetTransactionIdentifier);
            var replaceCommand = "{0}<CmdID>{5}</CmdID><Item><Target><LocURI>{1}</LocURI></Target><Meta>{2}</Meta><Data>{3}</Data></Item>{4}";
            var metaXML = " <Format xmlns=\"syncml:metinf\">xml</Format><Type xmlns=\"syncml:metinf\">text/plain</Type>";
            // The default target for families below Win10Desktop; the SSID fills {0} between the
            // %22 pairs.
            var wifiLocalUriPathCommand = "./cimv2/MDM_WirelessProfileXml/MDM_WirelessProfileXml.Name=%22{0}%22/ProfileXml";
            var wifiLocalUriCommand = "./Vendor/MSFT/WiFi/Profile/{0}/WlanXml";
            var wifiLocalUriPathCommands = "<Format xmlns=\"syncml:metinf\">chr</Format>";
            // A fresh authEncryption copies the parsed authentication and encryption. useOneX is
            // always written and follows isEnterprise, so WPA and WPA2 get true and every other
            // authentication gets false.
            var authEncryptions = new WLANProfileMSMSecurityAuthEncryption
            {
                authentication = authEncryption.authentication,
                encryption = authEncryption.encryption,
                useOneX = this.isEnterprise,
                useOneXSpecified = true
            };

            // The key material is written as a passphrase, with protected set to false.
            var securitykey = new WLANProfileMSMSecuritySharedKey
            {
                keyMaterial = security.keyMaterial,
                keyType = WLANProfileMSMSecuritySharedKeyKeyType.passPhrase,
                @protected = false
            };

            var wifiSecurity = new WLANProfileMSMSecurity();
            wifiSecurity.authEncryption = authEncryptions;
            // Only profiles that are neither enterprise nor open get a shared key, for example
            // WPA2PSK. Open, WPA and WPA2 profiles carry only authEncryption.
            if (!this.isEnterprise && !this.isOpen)
            {
                wifiSecurity.sharedKey = securitykey;
            }

            var profileMSM = new WLANProfileMSM
            {
                security = wifiSecurity
            };

            // connectionType is always ESS. connectionMode comes from AutoJoin and is always
            // written, so without that key the enum's default value is serialized.
            var wifiProfile = new WLANProfile()
            {
                name = wlanProfile.name,
                SSIDConfig = ssidConfigArray,
                connectionType = WLANProfileConnectionType.ESS,
                connectionModeSpecified = true,
                connectionMode = wlanProfile.connectionMode,
                MSM = profileMSM
            };

            // The WLAN profile namespace is made the default one, so the elements carry no prefix.
            var ns = new XmlSerializerNamespaces();
            ns.Add(string.Empty, "http://www.microsoft.com/networking/WLAN/profile/v1");
            var serializer = new XmlSerializer(typeof(WLANProfile));
            var config = new StringBuilder();
            string wlanProfileString;
            using (var textwriter = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(textwriter))
                {
                    serializer.Serialize(xmlWriter, wifiProfile, ns);
                    wlanProfileString = textwriter.ToString();
                }
            }

            // The whole profile XML, declaration included, is HTML-encoded so it can sit as text
            // in the SyncML Data. GenerateInstallPayload later strips the encoded declaration and
            // unescapes the quotes.
            config.Append(System.Text.Encodings.Web.HtmlEncoder.Default.Encode(wlanProfileString));

            // Win10Desktop and later families use the Vendor WiFi path with a chr format meta;
            // earlier families keep the cimv2 path with the xml format and text/plain type.
            if ((int)modelFamily >= (int)ModelFamily.Win10Desktop)
            {
                wifiLocalUriPathCommand = wifiLocalUriCommand;
                metaXML = wifiLocalUriPathCommands;
            }

            // The name is percent-escaped into the path and then the whole path is HTML-encoded,
            // so an SSID "My Net" enters the path as "My%20Net".
            wifiPayload.Append(string.Format(replaceCommand, replaceKey, System.Text.Encodings.Web.HtmlEncoder.Default.Encode(string.Format(wifiLocalUriPathCommand, Uri.EscapeDataString(wlanProfile.name))), metaXML, config, replaceKeyEnd, identifier));
        }

        /// <summary>
        /// Checks the wifi settings xml.
        /// </summary>
        /// <param name="payloadGroup">The payload group.</param>
        /// <param name="authEncryption">The authentication encryption.</param>
        /// <param name="wlanProfile">The WLAN profile.</param>
        /// <param name="security">The security.</param>
        /// <param name="ssidConfigArray">The SSID configuration array.</param>
        private void CheckAllWifiSettings(Dictionary<string, string> payloadGroup, WLANProfileMSMSecurityAuthEncryption authEncryption, WLANProfile wlanProfile, WLANProfileMSMSecuritySharedKey security, WLANProfileSSIDConfig[] ssidConfigArray)
        {
            // One SSID element is shared by the SSID and HIDDEN_NETWORK cases, so the order in
            // which the dictionary yields those keys does not matter for the name.
            var ssid = new WLANProfileSSIDConfigSSID();
            // Each key passes through up to three chained switches: this one,
            // CheckRemainingSetting and UpdateSettings. A key that none of them matches is
            // ignored.
            foreach (var setting in payloadGroup)
            {
                switch (setting.Key)
                {
                    case "SecurityAuthentication":
                        this.SecurityAuthenticationSettings(setting.Value, authEncryption);
                        break;
                    case "SecurityEncryption":
                        this.SecurityEncryptionSettings(setting.Value, authEncryption);
                        break;
                    case "SSID":
                        // The raw SSID becomes both the profile name, used later in the LocURIs,
                        // and the name of the SSID element.
                        wlanProfile.name = setting.Value;
                        ssid.name = setting.Value;
                        break;
                    case "AutoJoin":
                        this.AutoJoinSettings(setting.Value, wlanProfile);
                        break;
                    case "SharedKeyMaterial":
                        security.keyMaterial = setting.Value;
                        break;
                    case "ConnectionType":
                        // Whatever its value, this key sets ESS, and AddWifiSettingToXML writes
                        // ESS whether or not the key is present.
                        wlanProfile.connectionType = WLANProfileConnectionType.ESS;
                        break;
                    case "DisableUserPromptforServerValidation":
                        // bool.Parse accepts "True" in any letter case and with surrounding
                        // spaces, and throws FormatException otherwise, ending the parse. The
                        // trust-list rules in GenerateInstallPayload may still override the parsed
                        // value.
                        this.disableUserPromptforServerValidation = bool.Parse(setting.Value);
                        break;
                    case "HIDDEN_NETWORK":
                        // Unlike the bool.Parse keys, this value is compared case-sensitively in
                        // HiddenNetworkSettings.
                        this.HiddenNetworkSettings(setting.Value, ssid, ssidConfigArray);
                        break;
                    case "PerformServerValidation":
                        this.performServerValidation = bool.Parse(setting.Value);
                        break;
                    default:
                        this.CheckRemainingSetting(setting);
                        break;
                }
            }
        }

        /// <summary>
        /// Check the remaining settings
        /// </summary>
        /// <param name="setting">Remaining setting to be checked</param>
        private void CheckRemainingSetting(KeyValuePair<string, string> setting)
        {
            // This second stage of the dispatch parses booleans with the same rule, so a bad value
            // here also throws FormatException.
            switch (setting.Key)
            {
                case "AcceptServerNames":
                    this.acceptServerNames = bool.Parse(setting.Value);
                    break;
                case "DifferentUserName":
                    this.differentUserName = bool.Parse(setting.Value);
                    break;
                // IdentityPrivacy and FastReconnect start as true, so only an explicit false
                // changes them.
                case "IdentityPrivacy":
                    this.identityPrivacy = bool.Parse(setting.Value);
                    break;
                case "AnonymousIdentity":
                    this.anonymousIdentity = setting.Value;
                    break;
                case "FastReconnect":
                    this.fastReconnect = bool.Parse(setting.Value);
                    break;
                case "EnableQuarantineChecks":
                    this.enableQuarantineChecks = bool.Parse(setting.Value);
                    break;
                case "InnerEapOptional":
                    this.innerEapOptional = bool.Parse(setting.Value);
                    break;
                case "Username":
                    this.userName = setting.Value;
                    break;
                case "Password":
                    this.password = setting.Value;
                    break;
                // These keys are consumed without effect so that they do not reach UpdateSettings.
                case "EAPAKA":
                case "EAPSIM":
                    break;
                default:
                    this.UpdateSettings(setting);
                    break;
            }
        }

        /// <summary>
        /// Update profileMSM settings to model
        /// </summary>
        /// <param name="setting">Profile MSM data</param>
        private void UpdateSettings(KeyValuePair<string, string> setting)
        {
            // In this last stage, an unknown key falls out of the switch without effect.
            switch (setting.Key)
            {
                case "RequireCryptoBinding":
                    this.requireCryptoBinding = bool.Parse(setting.Value);
                    break;
                case "UseWinLogOnCredentials":
                    this.useWinLogOnCredentials = bool.Parse(setting.Value);
                    break;
                case "InnerIdentity":
                    this.innerIdentity = setting.Value;
                    break;
                case "TLSTrustedServerCommonNames":
                    this.trustList = setting.Value;
                    // Regex.Split with a plain comma splits at each comma without trimming. "a,b"
                    // gives two entries, and an empty value gives one empty entry, which goes
                    // unused because the trust list is then empty.
                    this.trust = Regex.Split(this.trustList, ",");
                    break;
                case "WPACustomPayLoad":
                    // Sets isCustom even when Protocols is not Custom, which also stops the
                    // trust-list insertion in UpdatePayloadForCustomProtocol.
                    this.isCustom = true;
                    this.wPACustomPayload = setting.Value;
                    break;
                case "URL":
                    this.url = setting.Value;
                    break;
                case "Port":
                    this.port = setting.Value;
                    break;
                case "WifiProxy":
                    this.proxy = bool.Parse(setting.Value);
                    break;
                case "Protocols":
                    // A dictionary holds one Protocols value, so one call here sets at most one of
                    // the four flags.
                    this.ProtocolSettings(setting.Value);
                    break;
                case "TLSAllowTrustExceptions":
                    this.allowTrustExceptions = bool.Parse(setting.Value);
                    break;
            }
        }

        /// <summary>
        /// Handles the 'Auto Join'.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="wlanProfile">The WLAN profile.</param>
        private void AutoJoinSettings(string value, WLANProfile wlanProfile)
        {
            // Uses an exact, case-sensitive match, so "true" or any other value leaves
            // connectionMode unchanged.
            if (value == "False")
            {
                wlanProfile.connectionMode = WLANProfileConnectionMode.manual;
            }
            else if (value == "True")
            {
                wlanProfile.connectionMode = WLANProfileConnectionMode.auto;
            }
        }

        /// <summary>
        /// Handles the 'securities' parameter.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="authEncryption">The authentication encryption.</param>
        private void SecurityAuthenticationSettings(string value, WLANProfileMSMSecurityAuthEncryption authEncryption)
        {
            // Only "open" sets isOpen and only "WPA" or "WPA2" set isEnterprise, and these two
            // flags decide useOneX and whether a shared key is written. An unlisted value leaves
            // authentication at its default.
            switch (value)
            {
                case "open":
                    authEncryption.authentication = WLANProfileMSMSecurityAuthEncryptionAuthentication.open;
                    this.isOpen = true;
                    break;
                case "shared":
                    authEncryption.authentication = WLANProfileMSMSecurityAuthEncryptionAuthentication.shared;
                    break;
                case "WPAPSK":
                    authEncryption.authentication = WLANProfileMSMSecurityAuthEncryptionAuthentication.WPAPSK;
                    break;
                case "WPA2PSK":
                    authEncryption.authentication = WLANProfileMSMSecurityAuthEncryptionAuthentication.WPA2PSK;
                    break;
                case "WPA":
                    authEncryption.authentication = WLANProfileMSMSecurityAuthEncryptionAuthentication.WPA;
                    this.isEnterprise = true;
                    break;
                case "WPA2":
                    authEncryption.authentication = WLANProfileMSMSecurityAuthEncryptionAuthentication.WPA2;
                    this.isEnterprise = true;
                    break;
            }
        }

        /// <summary>
        /// Handles the 'security encryption' parameter 
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="authEncryption">The authentication encryption.</param>
        private void SecurityEncryptionSettings(string value, WLANProfileMSMSecurityAuthEncryption authEncryption)
        {
            // An unlisted value, such as "aes" in lower case, leaves encryption unchanged.
            switch (value)
            {
                case "AES":
                    authEncryption.encryption = WLANProfileMSMSecurityAuthEncryptionEncryption.AES;
                    break;
                case "WEP":
                    authEncryption.encryption = WLANProfileMSMSecurityAuthEncryptionEncryption.WEP;
                    break;
                case "none":
                    authEncryption.encryption = WLANProfileMSMSecurityAuthEncryptionEncryption.none;
                    break;
                case "TKIP":
                    authEncryption.encryption = WLANProfileMSMSecurityAuthEncryptionEncryption.TKIP;
                    break;
            }
        }

        /// <summary>
        /// Handles the 'protocol' parameter
        /// </summary>
        /// <param name="value">The value.</param>
        private void ProtocolSettings(string value)
        {
            // Values must match exactly; any other value sets no flag.
            switch (value)
            {
                case "EAPTLS":
                    this.eapTls = true;
                    break;
                case "EAPTTLS":
                    this.eapTtls = true;
                    break;
                case "MSPEAP":
                    this.msPeap = true;
                    break;
                case "Custom":
                    this.isCustom = true;
                    break;
            }
        }

        /// <summary>
        /// Handles the 'Hidden Network' parameter.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="ssid">The SSID.</param>
        /// <param name="ssidConfigArray">The SSID configuration array.</param>
        private void HiddenNetworkSettings(string value, WLANProfileSSIDConfigSSID ssid, WLANProfileSSIDConfig[] ssidConfigArray)
        {
            // The SSID element is shared, so the name set by the "SSID" key is present whichever
            // key is enumerated first. When this key is absent, or is neither
            // "True" nor "False", the single SSIDConfig slot stays null.
            WLANProfileSSIDConfig newItem;
            if (value == "False")
            {
                var ssidData = new WLANProfileSSIDConfig();
                ssidData.SSID = new WLANProfileSSIDConfigSSID[]
                {
                     ssid
                };
                ssidData.nonBroadcast = false;
                ssidData.nonBroadcastSpecified = true;
                newItem = ssidData;
                // Overwrites the one slot, pairing the shared SSID element with nonBroadcast
                // false.
                ssidConfigArray[0] = newItem;
            }
            else if (value == "True")
            {
                var ssidData = new WLANProfileSSIDConfig();
                ssidData.SSID = new WLANProfileSSIDConfigSSID[]
                {
                    ssid
                };
                // nonBroadcast is true for a hidden network. Both branches set
                // nonBroadcastSpecified, so the value is always written.
                ssidData.nonBroadcast = true;
                ssidData.nonBroadcastSpecified = true;
                var newItemEx = ssidData;
                ssidConfigArray[0] = newItemEx;
            }
        }
        
        /// <summary>
        /// Generate unique identifier for command
        /// </summary>
        /// <returns>Unique Identifier generated based on CommandPattern and Transaction Identifier</returns>
        private string GetIdentifier()
        {
            // An empty prefix yields just "17" for transaction id 17, matching the install rule.
            return string.IsNullOrEmpty(this.commandPattern) ? this.transactionProvider.GetTransactionIdentifier : string.Format("{0}.{1}", this.commandPattern, this.transactionProvider.GetTransactionIdentifier);
        }
    }
}

/*
 * Builds SyncML command text that installs or removes a Windows VPNv2 connection profile, working
 * from the key/value payload groups of a device-management profile. On install, every group whose
 * PayloadType is the WinRT VPN type is read into instance fields, and for native connections an
 * EAP XML document is built. A fixed chain of private methods then runs (tunnel check, app
 * triggers, routes, domains, plugin or native settings, traffic filters); each one appends nodes
 * to shared builders and calls the next. The output is wrapped in one or two Atomic blocks,
 * preceded by Delete commands when a previous connection name exists. Removal emits Delete
 * commands for the named connection and may add certificate removal. Parsing state lives in fields
 * that no code here resets, so values from one call carry into the next on the same instance.
 */
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
using LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.ProfileBaseXSD;
using LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.VpnXSD;
using LanvaRen.UEM.SyncML.Generator.Xsd;
#pragma warning disable S3220 // Method calls should not resolve ambiguously to overloads with "params"
using System;
#pragma warning restore S3220 // Method calls should not resolve ambiguously to overloads with "params"
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Xml;
using System.Xml.Serialization;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
	public class VpnPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
	{
		/// <summary>
		/// Format of the per-connection VPNv2 node root: {0} is User or Device and {1} is the
		/// encoded connection name, the same shape GetSettingValues builds into uriCommand.
		/// </summary>
		public const string VpnV2Command = "./{0}/Vendor/MSFT/VPNv2/{1}/";

		/// <summary>
		/// Holds the same package family name text that AddCommandForNonNative writes as a literal
		/// for the isLanvarenTunnel plugin.
		/// </summary>
		public const string Win10DesktopAWTunnelClientBundleId = "LanvaRenLLC.LanvaRenTunnel_htcwkw4rx2gx4";

		/// <summary>
		/// Collects every node for the first Atomic block. It is appended to across the whole build
		/// chain and never cleared here.
		/// </summary>
		private readonly StringBuilder vpnCommand = new StringBuilder();

		/// <summary>
		/// Collects NetworkIsolation policy nodes. When it is non-empty, GenerateInstallPayload
		/// emits a second Atomic block for it.
		/// </summary>
		private readonly StringBuilder vpnPolicyCommand = new StringBuilder();

		/// <summary>
		/// Per-app entries gathered by ApplicationListCheck through SetCustomTextForApps.
		/// AddCommandForNonNative later serializes them into the tunnel's custom XML, so
		/// ApplicationListCheck must run before it.
		/// </summary>
		private readonly List<CustomCofigurationApplication> lanvarenTunnelApplicationCustomText = new List<CustomCofigurationApplication>();

		private readonly ITransactionProvider transactionProvider;

		/// <summary>
		/// Root of the policy nodes; it has no User or Device segment, unlike uriCommand.
		/// </summary>
		private readonly string policyUriCommand = "./Vendor/MSFT/Policy/Config/NetworkIsolation/";

		private string[] applicationList;

		private string[] applicationIdList;

		private string[] applicationTriggeringList;

		private string[] routingPolicy;

		private string[] addressList;

		private string[] prefixSizeList;

		private string[] domainNameList;

		private string[] webProxyServerList;

		private string[] claimsList;

		private string[] dnsServersList;

		private string[] protocolList;

		private string[] localPortsList;

		private string[] localAddressRangesList;

		private string[] tunnelDomainsResolution;

		/// <summary>
		/// VPNv2 node root for this connection, set when the VpnConnectionName key is read. Every
		/// node URI is built by appending a path to it, so it stays empty if the payload has no
		/// connection name.
		/// </summary>
		private string uriCommand = string.Empty;

		private string name = string.Empty;

		private string vpnServer = string.Empty;

		private string routingPolicyType = string.Empty;

		private string proxyServer = string.Empty;

		private string autoConfigUrl = string.Empty;

		private string trustedNetworkDetection = string.Empty;

		private string dnsSuffix = string.Empty;

		private string nativeProtocolType = string.Empty;

		/// <summary>
		/// XML written to PluginProfile/CustomConfiguration or NativeProfile EAP configuration. It
		/// may come from the CustomText key, SetCustomText, the tunnel serializer or a vendor flag,
		/// and later writers overwrite earlier ones.
		/// </summary>
		private string customText = string.Empty;

		/// <summary>
		/// Filled from the AuthName key. When non-empty, UpdatePluginPackage uses it in place of
		/// any other customText.
		/// </summary>
		private string customConfig = string.Empty;

		private string identityPrivacy = string.Empty;

		private string enterpriseNetworkDomainNames;

		private string vpnXmlPayload = string.Empty;

		private string credentialType = string.Empty;

		/// <summary>
		/// These four flags default to true and keep that value when their payload keys are absent.
		/// </summary>
		private bool fastReconnect = true;

		private bool simpleCertSelection = true;

		private bool enableIdentityPrivacy = true;

		private bool useWindowsLogOnCredentials = true;

		/// <summary>
		/// EAP host document that the EAP builder methods replace. If no builder matches, this
		/// default empty instance is what SetCustomText serializes.
		/// </summary>
		private EapHostConfig customConfiguration = new EapHostConfig();

		private int eapType;

		private int protocol;

		private int peapInnerType;

		private int ttlsInnerType;

		/// <summary>
		/// Shared between HTTPProxyType and HttpProxyUserName: after HTTPProxyType it holds the
		/// number of claim-based TrafficFilterList entries written, and HttpProxyUserName numbers
		/// its entries from there.
		/// </summary>
		private int claimCount;

		private bool isCheckPoint;

		private bool isGlobalProtect;

		private bool isF5;

		private bool isSonicWall;

		private bool isJuniper;

		private bool byPassForLocal;

		private bool isNative;

		private bool rememberCredentials;

		private bool alwaysOn;

		private bool lockDown;

		private bool isLanvarenTunnel;

		private bool fullDeviceEnabled;

		/// <summary>
		/// Set when the tunnel path has already written a DnsSuffix node, so LanvarenTunnelCheck
		/// skips the plain DNSSuffix node.
		/// </summary>
		private bool isDnsSuffixSet;

		private bool isDesktopClientEnabled;

		private Guid deviceuuid;

		/// <summary>
		/// Optional CmdID prefix. When set, every CmdID becomes prefix.identifier, for example
		/// prefix 5 with identifier 12 gives 5.12.
		/// </summary>
		private string commandPattern = string.Empty;

		public bool IsRemovePayloadCacheable => false;

		/// <summary>
		/// When no provider is passed, a default TransactionProvider supplies the command
		/// identifiers.
		/// </summary>
		public VpnPayloadGenerator(ITransactionProvider transactionProvider = null)
		{
			this.transactionProvider = transactionProvider ?? new TransactionProvider();
		}

		/// <summary>
		/// Produces the install payload in this order: Deletes for a previous connection name, then
		/// settings parsing, EAP text, node building and Atomic wrapping. Settings must be parsed
		/// before any node is built because every URI depends on uriCommand.
		/// </summary>
		public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
		{
			commandPattern = profileContextData.CommandPrefix;
			StringBuilder stringBuilder = new StringBuilder();
			deviceuuid = deviceContext.DeviceUuid;
			// Every group with the VPN PayloadType is kept. When a key appears in more than one
			// group, GetSettingValues lets the later group's value win.
			Dictionary<string, string>[] vpnPayloadGroups = profileContextData.ProfilePayloadSettings.ProfilePayload.Where((Dictionary<string, string> x) => x["PayloadType"] == "com.lanvaren.winrt.vpn").ToArray();
			// Only the first VPN group of the previous version is checked. With no previous
			// version an empty dictionary is used, so no Delete commands are emitted.
			Dictionary<string, string> previousVpnPayload = (profileContextData.PreviousVersionSettings?.ProfilePayload.FirstOrDefault((Dictionary<string, string> x) => x["PayloadType"] == "com.lanvaren.winrt.vpn")) ?? new Dictionary<string, string>();
			if (previousVpnPayload.ContainsKey("VpnConnectionName"))
			{
				string previousConnectionName = previousVpnPayload["VpnConnectionName"];
				// The old name is percent-escaped and then HTML-encoded, the same way
				// GetSettingValues encodes the current name, so the Delete targets the name as it
				// was stored.
				previousConnectionName = HtmlEncoder.Default.Encode(Uri.EscapeDataString(previousConnectionName));
				string context = profileContextData.ProfilePayloadSettings.ProfileContext;
				// Removes the connection through the cimv2 MSFT_VpnConnection path, with the name
				// embedded percent-encoded as Name="…". AllUserConnection is 1 only for the Device
				// context and 0 for anything else.
				stringBuilder.Append(string.Format("<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./cimv2/MSFT_VpnConnection/MSFT_VpnConnection.Name%3D%22{1}%22,AllUserConnection=%22{2}%22</LocURI></Target></Item></Delete>", GetTransactionIdentifier(), previousConnectionName, (context == Context.Device.ToString()) ? "1" : "0"));
				// Also deletes the VPNv2 node itself. Any context other than User maps to Device
				// here.
				stringBuilder.Append(string.Format("<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./{1}/Vendor/MSFT/VPNv2/{2}</LocURI></Target></Item></Delete>", GetTransactionIdentifier(), (context == Context.User.ToString()) ? "User" : "Device", previousConnectionName));
			}
			GetSettingValues(vpnPayloadGroups, profileContextData);
			// Must follow GetSettingValues, because isNative and the EAP-related fields are only
			// known once parsing is done.
			SetCustomText(vpnPayloadGroups);
			if (isLanvarenTunnel && isDesktopClientEnabled)
			{
				// With the tunnel type and the desktop client enabled, no commands are produced at
				// all.
				return string.Empty;
			}
			// Starts the node-building chain; each method in it calls the next, ending at
			// HttpProxyUserName.
			LanvarenTunnelCheck(profileContextData.ProfilePayloadSettings.ProfileContext, deviceContext.ModelFamily);
			if (!string.IsNullOrEmpty(proxyServer))
			{
				// The proxy nodes are appended after the whole chain has run, so they come last
				// inside the first Atomic block.
				vpnCommand.Append(AddCmdNodeWithoutMetadata(proxyServer, uriCommand + "Proxy/Manual/Server"));
			}
			if (!string.IsNullOrEmpty(autoConfigUrl))
			{
				vpnCommand.Append(AddCmdNodeWithoutMetadata(autoConfigUrl, uriCommand + "Proxy/AutoConfigUrl"));
			}
			// A raw VpnXmlPayload is returned unchanged, without Atomic wrapping or the Delete
			// prefix, only when no connection name was supplied.
			if (string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(vpnXmlPayload))
			{
				return vpnXmlPayload;
			}
			string payload = ProfileBaseCommandProcessor.FormatPayload(vpnCommand.ToString());
			// The Atomic CmdID is drawn after all inner nodes have drawn theirs, and before the
			// policy block's CmdID.
			string vpnCommandId = string.IsNullOrEmpty(commandPattern) ? transactionProvider.GetTransactionIdentifier : $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}";
			if (!string.IsNullOrEmpty(vpnPolicyCommand.ToString()))
			{
				string policyCommandId = string.IsNullOrEmpty(commandPattern) ? transactionProvider.GetTransactionIdentifier : $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}";
				// Two Atomic blocks: the VPN nodes first, then the NetworkIsolation policy nodes.
				payload = "<Atomic><CmdID>" + vpnCommandId + "</CmdID>" + payload + "</Atomic><Atomic><CmdID>" + policyCommandId + "</CmdID>" + ProfileBaseCommandProcessor.FormatPayload(vpnPolicyCommand.ToString()) + "</Atomic>";
				return stringBuilder?.ToString() + payload;
			}
			payload = "<Atomic><CmdID>" + vpnCommandId + "</CmdID>" + payload + "</Atomic>";
			return stringBuilder?.ToString() + payload;
		}

		/// <summary>
		/// Builds removal commands from the first VPN group. First throws if there is no such
		/// group, and a missing VpnConnectionName leaves connectionName null, which makes
		/// Uri.EscapeDataString throw.
		/// </summary>
		public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
		{
			commandPattern = profileContextData.CommandPrefix;
			Dictionary<string, string> vpnPayload = profileContextData.ProfilePayloadSettings.ProfilePayload.First((Dictionary<string, string> x) => x["PayloadType"] == "com.lanvaren.winrt.vpn");
			StringBuilder stringBuilder = new StringBuilder();
			vpnPayload.TryGetValue("VpnConnectionName", out var connectionName);
			connectionName = HtmlEncoder.Default.Encode(Uri.EscapeDataString(connectionName));
			stringBuilder.Append(string.Format("<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./cimv2/MSFT_VpnConnection/MSFT_VpnConnection.Name%3D%22{1}%22,AllUserConnection=%22{2}%22</LocURI></Target></Item></Delete>", GetTransactionIdentifier(), connectionName, (profileContextData.ProfilePayloadSettings.ProfileContext == Context.Device.ToString()) ? "1" : "0"));
			stringBuilder.Append(string.Format("<Delete><CmdID>{0}</CmdID><Item><Target><LocURI>./{1}/Vendor/MSFT/VPNv2/{2}</LocURI></Target></Item></Delete>", GetTransactionIdentifier(), (profileContextData.ProfilePayloadSettings.ProfileContext == Context.User.ToString()) ? "User" : "Device", connectionName));
			vpnPayload.TryGetValue("VpnConnectionType", out var connectionType);
			// Certificate removal is added only for connection type text exactly "10", and only
			// when the profile has not already processed its credential payload. It shares this
			// instance's transaction provider.
			if (connectionType != null && connectionType.Equals("10") && !profileContextData.CredentialPayloadProcessed)
			{
				stringBuilder.Append(new WindowsCertificatePayloadGenerator(transactionProvider).GenerateRemovePayload(profileContextData, deviceContext));
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// For native connections only: reads the EAP-related keys, picks an EAP builder and
		/// serializes the resulting EapHostConfig into customText, replacing any CustomText key
		/// value. Non-native connections keep customText as parsed.
		/// </summary>
		private void SetCustomText(IEnumerable<Dictionary<string, string>> payloadGroups)
		{
			if (isNative)
			{
				SettingsWithIsNative(payloadGroups);
				EapTypeWithInnerAuthentication();
				XmlSerializerNamespaces xmlSerializerNamespaces = new XmlSerializerNamespaces();
				// Mapping the empty prefix to the empty namespace stops XmlSerializer from adding
				// its default xsi and xsd namespace declarations to the root element.
				xmlSerializerNamespaces.Add(string.Empty, string.Empty);
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(EapHostConfig));
				string s;
				using (StringWriter stringWriter = new StringWriter())
				{
					using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
					{
						xmlSerializer.Serialize(xmlWriter, customConfiguration, xmlSerializerNamespaces);
						s = stringWriter.ToString();
					}
				}
				customText = ProfileBaseCommandProcessor.FormatPayload(s);
			}
		}

		/// <summary>
		/// Writes the connection-level flags and DNS settings, then continues the chain at
		/// ApplicationListCheck. Non-tunnel profiles get RememberCredentials and ByPassForLocal,
		/// plus LockDown only in the Device context. Tunnel profiles get LockDown in any context.
		/// </summary>
		private void LanvarenTunnelCheck(string context, ModelFamily model)
		{
			if (!isLanvarenTunnel)
			{
				vpnCommand.Append(AddCmdNode(rememberCredentials, uriCommand + "RememberCredentials", ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean));
				vpnCommand.Append(AddCmdNode(byPassForLocal, uriCommand + "ByPassForLocal", ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean));
				if (context == Context.Device.ToString())
				{
					vpnCommand.Append(AddCmdNode(lockDown, uriCommand + "LockDown", ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean));
				}
			}
			if (isLanvarenTunnel)
			{
				vpnCommand.Append(AddCmdNode(lockDown, uriCommand + "LockDown", ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean));
			}
			vpnCommand.Append(AddCmdNode(alwaysOn, uriCommand + "AlwaysOn", ProfileBaseCommandProcessor.MetaDataTypeEnum.Boolean));
			// The value comes from the IdleDisconnectSeconds payload key and is written as given.
			if (!string.IsNullOrEmpty(trustedNetworkDetection))
			{
				vpnCommand.Append(AddCmdNodeWithoutMetadata(trustedNetworkDetection, uriCommand + "TrustedNetworkDetection"));
			}
			// Policy nodes are built only for the tunnel and for a model family that orders after
			// WindowsPhone8 in the enum.
			if (isLanvarenTunnel && model > ModelFamily.WindowsPhone8)
			{
				// The three private IPv4 address blocks, declared as the enterprise IP range.
				string data = "192.168.0.0-192.168.255.255,10.0.0.0-10.255.255.255,172.16.0.0-172.31.255.255";
				vpnPolicyCommand.Append(AddCmdNodeWithoutMetadata(data, policyUriCommand + "EnterpriseIPRange"));
				if (!string.IsNullOrEmpty(enterpriseNetworkDomainNames))
				{
					// The policy node receives the domain names before the suffix is added.
					// Example: suffix corp and names a,b give policy a,b and DnsSuffix corp,a,b.
					vpnPolicyCommand.Append(AddCmdNodeWithoutMetadata(enterpriseNetworkDomainNames, policyUriCommand + "EnterpriseNetworkDomainNames"));
					if (!string.IsNullOrEmpty(dnsSuffix))
					{
						enterpriseNetworkDomainNames = dnsSuffix + "," + enterpriseNetworkDomainNames;
					}
					vpnCommand.Append(AddCmdNodeWithoutMetadata(enterpriseNetworkDomainNames, uriCommand + "DnsSuffix"));
					// This prevents the plain DNSSuffix node below from writing the suffix a
					// second time.
					isDnsSuffixSet = true;
				}
				// Added whether or not domain names were given.
				vpnPolicyCommand.Append(AddCmdNode(1, policyUriCommand + "EnterpriseIPRangesAreAuthoritative", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
			}
			if (!isDnsSuffixSet && !string.IsNullOrEmpty(dnsSuffix))
			{
				vpnCommand.Append(AddCmdNodeWithoutMetadata(dnsSuffix, uriCommand + "DNSSuffix"));
			}
			ApplicationListCheck();
		}

		/// <summary>
		/// Writes an AppTriggerList entry for each app flagged in the parallel triggering list,
		/// then continues at ExclusionType. The empty-app check runs first, so
		/// applicationTriggeringList must be non-null and long enough only when some app name is
		/// non-empty.
		/// </summary>
		private void ApplicationListCheck()
		{
			if (applicationList != null && applicationList.Length != 0)
			{
				int triggerIndex = 0;
				int appIndex = 0;
				foreach (string app in applicationList)
				{
					// applicationTriggeringList runs parallel to applicationList by position, and
					// each entry must be exactly "True". triggerIndex counts only triggering apps, which
					// keeps AppTriggerList indices dense (0, 1, 2…). appIndex keeps the source
					// position for the parallel lists.
					if (!string.IsNullOrEmpty(app) && string.Equals(applicationTriggeringList[appIndex], "True"))
					{
						vpnCommand.Append(AddCmdNodeWithoutMetadata(app, uriCommand + "AppTriggerList/" + triggerIndex + "/App/ID"));
						triggerIndex++;
						if (isLanvarenTunnel)
						{
							// Passes the source position, so routingPolicy, applicationIdList,
							// localPortsList and localAddressRangesList must each have an entry at
							// that position.
							SetCustomTextForApps(app, appIndex);
						}
					}
					appIndex++;
				}
			}
			ExclusionType();
		}

		/// <summary>
		/// Creates one tunnel app entry. Only a SplitTunnel routing policy, matched without regard
		/// to case, derives protocol, ports and addresses from the app's traffic rules. Any other
		/// policy leaves all three empty.
		/// </summary>
		private void SetCustomTextForApps(string allowedApp, int index)
		{
			string protocol = string.Empty;
			string remotePortRanges = string.Empty;
			string remoteAddressRanges = string.Empty;
			if (string.Equals(routingPolicy[index], "SplitTunnel", StringComparison.CurrentCultureIgnoreCase))
			{
				CustomTextTrafficRules(localPortsList[index], localAddressRangesList[index], out protocol, out remotePortRanges, out remoteAddressRanges);
			}
			lanvarenTunnelApplicationCustomText.Add(new CustomCofigurationApplication
			{
				Type = applicationIdList[index],
				name = allowedApp,
				RoutingPolicyType = routingPolicy[index],
				Protocol = protocol,
				RemotePortRanges = remotePortRanges,
				RemoteAddressRanges = remoteAddressRanges
			});
		}

		/// <summary>
		/// Writes RouteList entries, then continues at DomainNameList. routeIndex advances only
		/// when an entry is written, so the n-th accepted address is paired with prefixSizeList[n]
		/// and not with the prefix at its own position. Example: addresses 0,A,B with prefixes
		/// 24,16 skip 0, give A/24 and B/16.
		/// </summary>
		private void ExclusionType()
		{
			if (addressList != null && addressList.Length != 0)
			{
				int routeIndex = 0;
				foreach (string address in addressList)
				{
					// An address of "0" or empty is skipped. An empty prefix also skips the
					// address without advancing routeIndex, so the next address is checked against
					// the same prefix entry.
					if (!string.IsNullOrEmpty(address) && !string.Equals(address, "0") && prefixSizeList != null && prefixSizeList.Length != 0 && !string.IsNullOrEmpty(prefixSizeList[routeIndex]))
					{
						vpnCommand.Append(AddCmdNodeWithoutMetadata(address, uriCommand + "RouteList/" + routeIndex + "/Address"));
						// Convert.ToInt32 throws FormatException for a non-numeric prefix size.
						vpnCommand.Append(AddCmdNode(Convert.ToInt32(prefixSizeList[routeIndex]), uriCommand + "RouteList/" + routeIndex + "/PrefixSize", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
						routeIndex++;
					}
				}
			}
			DomainNameList();
		}

		/// <summary>
		/// Writes one DomainNameInformationList entry per domain, then continues at
		/// AddCommandForNonNative. When present, the DNS server and web proxy lists are read by the
		/// same position, so they must be at least as long as the domain list.
		/// </summary>
		private void DomainNameList()
		{
			if (domainNameList != null && domainNameList.Length != 0)
			{
				int domainIndex = 0;
				foreach (string domainName in domainNameList)
				{
					vpnCommand.Append(AddCmdNodeWithoutMetadata(domainName, uriCommand + "DomainNameInformationList/" + domainIndex + "/DomainName"));
					if (dnsServersList != null)
					{
						vpnCommand.Append(AddCmdNodeWithoutMetadata(dnsServersList[domainIndex], uriCommand + "DomainNameInformationList/" + domainIndex + "/DnsServers"));
					}
					if (webProxyServerList != null)
					{
						vpnCommand.Append(AddCmdNodeWithoutMetadata(webProxyServerList[domainIndex], uriCommand + "DomainNameInformationList/" + domainIndex + "/WebProxyServers"));
					}
					domainIndex++;
				}
			}
			AddCommandForNonNative();
		}

		/// <summary>
		/// Writes the plugin profile for non-native types, then continues at AddCommandForNative.
		/// Non-tunnel plugins write the server as given. The tunnel writes it only after splitting
		/// it into host and port.
		/// </summary>
		private void AddCommandForNonNative()
		{
			if (!isNative)
			{
				string pluginPackageFamilyName = string.Empty;
				if (isLanvarenTunnel)
				{
					pluginPackageFamilyName = "LanvaRenLLC.LanvaRenTunnel_htcwkw4rx2gx4";
					string[] serverParts = vpnServer.Split(new string[1] { ":" }, StringSplitOptions.None);
					int minimumServerParts = 2;
					// A server without a ':' writes neither ServerUrlList nor the generated custom
					// XML, although the package family name is still written below.
					if (serverParts.Length >= minimumServerParts)
					{
						Tuple<string, string> serverAndPort = GetServerAndPort(vpnServer);
						vpnCommand.Append(AddCmdNodeWithoutMetadata(serverAndPort.Item1, uriCommand + "PluginProfile/ServerUrlList"));
						// A port that does not parse leaves port at 0 in the custom XML.
						int.TryParse(serverAndPort.Item2, out var port);
						// Draws on state gathered earlier in the chain: the app entries from
						// ApplicationListCheck, the routes and tunnel domains from parsing, and
						// the device UUID captured at the start of GenerateInstallPayload.
						CustomCofiguration tunnelConfiguration = new CustomCofiguration
						{
							AlwaysOn = alwaysOn,
							lockDown = lockDown,
							TunnelDomainResolution = CustomTextTunnelDomainsResolution(tunnelDomainsResolution),
							Port = port,
							AwApplicationList = lanvarenTunnelApplicationCustomText.ToArray(),
							RouteList = CustomTextRouteList(addressList, prefixSizeList),
							FullDeviceEnabled = fullDeviceEnabled,
							DeviceUid = deviceuuid.ToString()
						};
						customText = GenerateCustomConfig(tunnelConfiguration);
					}
				}
				else
				{
					vpnCommand.Append(AddCmdNodeWithoutMetadata(vpnServer, uriCommand + "PluginProfile/ServerUrlList"));
				}
				// Runs for every non-native type, including the tunnel, so a vendor flag or
				// customConfig can still override the tunnel's package name and custom XML.
				UpdatePluginPackage(pluginPackageFamilyName);
			}
			AddCommandForNative();
		}

		/// <summary>
		/// Writes the native profile: servers, protocol type and routing policy, then the
		/// authentication method chosen by the numeric protocol (1 EAP, 2 MsChapv2, 3 machine
		/// Certificate). Only protocols 1 and 2 add the EAP configuration built by SetCustomText.
		/// The chain continues at HTTPProxyType.
		/// </summary>
		private void AddCommandForNative()
		{
			if (isNative)
			{
				vpnCommand.Append(AddCmdNodeWithoutMetadata(vpnServer, uriCommand + "NativeProfile/Servers"));
				vpnCommand.Append(AddCmdNodeWithoutMetadata(nativeProtocolType, uriCommand + "NativeProfile/NativeProtocolType"));
				vpnCommand.Append(AddCmdNodeWithoutMetadata(routingPolicyType, uriCommand + "NativeProfile/RoutingPolicyType"));
				if (protocol == 1)
				{
					vpnCommand.Append(AddCmdNodeWithoutMetadata("EAP", uriCommand + "NativeProfile/Authentication/UserMethod"));
				}
				else if (protocol == 2)
				{
					vpnCommand.Append(AddCmdNodeWithoutMetadata("MsChapv2", uriCommand + "NativeProfile/Authentication/UserMethod"));
				}
				else if (protocol == 3)
				{
					vpnCommand.Append(AddCmdNodeWithoutMetadata("Certificate", uriCommand + "NativeProfile/Authentication/MachineMethod"));
				}
				if (protocol == 1 || protocol == 2)
				{
					vpnCommand.Append(AddCmdNodeWithoutMetadata(customText, uriCommand + "NativeProfile/Authentication/Eap/Configuration"));
				}
			}
			HTTPProxyType();
		}

		/// <summary>
		/// Builds claim-based TrafficFilterList entries, then continues at HttpProxyUserName. Each
		/// ':'-separated entry from the HTTPProxyType key holds '/'-separated values, and the
		/// matching HTTPProxy entry holds their '/'-separated rule names.
		/// </summary>
		private void HTTPProxyType()
		{
			if (claimsList != null && claimsList.Length != 0)
			{
				claimCount = 0;
				foreach (string claim in claimsList)
				{
					string[] claimValues = ((!string.IsNullOrEmpty(claim)) ? claim.Split('/') : null);
					// protocolList is read at claimCount, which advances only for written entries,
					// so after a skipped claim the next claim is paired with the rule entry at the
					// skipped position. Example: claims "",X pair X with protocolList[0].
					string[] claimRules = ((!string.IsNullOrEmpty(protocolList[claimCount])) ? protocolList[claimCount].Split('/') : null);
					if (claimRules != null && claimValues != null)
					{
						IterateEachRule(claimRules, claimValues, claimCount);
						claimCount++;
					}
				}
			}
			HttpProxyUserName();
		}

		/// <summary>
		/// Rule names and values are paired by position. These names contain spaces, unlike the
		/// proxy variant. Unknown names write nothing but still advance ruleIndex, and a
		/// non-numeric IP Protocol value makes Convert.ToInt32 throw.
		/// </summary>
		private void IterateEachRule(string[] filterEachRule, string[] filterValueEachRule, int claimCount)
		{
			int ruleIndex = 0;
			foreach (string rule in filterEachRule)
			{
				switch (rule)
				{
					case "IP Address":
						vpnCommand.Append(AddCmdNodeWithoutMetadata(filterValueEachRule[ruleIndex], uriCommand + "TrafficFilterList/" + claimCount + "/RemoteAddressRanges"));
						break;
					case "Port":
						vpnCommand.Append(AddCmdNodeWithoutMetadata(filterValueEachRule[ruleIndex], uriCommand + "TrafficFilterList/" + claimCount + "/RemotePortRanges"));
						break;
					case "IP Protocol":
						vpnCommand.Append(AddCmdNode(Convert.ToInt32(filterValueEachRule[ruleIndex]), uriCommand + "TrafficFilterList/" + claimCount + "/Protocol", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
						break;
				}
				ruleIndex++;
			}
		}

		/// <summary>
		/// Writes one TrafficFilterList entry per local-port entry, numbered after the claim-based
		/// entries. Example: two claim filters leave claimCount at 2, so these start at index 2.
		/// localAddressRangesList, applicationList and routingPolicy are read at the same position
		/// and must be at least as long.
		/// </summary>
		private void HttpProxyUserName()
		{
			if (localPortsList != null && localPortsList.Any())
			{
				int filterIndex = claimCount;
				int appIndex = 0;
				foreach (string localPorts in localPortsList)
				{
					string[] filterRule = ((!string.IsNullOrEmpty(localPorts)) ? localPorts.Split('/') : null);
					string[] filterValueRule = ((!string.IsNullOrEmpty(localAddressRangesList[appIndex])) ? localAddressRangesList[appIndex].Split('/') : null);
					ReorderTrafficRules(filterRule, filterValueRule, out var reorderedFilterRule, out var reorderedFilterValueRule, isLanvarenTunnel);
					IterateEachRuleOfProxy(reorderedFilterRule, reorderedFilterValueRule, filterIndex);
					if (!string.IsNullOrEmpty(applicationList[appIndex]))
					{
						vpnCommand.Append(AddCmdNodeWithoutMetadata(applicationList[appIndex], uriCommand + "TrafficFilterList/" + filterIndex + "/App/ID"));
						vpnCommand.Append(AddCmdNodeWithoutMetadata(routingPolicy[appIndex], uriCommand + "TrafficFilterList/" + filterIndex + "/RoutingPolicyType"));
					}
					// The index advances even when the entry had no rules or no app, so each
					// source entry reserves its own filter index.
					filterIndex++;
					appIndex++;
				}
			}
		}

		/// <summary>
		/// Same pairing as IterateEachRule but with the unspaced names produced by
		/// ReorderTrafficRules. A null rule array, which ReorderTrafficRules gives for unusable
		/// input, writes nothing.
		/// </summary>
		private void IterateEachRuleOfProxy(string[] filterEachRule, string[] filterValueEachRule, int claimCount)
		{
			if (filterEachRule == null)
			{
				return;
			}
			int ruleIndex = 0;
			foreach (string rule in filterEachRule)
			{
				switch (rule)
				{
				case "IPAddress":
					vpnCommand.Append(AddCmdNodeWithoutMetadata(filterValueEachRule[ruleIndex], uriCommand + "TrafficFilterList/" + claimCount + "/RemoteAddressRanges"));
					break;
				case "Ports":
					vpnCommand.Append(AddCmdNodeWithoutMetadata(filterValueEachRule[ruleIndex], uriCommand + "TrafficFilterList/" + claimCount + "/RemotePortRanges"));
					break;
				case "IPProtocol":
					vpnCommand.Append(AddCmdNode(Convert.ToInt32(filterValueEachRule[ruleIndex]), uriCommand + "TrafficFilterList/" + claimCount + "/Protocol", ProfileBaseCommandProcessor.MetaDataTypeEnum.Integer));
					break;
				}
				ruleIndex++;
			}
		}

		/// <summary>
		/// Collapses a '/'-separated rule list into at most one protocol, one ports and one address
		/// value. Repeated Ports or IPAddress values are joined with commas. For the tunnel,
		/// protocol starts at 6 and ports at 1-65535, so a Ports rule of 80 yields 1-65535,80.
		/// </summary>
		private void ReorderTrafficRules(string[] filterRule, string[] filterValueRule, out string[] reorderedFilterRule, out string[] reorderedFilterValueRule, bool isLanvarenTunnel)
		{
			string address = string.Empty;
			string port = string.Empty;
			string trafficProtocol = string.Empty;
			if (isLanvarenTunnel)
			{
				trafficProtocol = "6";
				port = "1-65535";
			}
			// Missing lists or lists of different lengths give null outputs. The tunnel defaults
			// set above are then dropped as well.
			if (filterRule == null || filterRule.Length == 0 || filterValueRule == null || filterValueRule.Length == 0 || filterRule.Length != filterValueRule.Length)
			{
				reorderedFilterRule = null;
				reorderedFilterValueRule = null;
				return;
			}
			int ruleIndex = 0;
			foreach (string rule in filterRule)
			{
				switch (rule)
				{
				case "IPAddress":
					address = IpAddress(address, filterValueRule, ruleIndex);
					break;
				case "Ports":
					port = Ports(port, filterValueRule, ruleIndex);
					break;
				default:
						break;
				case "IPProtocol":
						// An empty IPProtocol value clears the protocol, including the tunnel
						// default, so no Protocol node is written for this entry.
						if (!string.IsNullOrEmpty(filterValueRule[ruleIndex]))
						{
							trafficProtocol = filterValueRule[ruleIndex];
						}
						else
						{
							trafficProtocol = string.Empty;
						}
						break;
				}
				ruleIndex++;
			}
			SetReorderedFilterList(address, port, trafficProtocol, out reorderedFilterRule, out reorderedFilterValueRule);
		}

		/// <summary>
		/// Builds arrays sized to the non-empty fields, always ordered protocol, ports, address.
		/// Example: an empty protocol with port 80 and address A gives [Ports, IPAddress] and [80,
		/// A].
		/// </summary>
		private void SetReorderedFilterList(string address, string port, string trafficProtocol, out string[] reorderedFilterRule, out string[] reorderedFilterValueRule)
		{
			int fieldCount = 0;
			if (!string.IsNullOrEmpty(trafficProtocol))
			{
				fieldCount++;
			}
			if (!string.IsNullOrEmpty(port))
			{
				fieldCount++;
			}
			if (!string.IsNullOrEmpty(address))
			{
				fieldCount++;
			}
			if (fieldCount == 0)
			{
				reorderedFilterRule = null;
				reorderedFilterValueRule = null;
				return;
			}
			reorderedFilterRule = new string[fieldCount];
			reorderedFilterValueRule = new string[fieldCount];
			int fieldIndex = 0;
			if (!string.IsNullOrEmpty(trafficProtocol))
			{
				reorderedFilterRule[fieldIndex] = "IPProtocol";
				reorderedFilterValueRule[fieldIndex++] = trafficProtocol;
			}
			if (!string.IsNullOrEmpty(port))
			{
				reorderedFilterRule[fieldIndex] = "Ports";
				reorderedFilterValueRule[fieldIndex++] = port;
			}
			if (!string.IsNullOrEmpty(address))
			{
				reorderedFilterRule[fieldIndex] = "IPAddress";
				reorderedFilterValueRule[fieldIndex] = address;
			}
		}

		/// <summary>
		/// Each vendor flag replaces both the package family name and the default custom XML. If
		/// several flags were set, the last check in this sequence decides. Without any flag, a
		/// non-tunnel plugin is written with an empty package name.
		/// </summary>
		private void UpdatePluginPackage(string pluginPackageFamilyName)
		{
			if (isCheckPoint)
			{
				pluginPackageFamilyName = "CheckPoint.VPN_cw5n1h2txyewy";
				customText = "<CheckPointVPN></CheckPointVPN>";
			}
			if (isF5)
			{
				pluginPackageFamilyName = "f5.vpn.client_cw5n1h2txyewy";
				customText = "<f5-vpn-conf></f5-vpn-conf>";
			}
			if (isJuniper)
			{
				pluginPackageFamilyName = "JuniperNetworks.JunosPulseVpn_cw5n1h2txyewy";
				customText = "<pulse-schema></pulse-schema>";
			}
			if (isSonicWall)
			{
				pluginPackageFamilyName = "SonicWALL.MobileConnect_cw5n1h2txyewy";
				customText = "<MobileConnect><debugLogging>True</debugLogging><packetCapture>False</packetCapture></MobileConnect>";
			}
			if (isGlobalProtect)
			{
				pluginPackageFamilyName = "PaloAltoNetworks.GlobalProtect_rn9aeerfb38dg";
				customText = "<PaloAltoNetworksGlobalProtect></PaloAltoNetworksGlobalProtect>";
			}
			vpnCommand.Append(AddCmdNodeWithoutMetadata(pluginPackageFamilyName, uriCommand + "PluginProfile/PluginPackageFamilyName"));
			// A customConfig from the AuthName key overrides every customText source, including
			// the tunnel's generated XML.
			if (!string.IsNullOrEmpty(customConfig))
			{
				customText = customConfig;
			}
			if (!string.IsNullOrEmpty(customText))
			{
				vpnCommand.Append(AddCmdNodeWithoutMetadata(customText, uriCommand + "PluginProfile/CustomConfiguration"));
			}
		}

		/// <summary>
		/// Builds the tunnel's route list with the same pairing as ExclusionType: the n-th accepted
		/// address takes prefixSizeList[n]. Missing lists give an empty array rather than null.
		/// </summary>
		private CustomCofigurationRoute[] CustomTextRouteList(string[] addressList, string[] prefixSizeList)
		{
			List<CustomCofigurationRoute> list = new List<CustomCofigurationRoute>();
			if (addressList == null || addressList.Length == 0 || prefixSizeList == null || prefixSizeList.Length == 0)
			{
				return list.ToArray();
			}
			int routeIndex = 0;
			foreach (string address in addressList)
			{
				if (!string.IsNullOrEmpty(address) && !string.Equals(address, "0") && !string.IsNullOrEmpty(prefixSizeList[routeIndex]))
				{
					list.Add(new CustomCofigurationRoute
					{
						Address = address,
						PrefixSize = prefixSizeList[routeIndex]
					});
					routeIndex++;
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Drops empty domain entries. A null or empty list gives an empty array, so the serializer
		/// always receives an array.
		/// </summary>
		private CustomCofigurationDomain[] CustomTextTunnelDomainsResolution(string[] tunnelDomainsResolution)
		{
			List<CustomCofigurationDomain> list = new List<CustomCofigurationDomain>();
			if (tunnelDomainsResolution == null || tunnelDomainsResolution.Length == 0)
			{
				return list.ToArray();
			}
			list.AddRange(from domain in tunnelDomainsResolution
				where !string.IsNullOrEmpty(domain)
				select new CustomCofigurationDomain
				{
					url = domain
				});
			return list.ToArray();
		}

		/// <summary>
		/// Serializes any configuration object to XML text without the default xsi and xsd
		/// namespace declarations, then passes it through FormatPayload.
		/// </summary>
		private string GenerateCustomConfig<T>(T customConfiguration)
		{
			XmlSerializerNamespaces xmlSerializerNamespaces = new XmlSerializerNamespaces();
			xmlSerializerNamespaces.Add(string.Empty, string.Empty);
			XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
			string s;
			using (StringWriter stringWriter = new StringWriter())
			{
				using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter))
				{
					xmlSerializer.Serialize(xmlWriter, customConfiguration, xmlSerializerNamespaces);
					s = stringWriter.ToString();
				}
			}
			return ProfileBaseCommandProcessor.FormatPayload(s);
		}

		/// <summary>
		/// Splits server text into host and port. A bracketed IPv6 literal keeps everything up to
		/// and including ']' as host and takes the text after the last ':' as port. Otherwise the
		/// part before the first ':' is host and the next part is port, so gw:8443 gives gw and
		/// 8443. Text without ':' gives two empty strings.
		/// </summary>
		private Tuple<string, string> GetServerAndPort(string vpnServerHost)
		{
			if (string.IsNullOrEmpty(vpnServerHost))
			{
				return new Tuple<string, string>(string.Empty, string.Empty);
			}
			if (vpnServerHost.IndexOf(":") == -1)
			{
				return new Tuple<string, string>(string.Empty, string.Empty);
			}
			if (vpnServerHost.IndexOf("[") != -1 && vpnServerHost.IndexOf("]") != -1)
			{
				string host = vpnServerHost.Substring(0, vpnServerHost.IndexOf("]") + 1);
				string port = vpnServerHost.Substring(vpnServerHost.LastIndexOf(":") + 1);
				return new Tuple<string, string>(host, port);
			}
			string[] hostParts = vpnServerHost.Split(':');
			return new Tuple<string, string>(hostParts[0], hostParts[1]);
		}

		/// <summary>
		/// Derives the tunnel app's traffic values. Protocol starts at 6, ports at 1-65535 and
		/// address empty, and these stay when either rule string is empty. Example: rules
		/// IPAddress/Ports with values A/443 give 6, 1-65535,443 and A.
		/// </summary>
		private void CustomTextTrafficRules(string localPort, string localAddressRanges, out string protocol, out string port, out string address)
		{
			protocol = "6";
			port = "1-65535";
			address = string.Empty;
			if (!string.IsNullOrEmpty(localPort) && !string.IsNullOrEmpty(localAddressRanges))
			{
				string[] ruleNames = localPort.Split('/');
				string[] ruleValues = localAddressRanges.Split('/');
				int ruleIndex = 0;
				foreach (string rule in ruleNames)
				{
					switch (rule)
					{
					case "IPAddress":
						address = IpAddress(address, ruleValues, ruleIndex);
						break;
					case "Ports":
						port = Ports(port, ruleValues, ruleIndex);
						break;
					default:
							break;
					case "IPProtocol":
							if (!string.IsNullOrEmpty(ruleValues[ruleIndex]))
							{
								protocol = ruleValues[ruleIndex];
							}
							else
							{
								protocol = string.Empty;
							}
							break;
					}
					ruleIndex++;
				}
			}
		}

		/// <summary>
		/// Accumulates address values: the first non-empty value is taken as is, and later
		/// non-empty values are appended after a comma.
		/// </summary>
		private string IpAddress(string address, string[] filterValueEachRule, int ruleCount)
		{
			string result = string.Empty;
			if (string.IsNullOrEmpty(address))
			{
				result = (string.IsNullOrEmpty(filterValueEachRule[ruleCount]) ? string.Empty : filterValueEachRule[ruleCount]);
			}
			else if (!string.IsNullOrEmpty(filterValueEachRule[ruleCount]))
			{
				StringBuilder stringBuilder = new StringBuilder(address);
				stringBuilder.Append(",");
				stringBuilder.Append(filterValueEachRule[ruleCount]);
				result = stringBuilder.ToString();
			}
			return result;
		}

		/// <summary>
		/// Accumulates port values in the same way as IpAddress.
		/// </summary>
		private string Ports(string port, string[] filterValueRule, int ruleCount)
		{
			string result = string.Empty;
			if (string.IsNullOrEmpty(port))
			{
				result = (string.IsNullOrEmpty(filterValueRule[ruleCount]) ? string.Empty : filterValueRule[ruleCount]);
			}
			else if (!string.IsNullOrEmpty(filterValueRule[ruleCount]))
			{
				StringBuilder stringBuilder = new StringBuilder(port);
				stringBuilder.Append(",");
				stringBuilder.Append(filterValueRule[ruleCount]);
				result = stringBuilder.ToString();
			}
			return result;
		}

		/// <summary>
		/// Every node draws its own CmdID, using the same prefix rule as GetTransactionIdentifier.
		/// </summary>
		private string AddCmdNodeWithoutMetadata(string data, string locUri)
		{
			string transactionIdentifier = (string.IsNullOrEmpty(commandPattern) ? transactionProvider.GetTransactionIdentifier : $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}");
			return ProfileBaseCommandProcessor.AddNodeSerializerWithoutMeta(data, locUri, transactionIdentifier);
		}

		private string AddCmdNode(object data, string locUri, ProfileBaseCommandProcessor.MetaDataTypeEnum type, bool isEncodingRequired = false)
		{
			string transactionIdentifier = (string.IsNullOrEmpty(commandPattern) ? transactionProvider.GetTransactionIdentifier : $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}");
			return ProfileBaseCommandProcessor.AddNodeSerializer(data, locUri, type, isEncodingRequired, transactionIdentifier);
		}

		/// <summary>
		/// Picks an EAP builder when protocol is 1. eapType 1 uses credentialType (Certificate or
		/// SmartCard), 3 uses peapInnerType and, for inner type 1, credentialType, 4 uses the
		/// standalone builder, and 2 is handled by EapTypeEapTtls. Each match replaces
		/// customConfiguration. With no match, including any protocol other than 1, the previous
		/// document remains.
		/// </summary>
		private void EapTypeWithInnerAuthentication()
		{
			if (protocol == 1 && eapType == 1 && string.Equals(credentialType, "Certificate"))
			{
				EAPTLSWithCertificate();
			}
			else if (protocol == 1 && eapType == 1 && string.Equals(credentialType, "SmartCard"))
			{
				EAPTLSWithSmartCard();
			}
			else if (protocol == 1 && eapType == 4)
			{
				CustomConfigurationEap();
			}
			if (protocol == 1 && eapType == 3 && peapInnerType == 1 && string.Equals(credentialType, "SmartCard"))
			{
				EAPPeapWithSmartCard();
			}
			if (protocol == 1 && eapType == 3 && peapInnerType == 1 && string.Equals("Certificate", credentialType))
			{
				EAPPeapWithCertificate();
			}
			if (protocol == 1 && eapType == 3 && peapInnerType == 2)
			{
				EAPWithPeap();
			}
			EapTypeEapTtls();
		}

		/// <summary>
		/// Maps ttlsInnerType to a TTLS builder: 1 with Certificate or SmartCard, 2 inner EAP, 3
		/// PAP, 4 CHAP, 5 MSCHAPv2. Example: protocol 1, eapType 2 and inner type 5 select
		/// EAPTTLSWithMsChapV2.
		/// </summary>
		private void EapTypeEapTtls()
		{
			if (protocol == 1 && eapType == 2 && ttlsInnerType == 1 && string.Equals("Certificate", credentialType))
			{
				EAPTTLSInnerTypeWithCertificate();
			}
			if (protocol == 1 && eapType == 2 && ttlsInnerType == 1 && string.Equals("SmartCard", credentialType))
			{
				EAPTTLSInnerTypeWithSmartCard();
			}
			if (protocol == 1 && eapType == 2 && ttlsInnerType == 2)
			{
				EAPTTLSWithEapMsChapV2();
			}
			if (protocol == 1 && eapType == 2 && ttlsInnerType == 5)
			{
				EAPTTLSWithMsChapV2();
			}
			if (protocol == 1 && eapType == 2 && ttlsInnerType == 4)
			{
				EAPTTLSWithChap();
			}
			if (protocol == 1 && eapType == 2 && ttlsInnerType == 3)
			{
				EAPTTLSWithPap();
			}
		}

		/// <summary>
		/// Builds a TTLS document whose phase 2 is PAP. The anonymous identity is the value read
		/// from the TrustedCertificateThumbprint key.
		/// </summary>
		private void EAPTTLSWithPap()
		{
			EapTtlsServerValidation serverValidation = new EapTtlsServerValidation
			{
				DisablePrompt = false,
				DisablePromptSpecified = true,
				ServerNames = null
			};
			EapTtlsPhase1Identity phaseIdentity = new EapTtlsPhase1Identity
			{
				AnonymousIdentity = identityPrivacy,
				IdentityPrivacy = true,
				IdentityPrivacySpecified = true
			};
			// The three non-EAP TTLS builders differ only in the phase 2 member set here; they
			// share the same server validation, identity and EapMethod header.
			EapTtlsPhase2Authentication eapType = new EapTtlsPhase2Authentication
			{
				PAPAuthentication = new PAPAuthentication()
			};
			EapTtls eap = new EapTtls
			{
				Phase1Identity = phaseIdentity,
				Phase2Authentication = eapType,
				ServerValidation = serverValidation
			};
			Config1 eapMethod = new Config1
			{
				Item = eap
			};
			EapHostConfigEapMethod config = new EapHostConfigEapMethod
			{
				AuthorId = 311u,
				Type = 21,
				VendorId = 0u,
				VendorType = 0u
			};
			EapHostConfig eapHostConfig = new EapHostConfig
			{
				EapMethod = config,
				Config = eapMethod
			};
			customConfiguration = eapHostConfig;
		}

		private void EAPTTLSWithChap()
		{
			EapTtlsServerValidation serverValidation = new EapTtlsServerValidation
			{
				DisablePrompt = false,
				DisablePromptSpecified = true,
				ServerNames = null
			};
			EapTtlsPhase1Identity phaseIdentity = new EapTtlsPhase1Identity
			{
				AnonymousIdentity = identityPrivacy,
				IdentityPrivacy = true,
				IdentityPrivacySpecified = true
			};
			EapTtlsPhase2Authentication eapType = new EapTtlsPhase2Authentication
			{
				CHAPAuthentication = new CHAPAuthentication()
			};
			EapTtls eap = new EapTtls
			{
				Phase1Identity = phaseIdentity,
				Phase2Authentication = eapType,
				ServerValidation = serverValidation
			};
			Config1 eapMethod = new Config1
			{
				Item = eap
			};
			EapHostConfigEapMethod config = new EapHostConfigEapMethod
			{
				AuthorId = 311u,
				Type = 21,
				VendorId = 0u,
				VendorType = 0u
			};
			EapHostConfig eapHostConfig = new EapHostConfig
			{
				EapMethod = config,
				Config = eapMethod
			};
			customConfiguration = eapHostConfig;
		}

		private void EAPTTLSWithMsChapV2()
		{
			EapTtlsServerValidation serverValidation = new EapTtlsServerValidation
			{
				DisablePrompt = false,
				DisablePromptSpecified = true,
				ServerNames = null
			};
			EapTtlsPhase1Identity phaseIdentity = new EapTtlsPhase1Identity
			{
				AnonymousIdentity = identityPrivacy,
				IdentityPrivacy = true,
				IdentityPrivacySpecified = true
			};
			EapTtlsPhase2Authentication eapType = new EapTtlsPhase2Authentication
			{
				MSCHAPv2Authentication = new MSCHAPv2Authentication()
			};
			EapTtls eap = new EapTtls
			{
				Phase1Identity = phaseIdentity,
				Phase2Authentication = eapType,
				ServerValidation = serverValidation
			};
			Config1 eapMethod = new Config1
			{
				Item = eap
			};
			EapHostConfigEapMethod config = new EapHostConfigEapMethod
			{
				AuthorId = 311u,
				Type = 21,
				VendorId = 0u,
				VendorType = 0u
			};
			EapHostConfig eapHostConfig = new EapHostConfig
			{
				EapMethod = config,
				Config = eapMethod
			};
			customConfiguration = eapHostConfig;
		}

		/// <summary>
		/// Builds TTLS with an inner type-26 EAP method using the Windows logon setting. The string
		/// Type "26" and the numeric 26 passed on must agree.
		/// </summary>
		private void EAPTTLSWithEapMsChapV2()
		{
			EapTtlsServerValidation serverValidation = new EapTtlsServerValidation
			{
				DisablePrompt = false,
				DisablePromptSpecified = true,
				ServerNames = null
			};
			EapType item = new EapType
			{
				UseWinLogonCredentials = useWindowsLogOnCredentials,
				UseWinLogonCredentialsSpecified = true
			};
			EapTtlsPhase1Identity phaseIdentity = new EapTtlsPhase1Identity
			{
				AnonymousIdentity = identityPrivacy,
				IdentityPrivacy = true,
				IdentityPrivacySpecified = true
			};
			BaseEapParameters eap = new BaseEapParameters
			{
				Item = item,
				Type = "26"
			};
			EapTTlsUpdateCustomConfig(phaseIdentity, eap, serverValidation, 26);
		}

		/// <summary>
		/// Builds TTLS with a smart-card inner type-13 method. The empty-string credentials source
		/// and GroupSmartCardCerts mark the smart-card case, and identity privacy is off here,
		/// unlike the certificate variant.
		/// </summary>
		private void EAPTTLSInnerTypeWithSmartCard()
		{
			CredentialsSourceParameters credentialsSource = new CredentialsSourceParameters
			{
				Item = string.Empty
			};
			ServerValidationParameters serverValidation = new ServerValidationParameters
			{
				DisableUserPromptForServerValidation = false,
				DisableUserPromptForServerValidationSpecified = true,
				ServerNames = new ServerValidationParametersServerNames()
			};
			EapTtlsServerValidation serverValidation2 = new EapTtlsServerValidation
			{
				DisablePrompt = false,
				DisablePromptSpecified = true,
				ServerNames = null
			};
			TLSExtensions tLSExtensions = new TLSExtensions
			{
				GroupSmartCardCerts = true
			};
			EapType1 item = new EapType1
			{
				AcceptServerName = false,
				AcceptServerNameSpecified = true,
				CredentialsSource = credentialsSource,
				DifferentUsername = false,
				DifferentUsernameSpecified = true,
				PerformServerValidation = false,
				PerformServerValidationSpecified = true,
				ServerValidation = serverValidation,
				TLSExtensions = tLSExtensions
			};
			EapTtlsPhase1Identity phaseIdentity = new EapTtlsPhase1Identity
			{
				AnonymousIdentity = identityPrivacy,
				IdentityPrivacy = false,
				IdentityPrivacySpecified = true
			};
			BaseEapParameters eap = new BaseEapParameters
			{
				Item = item,
				Type = "13"
			};
			EapTTlsUpdateCustomConfig(phaseIdentity, eap, serverValidation2, 13);
		}

		/// <summary>
		/// Builds TTLS with a certificate inner type-13 method, using the SimpleCertSelection value
		/// read from the SmartCardRequired key.
		/// </summary>
		private void EAPTTLSInnerTypeWithCertificate()
		{
			CertSelection item = new CertSelection
			{
				SimpleCertSelection = simpleCertSelection,
				SimpleCertSelectionSpecified = true
			};
			CredentialsSourceParameters credentialsSource = new CredentialsSourceParameters
			{
				Item = item
			};
			ServerValidationParameters serverValidation = new ServerValidationParameters
			{
				DisableUserPromptForServerValidation = false,
				DisableUserPromptForServerValidationSpecified = true,
				ServerNames = new ServerValidationParametersServerNames()
			};
			EapTtlsServerValidation serverValidation2 = new EapTtlsServerValidation
			{
				DisablePrompt = false,
				DisablePromptSpecified = true,
				ServerNames = null
			};
			EapType1 item2 = new EapType1
			{
				AcceptServerName = false,
				AcceptServerNameSpecified = true,
				CredentialsSource = credentialsSource,
				DifferentUsername = false,
				DifferentUsernameSpecified = true,
				PerformServerValidation = false,
				PerformServerValidationSpecified = true,
				ServerValidation = serverValidation,
				TLSExtensions = null
			};
			EapTtlsPhase1Identity phaseIdentity = new EapTtlsPhase1Identity
			{
				AnonymousIdentity = identityPrivacy,
				IdentityPrivacy = true,
				IdentityPrivacySpecified = true
			};
			BaseEapParameters eap = new BaseEapParameters
			{
				Item = item2,
				Type = "13"
			};
			EapTTlsUpdateCustomConfig(phaseIdentity, eap, serverValidation2, 13);
		}

		/// <summary>
		/// Nests the inner method in its own EapHostConfig, whose header carries the given type and
		/// AuthorId 0, and places it as phase 2. The outer document then gets the AuthorId 311,
		/// Type 21 header shared by all TTLS builders.
		/// </summary>
		private void EapTTlsUpdateCustomConfig(EapTtlsPhase1Identity phaseIdentity, BaseEapParameters eap2, EapTtlsServerValidation serverValidation1, byte type)
		{
			Config1 eapMethod = new Config1
			{
				Item = eap2
			};
			EapHostConfigEapMethod config = new EapHostConfigEapMethod
			{
				AuthorId = 311u,
				Type = 21,
				VendorId = 0u,
				VendorType = 0u
			};
			EapHostConfigEapMethod config2 = new EapHostConfigEapMethod
			{
				AuthorId = 0u,
				Type = type,
				VendorId = 0u,
				VendorType = 0u
			};
			EapHostConfig maschapConfig = new EapHostConfig
			{
				EapMethod = config2,
				Config = eapMethod
			};
			EapTtlsPhase2Authentication phase2Authentication = new EapTtlsPhase2Authentication
			{
				EapHostConfig = maschapConfig
			};
			EapTtls eap3 = new EapTtls
			{
				Phase1Identity = phaseIdentity,
				Phase2Authentication = phase2Authentication,
				ServerValidation = serverValidation1
			};
			Config1 item = new Config1
			{
				Item = eap3
			};
			EapHostConfig eapHostConfig = new EapHostConfig
			{
				EapMethod = config,
				Config = item
			};
			customConfiguration = eapHostConfig;
		}

		/// <summary>
		/// Builds PEAP with an inner type-26 method. This variant turns server validation on, while
		/// the certificate and smart-card PEAP variants turn it off.
		/// </summary>
		private void EAPWithPeap()
		{
			PeapExtensionsType peapExtensions = new PeapExtensionsType
			{
				PerformServerValidation = true,
				PeapExtensionsV2 = new PeapExtensionsTypeV2(),
				PerformServerValidationSpecified = true,
				AcceptServerNameSpecified = true,
				AcceptServerName = false,
				IdentityPrivacy = new IdentityPrivacyParameters1
				{
					EnableIdentityPrivacy = enableIdentityPrivacy,
					EnableIdentityPrivacySpecified = true
				}
			};
			// The XmlSerializer Specified convention applies throughout these builders: a member
			// is emitted only when its paired Specified flag is true.
			ServerValidationParameters1 serverValidation = new ServerValidationParameters1
			{
				DisableUserPromptForServerValidation = false,
				DisableUserPromptForServerValidationSpecified = true,
				PerformServerValidation = true,
				ServerNames = new ServerValidationParametersServerNames1()
			};
			EapType item = new EapType
			{
				UseWinLogonCredentials = useWindowsLogOnCredentials,
				UseWinLogonCredentialsSpecified = true
			};
			EapType2 eap = new EapType2
			{
				Eap = new BaseEapParameters
				{
					Item = item,
					Type = "26"
				},
				EnableQuarantineChecks = true,
				FastReconnect = fastReconnect,
				FastReconnectSpecified = true,
				RequireCryptoBinding = false,
				InnerEapOptional = false,
				InnerEapOptionalSpecified = true,
				PeapExtensions = peapExtensions,
				ServerValidation = serverValidation
			};
			CustomConfigForPeap(eap);
		}

		private void EAPPeapWithCertificate()
		{
			PeapExtensionsType peapExtensions = new PeapExtensionsType
			{
				PerformServerValidation = false,
				PeapExtensionsV2 = new PeapExtensionsTypeV2(),
				PerformServerValidationSpecified = true,
				AcceptServerNameSpecified = true,
				AcceptServerName = false,
				IdentityPrivacy = new IdentityPrivacyParameters1
				{
					EnableIdentityPrivacy = enableIdentityPrivacy,
					EnableIdentityPrivacySpecified = true
				}
			};
			CertSelection item = new CertSelection
			{
				SimpleCertSelection = simpleCertSelection,
				SimpleCertSelectionSpecified = true
			};
			CredentialsSourceParameters credentialsSource = new CredentialsSourceParameters
			{
				Item = item
			};
			ServerValidationParameters1 serverValidation = new ServerValidationParameters1
			{
				DisableUserPromptForServerValidation = false,
				DisableUserPromptForServerValidationSpecified = true,
				PerformServerValidation = false,
				ServerNames = new ServerValidationParametersServerNames1()
			};
			ServerValidationParameters serverValidation2 = new ServerValidationParameters
			{
				DisableUserPromptForServerValidation = false,
				DisableUserPromptForServerValidationSpecified = true,
				ServerNames = new ServerValidationParametersServerNames()
			};
			EapType1 item2 = new EapType1
			{
				CredentialsSource = credentialsSource,
				PerformServerValidation = false,
				PerformServerValidationSpecified = true,
				ServerValidation = serverValidation2,
				TLSExtensions = null
			};
			EapType2 eap = new EapType2
			{
				Eap = new BaseEapParameters
				{
					Item = item2,
					Type = "13"
				},
				EnableQuarantineChecks = true,
				FastReconnect = fastReconnect,
				FastReconnectSpecified = true,
				RequireCryptoBinding = false,
				InnerEapOptional = false,
				InnerEapOptionalSpecified = true,
				PeapExtensions = peapExtensions,
				ServerValidation = serverValidation
			};
			CustomConfigForPeap(eap);
		}

		/// <summary>
		/// Wraps a PEAP body in BaseEapParameters of type "25" under a header with Type 25 and
		/// AuthorId 0, and stores it as the current document.
		/// </summary>
		private void CustomConfigForPeap(EapType2 eaptype1)
		{
			BaseEapParameters eapParameters = new BaseEapParameters
			{
				Type = "25",
				Item = eaptype1
			};
			Config1 eapMethod = new Config1
			{
				Item = eapParameters
			};
			EapHostConfigEapMethod config = new EapHostConfigEapMethod
			{
				AuthorId = 0u,
				Type = 25,
				VendorId = 0u,
				VendorType = 0u
			};
			EapHostConfig eapHostConfig = new EapHostConfig
			{
				EapMethod = config,
				Config = eapMethod
			};
			customConfiguration = eapHostConfig;
		}

		/// <summary>
		/// Builds PEAP with a smart-card inner type-13 method. Unlike the certificate variant, it
		/// sets no AcceptServerName.
		/// </summary>
		private void EAPPeapWithSmartCard()
		{
			PeapExtensionsType peapExtensions = new PeapExtensionsType
			{
				PerformServerValidation = false,
				PeapExtensionsV2 = new PeapExtensionsTypeV2(),
				PerformServerValidationSpecified = true,
				IdentityPrivacy = new IdentityPrivacyParameters1
				{
					EnableIdentityPrivacy = enableIdentityPrivacy,
					EnableIdentityPrivacySpecified = true
				}
			};
			CredentialsSourceParameters credentialsSource = new CredentialsSourceParameters
			{
				Item = string.Empty
			};
			ServerValidationParameters1 serverValidation = new ServerValidationParameters1
			{
				DisableUserPromptForServerValidation = false,
				DisableUserPromptForServerValidationSpecified = true,
				PerformServerValidation = false,
				ServerNames = new ServerValidationParametersServerNames1()
			};
			ServerValidationParameters serverValidation2 = new ServerValidationParameters
			{
				DisableUserPromptForServerValidation = false,
				DisableUserPromptForServerValidationSpecified = true,
				ServerNames = new ServerValidationParametersServerNames()
			};
			TLSExtensions tLSExtensions = new TLSExtensions
			{
				GroupSmartCardCerts = true
			};
			EapType1 item = new EapType1
			{
				CredentialsSource = credentialsSource,
				PerformServerValidation = false,
				PerformServerValidationSpecified = true,
				ServerValidation = serverValidation2,
				TLSExtensions = tLSExtensions
			};
			EapType2 eap = new EapType2
			{
				Eap = new BaseEapParameters
				{
					Item = item,
					Type = "13"
				},
				EnableQuarantineChecks = true,
				FastReconnect = fastReconnect,
				FastReconnectSpecified = true,
				RequireCryptoBinding = false,
				InnerEapOptional = false,
				InnerEapOptionalSpecified = true,
				PeapExtensions = peapExtensions,
				ServerValidation = serverValidation
			};
			CustomConfigForPeap(eap);
		}

		/// <summary>
		/// Used when eapType is 4: a standalone type-26 method with the Windows logon setting and
		/// no outer tunnel.
		/// </summary>
		private void CustomConfigurationEap()
		{
			EapType item = new EapType
			{
				UseWinLogonCredentials = useWindowsLogOnCredentials,
				UseWinLogonCredentialsSpecified = true
			};
			BaseEapParameters eap = new BaseEapParameters
			{
				Item = item,
				Type = "26"
			};
			Config1 eapMethod = new Config1
			{
				Item = eap
			};
			EapHostConfigEapMethod config = new EapHostConfigEapMethod
			{
				AuthorId = 0u,
				Type = 26,
				VendorId = 0u,
				VendorType = 0u
			};
			EapHostConfig eapHostConfig = new EapHostConfig
			{
				EapMethod = config,
				Config = eapMethod
			};
			customConfiguration = eapHostConfig;
		}

		/// <summary>
		/// Builds a standalone type-13 smart-card document.
		/// DisableUserPromptForServerValidationSpecified is false, so that element is left out.
		/// </summary>
		private void EAPTLSWithSmartCard()
		{
			CredentialsSourceParameters credentialsSource = new CredentialsSourceParameters
			{
				Item = string.Empty
			};
			ServerValidationParameters serverValidation = new ServerValidationParameters
			{
				DisableUserPromptForServerValidation = false,
				DisableUserPromptForServerValidationSpecified = false,
				ServerNames = new ServerValidationParametersServerNames()
			};
			TLSExtensions tLSExtensions = new TLSExtensions
			{
				GroupSmartCardCerts = true
			};
			EapType1 eaptype = new EapType1
			{
				AcceptServerName = false,
				AcceptServerNameSpecified = true,
				CredentialsSource = credentialsSource,
				DifferentUsername = false,
				DifferentUsernameSpecified = true,
				PerformServerValidation = false,
				PerformServerValidationSpecified = true,
				ServerValidation = serverValidation,
				TLSExtensions = tLSExtensions
			};
			SetCustomConfiguration(eaptype);
		}

		/// <summary>
		/// Shared wrapper for the two standalone type-13 builders. VendorId and VendorType are left
		/// at their defaults.
		/// </summary>
		private void SetCustomConfiguration(EapType1 eaptype2)
		{
			BaseEapParameters eapParameters = new BaseEapParameters
			{
				Type = "13",
				Item = eaptype2
			};
			Config1 eapMethod = new Config1
			{
				Item = eapParameters
			};
			EapHostConfigEapMethod config = new EapHostConfigEapMethod
			{
				Type = 13,
				AuthorId = 0u
			};
			EapHostConfig eapHostConfig = new EapHostConfig
			{
				Config = eapMethod,
				EapMethod = config
			};
			customConfiguration = eapHostConfig;
		}

		/// <summary>
		/// Builds a standalone type-13 certificate document. AcceptServerName and DifferentUsername
		/// are not marked Specified, so they are left out.
		/// </summary>
		private void EAPTLSWithCertificate()
		{
			CertSelection item = new CertSelection
			{
				SimpleCertSelection = simpleCertSelection,
				SimpleCertSelectionSpecified = true
			};
			CredentialsSourceParameters credentialsSource = new CredentialsSourceParameters
			{
				Item = item
			};
			ServerValidationParameters serverValidation = new ServerValidationParameters
			{
				DisableUserPromptForServerValidation = false,
				DisableUserPromptForServerValidationSpecified = true,
				ServerNames = new ServerValidationParametersServerNames()
			};
			EapType1 eaptype = new EapType1
			{
				AcceptServerName = false,
				AcceptServerNameSpecified = false,
				CredentialsSource = credentialsSource,
				DifferentUsername = false,
				DifferentUsernameSpecified = false,
				PerformServerValidation = false,
				PerformServerValidationSpecified = true,
				ServerValidation = serverValidation,
				TLSExtensions = null
			};
			SetCustomConfiguration(eaptype);
		}

		/// <summary>
		/// A second pass over the same groups that reads only the EAP-related keys, under the key
		/// names shown. Convert.ToInt32 and bool.Parse throw on values they cannot parse.
		/// </summary>
		private void SettingsWithIsNative(IEnumerable<Dictionary<string, string>> payloadGroups)
		{
			foreach (Dictionary<string, string> payloadGroup in payloadGroups)
			{
				foreach (KeyValuePair<string, string> item in payloadGroup)
				{
					string key = item.Key;
					string value = item.Value;
					switch (key)
					{
						case "TrustedCertificateThumbprint":
							identityPrivacy = value;
							break;
						case "InnerIdentity":
							eapType = Convert.ToInt32(value);
							break;
						case "Protocol":
							protocol = Convert.ToInt32(value);
							break;
						case "Role":
							credentialType = value;
							break;
						case "Realm":
							ttlsInnerType = Convert.ToInt32(value);
							break;
						case "MachineAuthentication":
							peapInnerType = Convert.ToInt32(value);
							break;
						case "SmartCardRequired":
							simpleCertSelection = bool.Parse(value);
							break;
						case "SingleSignOn":
							fastReconnect = bool.Parse(value);
							break;
						case "AllowManualVPNConfiguration":
							enableIdentityPrivacy = bool.Parse(value);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Dispatches each key through GetSettingValue, CheckRemainingSettings and
		/// CheckRestSettings in turn, each handling a subset. Keys matched nowhere are ignored, and
		/// later groups overwrite earlier values.
		/// </summary>
		private void GetSettingValues(IEnumerable<Dictionary<string, string>> payloadGroups, ProfileContext profileContext)
		{
			foreach (Dictionary<string, string> payloadGroup in payloadGroups)
			{
				foreach (KeyValuePair<string, string> item in payloadGroup)
				{
					switch (item.Key)
					{
					case "VpnConnectionName":
						// Escaped and then HTML-encoded before it goes into URIs, matching how the
						// previous name and the removal name are encoded.
						name = HtmlEncoder.Default.Encode(Uri.EscapeDataString(item.Value));
						uriCommand = string.Format("./{0}/Vendor/MSFT/VPNv2/{1}/", (profileContext.ProfilePayloadSettings.ProfileContext == Context.User.ToString()) ? "User" : "Device", name);
						continue;
					case "ConnectionType":
						routingPolicyType = item.Value;
						continue;
					case "ApplicationList":
						// Application names are separated by '?', while the parallel per-app lists
						// use ':'.
						applicationList = ((!string.IsNullOrEmpty(item.Value)) ? item.Value.Split('?') : null);
						continue;
					}
					GetSettingValue(item);
				}
			}
		}

		/// <summary>
		/// Separators differ by key: '/' for the domain, DNS and web proxy lists, and ':' for the
		/// four traffic-rule lists. bool.Parse throws on values other than true or false.
		/// </summary>
		private void GetSettingValue(KeyValuePair<string, string> setting)
		{
			switch (setting.Key)
			{
			case "DomainNameList":
				domainNameList = ((!string.IsNullOrEmpty(setting.Value)) ? setting.Value.Split('/') : null);
				return;
			case "DNSServersList":
				dnsServersList = ((!string.IsNullOrEmpty(setting.Value)) ? setting.Value.Split('/') : null);
				return;
			case "WebProxyServerList":
				webProxyServerList = ((!string.IsNullOrEmpty(setting.Value)) ? setting.Value.Split('/') : null);
				return;
			case "HTTPProxy":
				protocolList = ((!string.IsNullOrEmpty(setting.Value)) ? setting.Value.Split(':') : null);
				return;
			case "HTTPProxyType":
				claimsList = ((!string.IsNullOrEmpty(setting.Value)) ? setting.Value.Split(':') : null);
				return;
			case "HTTPProxyUsername":
				localPortsList = ((!string.IsNullOrEmpty(setting.Value)) ? setting.Value.Split(':') : null);
				return;
			case "HTTPProxyPassword":
				localAddressRangesList = ((!string.IsNullOrEmpty(setting.Value)) ? setting.Value.Split(':') : null);
				return;
			case "RememberCredentials":
				rememberCredentials = bool.Parse(setting.Value);
				return;
			case "AlwaysOn":
				alwaysOn = bool.Parse(setting.Value);
				return;
			}
			CheckRemainingSettings(setting);
		}

		private void CheckRemainingSettings(KeyValuePair<string, string> setting)
		{
			switch (setting.Key)
			{
			case "DNSSuffix":
				dnsSuffix = setting.Value;
				return;
			case "BypassForLocal":
				byPassForLocal = bool.Parse(setting.Value);
				return;
			case "LockDown":
				lockDown = bool.Parse(setting.Value);
				return;
			case "ProxyServer":
				proxyServer = setting.Value;
				return;
			case "ProxyPort":
				autoConfigUrl = setting.Value;
				return;
			case "CustomText":
				customText = setting.Value;
				return;
			case "UseWindowsLogonCredentials":
				useWindowsLogOnCredentials = bool.Parse(setting.Value);
				return;
			case "AuthName":
				customConfig = setting.Value;
				return;
			case "TunnelDomainsResolution":
				tunnelDomainsResolution = ((!string.IsNullOrEmpty(setting.Value)) ? setting.Value.Split(',') : null);
				return;
			}
			CheckRestSettings(setting);
		}

		private void CheckRestSettings(KeyValuePair<string, string> setting)
		{
			switch (setting.Key)
			{
			case "EnterpriseNetworkDomainNames":
				// An empty value is stored as null, which LanvarenTunnelCheck treats as not set.
				enterpriseNetworkDomainNames = ((!string.IsNullOrEmpty(setting.Value)) ? setting.Value : null);
				return;
			case "IsDesktopClientEnabled":
				isDesktopClientEnabled = bool.Parse(setting.Value);
				return;
			case "FullDeviceEnabled":
				fullDeviceEnabled = bool.Parse(setting.Value);
				return;
			case "UserDefinedName":
				applicationTriggeringList = ((!string.IsNullOrEmpty(setting.Value)) ? setting.Value.Split(':') : null);
				return;
			case "IdleDisconnectSeconds":
				trustedNetworkDetection = setting.Value;
				return;
			case "VpnXmlPayload":
				vpnXmlPayload = setting.Value;
				return;
			case "VpnConnectionType":
				// Only sets flags and the native protocol, so several VpnConnectionType keys
				// across groups could set more than one flag.
				VpnConnectionType(setting.Value);
				return;
			case "Server":
				// HTML-encoded only, without percent-escaping, unlike the connection name.
				vpnServer = HtmlEncoder.Default.Encode(setting.Value);
				return;
			case "VPNType":
				routingPolicy = ((!string.IsNullOrEmpty(setting.Value)) ? setting.Value.Split(':') : null);
				return;
			case "ApplicationId":
				applicationIdList = ((!string.IsNullOrEmpty(setting.Value)) ? setting.Value.Split('?') : null);
				return;
			case "ExclusionType":
				addressList = ((!string.IsNullOrEmpty(setting.Value)) ? setting.Value.Split(',') : null);
				return;
			case "ExclusionTypeValue":
				prefixSizeList = ((!string.IsNullOrEmpty(setting.Value)) ? setting.Value.Split(',') : null);
				break;
			}
		}

		/// <summary>
		/// Enum.Parse accepts member names or numeric text and throws on anything else. A numeric
		/// value that matches no case sets no flag. Flags are only ever set to true.
		/// </summary>
		private void VpnConnectionType(string settingValue)
		{
			switch ((WinRTVpnConnectionType)System.Enum.Parse(typeof(WinRTVpnConnectionType), settingValue))
			{
			case WinRTVpnConnectionType.CheckPointMobile:
				isCheckPoint = true;
				break;
			case WinRTVpnConnectionType.F5EdgeClient:
				isF5 = true;
				break;
			case WinRTVpnConnectionType.JuniperPulse:
				isJuniper = true;
				break;
			case WinRTVpnConnectionType.SonicWallMobileConnect:
				isSonicWall = true;
				break;
			case WinRTVpnConnectionType.GlobalProtect:
				isGlobalProtect = true;
				break;
			case WinRTVpnConnectionType.IKEv2:
				nativeProtocolType = "IKEV2";
				isNative = true;
				break;
			case WinRTVpnConnectionType.L2TP:
				nativeProtocolType = "L2TP";
				isNative = true;
				break;
			case WinRTVpnConnectionType.PPTP:
				nativeProtocolType = "PPTP";
				isNative = true;
				break;
			case WinRTVpnConnectionType.Automatic:
				nativeProtocolType = "Automatic";
				isNative = true;
				break;
			case WinRTVpnConnectionType.LanvarenTunnel:
				isLanvarenTunnel = true;
				break;
			}
		}

		/// <summary>
		/// Gives a CmdID with the optional prefix followed by a dot, or the plain identifier when
		/// no prefix is set.
		/// </summary>
		private string GetTransactionIdentifier()
		{
			if (string.IsNullOrEmpty(commandPattern))
			{
				return transactionProvider.GetTransactionIdentifier;
			}
			return $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}";
		}
	}
}

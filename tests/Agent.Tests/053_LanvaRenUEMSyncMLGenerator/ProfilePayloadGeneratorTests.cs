using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using LanvaRen.UEM.SyncML.Generator.Profiles;
using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model.PayloadModel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Agent.Tests.SyncMLGenerator
{
    public class ProfilePayloadGeneratorTests
    {
        private static readonly XNamespace Wlan = "http://www.microsoft.com/networking/WLAN/profile/v1";
        private static readonly XNamespace OneX = "http://www.microsoft.com/networking/OneX/v1";
        private static readonly XNamespace Ehc = "http://www.microsoft.com/provisioning/EapHostConfig";
        private static readonly XNamespace EapCommon = "http://www.microsoft.com/provisioning/EapCommon";
        private static readonly XNamespace BaseEap = "http://www.microsoft.com/provisioning/BaseEapConnectionPropertiesV1";
        private static readonly XNamespace Tls = "http://www.microsoft.com/provisioning/EapTlsConnectionPropertiesV1";
        private static readonly XNamespace Peap = "http://www.microsoft.com/provisioning/MsPeapConnectionPropertiesV1";
        private static readonly XNamespace MsChap = "http://www.microsoft.com/provisioning/MsChapV2ConnectionPropertiesV1";

        private readonly ProfilePayloadGenerator generator = new ProfilePayloadGenerator();

        private static DeviceContext Device(ModelFamily family = ModelFamily.WINDOWS_11, int build = 19045) =>
            new DeviceContext { ModelFamily = family, ProviderId = "prov", OSBuildVersion = build };

        private static Dictionary<string, string> Payload(string type, params string[] keysAndValues)
        {
            var payload = new Dictionary<string, string> { ["PayloadType"] = type };
            for (var i = 0; i < keysAndValues.Length; i += 2)
            {
                payload[keysAndValues[i]] = keysAndValues[i + 1];
            }

            return payload;
        }

        private static ProfileContext Profile(string context, params Dictionary<string, string>[] payloads) => new ProfileContext
        {
            CommandPrefix = "p",
            ProfilePayloadSettings = new ProfilePayloadSettings { ProfileUuid = Guid.Empty, Version = 3, ProfileContext = context, ProfilePayload = payloads.ToList() }
        };

        private static XElement Body(string syncMl) => XElement.Parse("<SyncBody>" + syncMl + "</SyncBody>");

        private static XElement Command(XElement body, string locUri) =>
            body.Descendants("LocURI").Single(l => l.Value == locUri).Parent.Parent.Parent;

        private static string Data(XElement body, string locUri) => Command(body, locUri).Element("Item").Element("Data").Value;

        private static XElement WifiProfileXml(XElement body, string ssid) => XElement.Parse(Data(body, $"./Vendor/MSFT/WiFi/Profile/{ssid}/WlanXml"));

        [Fact]
        public void WifiPskProfileIsSentAsOneAtomicAfterTheNodeCache_AndAnSsidChangeDeletesTheOldProfile()
        {
            var wifi = Payload("com.lanvaren.winrt.wifi", "SSID", "My Net", "HIDDEN_NETWORK", "True", "SecurityAuthentication", "WPA2PSK",
                "SecurityEncryption", "AES", "SharedKeyMaterial", "secret", "AutoJoin", "False");

            var body = Body(generator.GeneratePayload(Profile("Device", wifi), Device()));

            var atomic = body.Elements().Single();
            Assert.Equal("Atomic", atomic.Name.LocalName);
            Assert.StartsWith("p.", atomic.Element("CmdID").Value);
            Assert.EndsWith("/NodeURI", atomic.Element("Replace").Descendants("LocURI").Single().Value);
            var profile = WifiProfileXml(body, "My%20Net");
            Assert.Equal("My Net", profile.Element(Wlan + "SSIDConfig").Element(Wlan + "SSID").Element(Wlan + "name").Value);
            Assert.Equal("true", profile.Element(Wlan + "SSIDConfig").Element(Wlan + "nonBroadcast").Value);
            Assert.Equal("manual", profile.Element(Wlan + "connectionMode").Value);
            var security = profile.Element(Wlan + "MSM").Element(Wlan + "security");
            Assert.Equal("WPA2PSK", security.Element(Wlan + "authEncryption").Element(Wlan + "authentication").Value);
            Assert.Equal("false", security.Element(Wlan + "authEncryption").Element(Wlan + "useOneX").Value);
            Assert.Equal("passPhrase", security.Element(Wlan + "sharedKey").Element(Wlan + "keyType").Value);
            Assert.Equal("secret", security.Element(Wlan + "sharedKey").Element(Wlan + "keyMaterial").Value);

            // Devices before Windows 10 desktop get the WMI bridge node instead.
            var older = Body(generator.GeneratePayload(Profile("Device", wifi), Device(ModelFamily.Desktop)));
            Assert.Contains(older.Descendants("LocURI"), l => l.Value == "./cimv2/MDM_WirelessProfileXml/MDM_WirelessProfileXml.Name=%22My%20Net%22/ProfileXml");

            var renamed = Profile("Device", wifi);
            renamed.PreviousWiFiSsidToRemove = "Old Net";
            var sequence = Body(generator.GeneratePayload(renamed, Device())).Elements().Single();
            Assert.Equal("Sequence", sequence.Name.LocalName);
            Assert.Equal(new[] { "CmdID", "Atomic", "Delete" }, sequence.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("./Vendor/MSFT/WiFi/Profile/Old%20Net/WlanXml", sequence.Element("Delete").Descendants("LocURI").Single().Value);
        }

        [Fact]
        public void EnterpriseWifiCarriesTheEapConfigurationForEachProtocol()
        {
            var tls = Payload("com.lanvaren.winrt.wifi", "SSID", "Corp", "SecurityAuthentication", "WPA2", "SecurityEncryption", "AES",
                "Protocols", "EAPTLS", "TLSTrustedServerCommonNames", "aa,bb");
            var security = WifiProfileXml(Body(generator.GeneratePayload(Profile("User", tls), Device())), "Corp").Element(Wlan + "MSM").Element(Wlan + "security");

            Assert.Equal("true", security.Element(Wlan + "authEncryption").Element(Wlan + "useOneX").Value);
            Assert.Null(security.Element(Wlan + "sharedKey"));
            var oneX = security.Element(OneX + "OneX");
            Assert.Equal("user", oneX.Element(OneX + "authMode").Value);
            var hostConfig = oneX.Element(OneX + "EAPConfig").Element(Ehc + "EapHostConfig");
            Assert.Equal("13", hostConfig.Element(Ehc + "EapMethod").Element(EapCommon + "Type").Value);
            var eapTls = hostConfig.Element(Ehc + "Config").Element(BaseEap + "Eap").Element(Tls + "EapType");
            Assert.Equal("true", eapTls.Element(Tls + "CredentialsSource").Element(Tls + "CertificateStore").Element(Tls + "SimpleCertSelection").Value);
            // Trusted server names turn the prompt off and become trusted roots after ServerNames.
            var validation = eapTls.Element(Tls + "ServerValidation");
            Assert.Equal("true", validation.Element(Tls + "DisableUserPromptForServerValidation").Value);
            Assert.Equal(new[] { "aa", "bb" }, validation.Elements(Tls + "TrustedRootCA").Select(e => e.Value));

            var peap = Payload("com.lanvaren.winrt.wifi", "SSID", "Corp", "SecurityAuthentication", "WPA", "SecurityEncryption", "TKIP",
                "Protocols", "MSPEAP", "InnerIdentity", "MSCHAPv2");
            var peapConfig = WifiProfileXml(Body(generator.GeneratePayload(Profile("Device", peap), Device())), "Corp").Descendants(Ehc + "EapHostConfig").Single();
            Assert.Equal("machine", peapConfig.Parent.Parent.Element(OneX + "authMode").Value);
            Assert.Equal("25", peapConfig.Element(Ehc + "EapMethod").Element(EapCommon + "Type").Value);
            var inner = peapConfig.Descendants(Peap + "EapType").Single().Element(BaseEap + "Eap");
            Assert.Equal("26", inner.Element(BaseEap + "Type").Value);
            Assert.NotNull(inner.Element(MsChap + "EapType"));
        }

        [Fact]
        public void VpnNativeProfileCarriesEapXml_AndTunnelProfileCarriesItsCustomConfiguration()
        {
            var native = Payload("com.lanvaren.winrt.vpn", "VpnConnectionName", "Corp VPN", "VpnConnectionType", "IKEv2", "Server", "vpn.example",
                "Protocol", "1", "InnerIdentity", "3", "MachineAuthentication", "2");
            var previous = Profile("Device", native);
            previous.PreviousVersionSettings = new ProfilePayloadSettings { ProfilePayload = { Payload("com.lanvaren.winrt.vpn", "VpnConnectionName", "Old") } };

            var body = Body(generator.GeneratePayload(previous, Device()));

            // The previous connection is deleted first, outside the Atomic of the new one.
            Assert.Equal(new[] { "Delete", "Delete", "Atomic" }, body.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("./Device/Vendor/MSFT/VPNv2/Old", body.Elements("Delete").Last().Descendants("LocURI").Single().Value);
            const string prefix = "./Device/Vendor/MSFT/VPNv2/Corp%20VPN/";
            Assert.Equal("IKEV2", Data(body, prefix + "NativeProfile/NativeProtocolType"));
            Assert.Equal("vpn.example", Data(body, prefix + "NativeProfile/Servers"));
            var eap = XElement.Parse(Data(body, prefix + "NativeProfile/Authentication/Eap/Configuration"));
            Assert.Equal(Ehc + "EapHostConfig", eap.Name);
            Assert.Equal("25", eap.Element(Ehc + "EapMethod").Element(EapCommon + "Type").Value);
            Assert.Equal("26", eap.Descendants(Peap + "EapType").Single().Element(BaseEap + "Eap").Element(BaseEap + "Type").Value);

            var tunnel = Payload("com.lanvaren.winrt.vpn", "VpnConnectionName", "Tun", "VpnConnectionType", "10", "Server", "tun.example:443");
            var tunnelBody = Body(generator.GeneratePayload(Profile("Device", tunnel), Device()));

            // The VPNv2 nodes and the network isolation policy go in two separate Atomics.
            Assert.Equal(2, tunnelBody.Elements("Atomic").Count());
            Assert.Equal("tun.example", Data(tunnelBody, "./Device/Vendor/MSFT/VPNv2/Tun/PluginProfile/ServerUrlList"));
            Assert.Equal("LanvaRenLLC.LanvaRenTunnel_htcwkw4rx2gx4", Data(tunnelBody, "./Device/Vendor/MSFT/VPNv2/Tun/PluginProfile/PluginPackageFamilyName"));
            var custom = XElement.Parse(Data(tunnelBody, "./Device/Vendor/MSFT/VPNv2/Tun/PluginProfile/CustomConfiguration"));
            Assert.Equal("443", custom.Element("Port").Value);
            Assert.Equal(Guid.Empty.ToString(), custom.Element("DeviceUid").Value);
            Assert.Equal("1", Data(tunnelBody, "./Vendor/MSFT/Policy/Config/NetworkIsolation/EnterpriseIPRangesAreAuthoritative"));

            // Before the model families that take the isolation policy, the tunnel sends one Atomic.
            Assert.Single(Body(generator.GeneratePayload(Profile("Device", tunnel), Device(ModelFamily.WindowsPhone8))).Elements("Atomic"));
        }

        [Fact]
        public void RemovePayloadDeletesEachTypeThenTheNodeCache_AndIsCacheableOnlyIfEveryGeneratorIs()
        {
            var wifi = Payload("com.lanvaren.winrt.wifi", "SSID", "Corp");
            var vpn = Payload("com.lanvaren.winrt.vpn", "VpnConnectionName", "Corp VPN");

            var (body, cacheable) = generator.GenerateRemovePayload(Profile("User", wifi, vpn), Device());

            Assert.False(cacheable);
            var locUris = Body(body).Descendants("LocURI").Select(l => l.Value).ToList();
            Assert.Contains("./Vendor/MSFT/WiFi/Profile/Corp/WlanXml", locUris);
            Assert.Contains("./cimv2/MDM_WirelessProfileXml/MDM_WirelessProfileXml.Name=%22Corp%22", locUris);
            Assert.Contains("./User/Vendor/MSFT/VPNv2/Corp%20VPN", locUris);
            Assert.Equal("./User/Vendor/MSFT/NodeCache/prov/Nodes/" + Guid.Empty, locUris.Last());

            Assert.True(generator.GenerateRemovePayload(Profile("User", wifi), Device()).Iscacheable);
        }

        [Fact]
        public void AntivirusSettingsMapToDefenderNodes_DependingOnModelFamilyAndPreviousVersion()
        {
            const string defender = "./Vendor/MSFT/Policy/Config/Defender/";
            var antivirus = Payload("com.lanvaren.winrt.antivirus", "RealTimeMonitoring", "true", "EnableLowCPUPriority", "1",
                "ExclusionType", "1|3|1", "ExclusionTypeValue", @"C:\a|x.exe|C:\b", "LowThreatDefaultAction", "2", "HighThreatDefaultAction", "3",
                "FullScanRequired", "true", "FullScanTime", "120", "FullScanScheduleDay", "1");
            var profile = Profile("Device", antivirus);
            profile.PreviousVersionSettings = new ProfilePayloadSettings { ProfilePayload = { Payload("com.lanvaren.winrt.antivirus", "ExclusionType", "2", "ExclusionTypeValue", ".tmp") } };

            var body = Body(generator.GeneratePayload(profile, Device(ModelFamily.RS5)));

            Assert.Equal("1", Data(body, defender + "AllowRealtimeMonitoring"));
            Assert.Equal("1", Data(body, defender + "EnableLowCPUPriority"));
            Assert.Equal(@"C:\a|C:\b", Data(body, defender + "ExcludedPaths"));
            Assert.Equal("x.exe", Data(body, defender + "ExcludedProcesses"));
            Assert.Equal("Delete", Command(body, defender + "ExcludedExtensions").Name.LocalName);
            Assert.Equal("1=2|4=3", Data(body, defender + "ThreatSeverityDefaultAction"));
            Assert.Equal("2", Data(body, defender + "ScanParameter"));
            Assert.Equal("120", Data(body, defender + "ScheduleScanTime"));
            Assert.Equal("1", Data(body, defender + "ScheduleScanDay"));

            // The low CPU priority needs RS5; older antivirus-capable devices skip it.
            Assert.DoesNotContain("EnableLowCPUPriority", generator.GeneratePayload(profile, Device(ModelFamily.RS4)));
            Assert.DoesNotContain(defender, generator.GeneratePayload(profile, Device(ModelFamily.WindowsOne)));

            // Removal deletes the boolean settings that install sent as 1 or 0 from true/false text.
            var removed = Body(generator.GenerateRemovePayload(Profile("Device", Payload("com.lanvaren.winrt.antivirus", "AllowCloudProtection", "true", "EnableLowCPUPriority", "false")), Device(ModelFamily.RS5)).Body);
            Assert.Equal("Delete", Command(removed, defender + "AllowCloudProtection").Name.LocalName);
            Assert.Equal("Delete", Command(removed, defender + "EnableLowCPUPriority").Name.LocalName);
        }

        [Fact]
        public void WriteFilterProtectsTheChosenVolume_AndRemovalDeletesExclusionsOnTheVolumeInstallUsed()
        {
            const string nextSession = "./Vendor/MSFT/UnifiedWriteFilter/NextSession/";
            var protectD = Payload("com.lanvaren.winrt.unifiedwritefilter", "VolumeToProtect", "2");

            Assert.Equal("True", Data(Body(generator.GeneratePayload(Profile("Device", protectD), Device())), nextSession + "Volume/D:/Protected"));

            // Without a volume setting install puts exclusions on C:, so removal deletes them there.
            var exclusions = Payload("com.lanvaren.winrt.unifiedwritefilter", "FilePathExclusions", "[{\"Path\":\"C:\\\\Data\"}]");
            var removed = Body(generator.GenerateRemovePayload(Profile("Device", exclusions), Device()).Body);
            Assert.Equal("Delete", Command(removed, nextSession + "Volume/C:/Exclusions/%5CData").Name.LocalName);
        }

        [Fact]
        public void PassportSendsTheConfiguredUsePassportValue_AndRemovesWithoutAScope()
        {
            var passport = Payload("com.lanvaren.winrt.passport", "TenantId", "t1", "UsePassport", "false");

            Assert.Equal("false", Data(Body(generator.GeneratePayload(Profile("Device", passport), Device())), "./Device/Vendor/MSFT/PassportForWork/t1/Policies/UsePassportForWork"));

            // A profile without a scope is removed from the device scope, as install treats it.
            var unscoped = Profile(null, passport);
            unscoped.IdentityProviderTenantId = "t1";
            Assert.Equal("true", Data(Body(generator.GenerateRemovePayload(unscoped, Device()).Body), "./Device/Vendor/MSFT/PassportForWork/t1/Policies/UsePassportForWork"));
        }

        [Fact]
        public void PassportWithoutAContextTenantIsRemovedFromThePayloadsTenant_AsInstallUsed()
        {
            var passport = Profile("Device", Payload("com.lanvaren.winrt.passport", "TenantId", "t1", "UsePassport", "false"));

            Assert.Equal("true", Data(Body(generator.GenerateRemovePayload(passport, Device()).Body), "./Device/Vendor/MSFT/PassportForWork/t1/Policies/UsePassportForWork"));
        }

        [Fact]
        public void DduiSettingWithCommasIsSentAsItsText()
        {
            const string setting = "./Device/Vendor/MSFT/Policy/Config/Browser/HomePages";
            var profile = Profile("Device");
            profile.ProfilePayloadSettings.DDUIPayload = new JObject
            {
                ["profile"] = new JObject
                {
                    ["payloads"] = new JArray(new JObject
                    {
                        ["PayloadType"] = "ddui",
                        [setting] = "a,b",
                        ["AdditionalInfo"] = new JObject { ["CSPDetails"] = new JArray(new JObject { ["Id"] = setting, ["AccessType"] = new JArray("Replace"), ["DataFormat"] = "chr" }) }
                    })
                }
            }.ToString();

            Assert.Equal("a,b", Data(Body(generator.GeneratePayload(profile, Device())), setting));
        }

        [Fact]
        public void EnterpriseDataProtectionAppsBecomeAppLockerRuleCollections()
        {
            var edp = Payload("com.lanvaren.windows.enterprisedataprotection", "PrimaryDomain", "corp.example", "Exempt", "false,true",
                "EnterpriseAppTypes", "1,2", "EnterpriseAppTypeValues", @"C:\a.exe|Contoso.App_x1");

            var body = Body(generator.GeneratePayload(Profile("Device", edp), Device()));

            Assert.Equal("corp.example", Data(body, "./Device/Vendor/MSFT/EnterpriseDataProtection/Settings/EnterpriseProtectedDomainNames"));
            var exe = XElement.Parse(Data(body, "./Vendor/MSFT/AppLocker/EnterpriseDataProtection/corp.example/EXE/Policy"));
            Assert.Equal("Exe", (string)exe.Attribute("Type"));
            Assert.Equal(@"C:\a.exe", (string)exe.Element("FilePathRule").Element("Conditions").Element("FilePathCondition").Attribute("Path"));
            var exempt = XElement.Parse(Data(body, "./Vendor/MSFT/AppLocker/EnterpriseDataProtection/corp.exampleEdpExempt/StoreApps/Policy"));
            Assert.Equal("Appx", (string)exempt.Attribute("Type"));
            Assert.Equal("Contoso.App", (string)exempt.Descendants("FilePublisherCondition").Single().Attribute("ProductName"));
        }

        [Fact]
        public void CustomSettingsAreSentWithNewCommandIds_AndExploitGuardSettingsMapToDefenderNodes()
        {
            var custom = Payload("com.lanvaren.winrt.customsettings",
                "InstallSettings", "<Atomic><CmdID>1</CmdID><Replace><CmdID>2</CmdID><Item><Target><LocURI>./Vendor/MSFT/X</LocURI></Target><Data>1</Data></Item></Replace></Atomic>");

            var atomic = Body(generator.GeneratePayload(Profile("Device", custom), Device())).Elements().Single();

            // Custom SyncML keeps its own Atomic; the node cache goes just inside it.
            Assert.Equal(new[] { "CmdID", "Replace", "Replace", "Replace" }, atomic.Elements().Select(e => e.Name.LocalName));
            Assert.EndsWith("/NodeURI", atomic.Elements("Replace").First().Descendants("LocURI").Single().Value);
            var ids = atomic.Descendants("CmdID").Select(c => c.Value).ToList();
            Assert.All(ids, id => Assert.StartsWith("p.", id));
            Assert.Equal(ids.Count, ids.Distinct().Count());
            // Without RemoveSettings nothing but the node cache is removed.
            Assert.Single(Body(generator.GenerateRemovePayload(Profile("Device", custom), Device()).Body).Elements());

            var guard = Payload("com.lanvaren.winrt.defenderexploitguard", "AttackSurfaceReductionRules", "r1,r2", "AttackSurfaceReductionRulesOptions", "1,2",
                "ProtectedFolders", @"C:\x,C:\y", "EnableNetworkProtection", "1", "EnableControlledFolderAccess", "");
            var body = Body(generator.GeneratePayload(Profile("Device", guard), Device()));

            Assert.Equal("r1=1|r2=2", Data(body, "./Vendor/MSFT/Policy/Config/Defender/AttackSurfaceReductionRules"));
            Assert.Equal(@"C:\x|C:\y", Data(body, "./Vendor/MSFT/Policy/Config/Defender/ControlledFolderAccessProtectedFolders"));
            Assert.Equal("1", Data(body, "./Vendor/MSFT/Policy/Config/Defender/EnableNetworkProtection"));
            Assert.DoesNotContain("EnableControlledFolderAccess", body.ToString());
            var removed = Body(generator.GenerateRemovePayload(Profile("Device", guard), Device()).Body);
            Assert.Equal(3, removed.Element("Atomic").Elements("Delete").Count());
        }

        [Fact]
        public void PersonalizationAndUpdatePoliciesSendTheirPolicyValues()
        {
            var personalization = Payload("com.lanvaren.winrt.personalization", "HideAppList", "1", "RemoveAllAppsButton", "true",
                "ForceStartSize", "0", "HideShutDown", "0", "HideSleep", "-1");
            var body = Body(generator.GeneratePayload(Profile("Device", personalization), Device()));

            const string start = "./Device/Vendor/MSFT/Policy/Config/Start/";
            Assert.Equal("3", Data(body, start + "HideAppList"));
            Assert.Equal("0", Data(body, start + "HideShutDown"));
            Assert.DoesNotContain(start + "HideSleep", body.ToString());
            Assert.DoesNotContain(start + "ForceStartSize", body.ToString());

            // The semi-annual channel is sent as "targeted" from build 18362 on.
            var updates = Payload("com.lanvaren.winrt.automaticupdates", "UpdatesAreManagedBy", "1", "UpdateBranch", "2", "UpdateSource", "1");
            const string branch = "./Vendor/MSFT/Policy/Config/Update/BranchReadinessLevel";
            Assert.Equal("16", Data(Body(generator.GeneratePayload(Profile("Device", updates), Device(build: 19045))), branch));
            Assert.Equal("32", Data(Body(generator.GeneratePayload(Profile("Device", updates), Device(build: 17763))), branch));
            // A profile with two update groups sends both.
            Assert.Equal(2, Body(generator.GeneratePayload(Profile("Device", updates, updates), Device())).Descendants("LocURI").Count(l => l.Value == branch));
        }
    }
}

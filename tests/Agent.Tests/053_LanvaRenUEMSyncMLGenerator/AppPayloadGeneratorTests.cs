using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using LanvaRen.UEM.SyncML.Generator.Enum;
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Model;
using LanvaRen.UEM.SyncML.Generator.SyncML;
using LanvaRen.UEM.SyncML.Generator.Util;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Agent.Tests.SyncMLGenerator
{
    public class AppPayloadGeneratorTests
    {
        private static readonly XNamespace Dm = DeploymentManifest.Namespace;
        private static readonly XNamespace Cm = ContentManifest.Namespace;

        private static WindowsApplication Msi(string productCode, string file)
        {
            var app = new WindowsApplication
            {
                Name = "App",
                BuildPackageVersion = productCode,
                PackageVersion = "1.0",
                UniqueApplicationIdentifier = "{UC}",
                ApplicationFileType = FileType.WindowsPcMsi,
                ApplicationUrl = "https://host/" + file,
                InternalVersion = 1,
                BinaryFile = new WindowsAppFile { FileName = file, BlobId = new EntityKey(5), BlobGuid = Guid.NewGuid(), BlobFileHash = "HASH", CdnUrl = "https://cdn/" + file, FileSize = 100 },
            };
            app.DeploymentOptions.InstallCommand = "msiexec /i " + file + " TRANSFORMS={transform files} /qn";
            app.DeploymentOptions.InstallContext = 1;
            return app;
        }

        private static XElement Body(string syncMl) => XElement.Parse("<SyncBody>" + syncMl + "</SyncBody>");

        private static string Data(XElement body, string locUriEnd) =>
            body.Descendants("LocURI").Single(l => l.Value.EndsWith(locUriEnd)).Parent.Parent.Element("Data").Value;

        private static string Key(XElement manifest, string method, string name) =>
            (string)manifest.Descendants(Dm + "Method").Single(m => (string)m.Attribute("Id") == method)
                .Elements(Dm + "Key").SingleOrDefault(k => (string)k.Attribute("Name") == name)?.Attribute("Value");

        [Fact]
        public void SfdPayloadSendsManifestsPolicyAndInstallForTheAppAfterItsDependencies()
        {
            var app = Msi("{PC}", "app.msi");
            app.DeploymentOptions.RestartDeadlineInDays = 2;
            app.DeploymentOptions.RamRequired = 4;
            app.DeploymentOptions.RamUnit = (int)DiskSpaceUnit.GB;
            app.DeploymentOptions.DiskSpaceRequired = 1500;
            app.DeploymentOptions.DiskSpaceUnit = (int)DiskSpaceUnit.MB;
            app.ApplicationTransforms.Add(Tuple.Create(1, "a.mst", new WindowsAppFile()));
            app.ApplicationTransforms.Add(Tuple.Create(2, "b.mst", new WindowsAppFile()));
            app.AppDependencies.Add(new WindowsAppDependency { BuildVersion = "{DEP}" });
            var dependency = Msi("{DEP}", "dep.msi");
            dependency.IsDependencyFile = true;
            var extended = new PayloadExtendedProperties { HideNotifications = true, IsSfdP2PEnabled = true };

            var sequence = Body(new SfdSyncMLGenerator(new FeatureFlags(false)).GeneratePayload(app, new List<WindowsApplication> { dependency }, extended)).Elements().Single();

            Assert.Equal("Sequence", sequence.Name.LocalName);
            var targets = sequence.Elements().Where(e => e.Name != "CmdID").Select(e => e.Name.LocalName + " " + e.Descendants("LocURI").Single().Value.Split('/').Last()).ToList();
            Assert.Equal(new[] { "Replace Manifest", "Replace Manifest", "Replace Manifest", "Replace Manifest", "Replace %7BPC%7D", "Exec Install" }, targets);
            Assert.Equal("InstallMode=4", Data(sequence, "%7BPC%7D/Install"));

            var manifest = XElement.Parse(Data(sequence, "Deployments/%7BPC%7D/DeploymentManifest/Manifest"));
            Assert.Equal("{PC}", (string)manifest.Element(Dm + "Identity").Attribute("Id"));
            Assert.Equal("msiexec /i app.msi TRANSFORMS=a.mst;b.mst /qn", Key(manifest, "install", "CommandLine"));
            Assert.Equal("MSIEXEC /x \"app.msi\" /qn", Key(manifest, "uninstall", "CommandLine"));
            Assert.Equal("PRODUCTCODE", manifest.Descendants(Dm + "Condition").Single().Value);
            Assert.Contains("PhysicalMemory >=4096", manifest.Descendants(Dm + "Requirement").Select(r => r.Value));
            Assert.Contains("SystemDriveFreeDiskSpace >=1500", manifest.Descendants(Dm + "Requirement").Select(r => r.Value));
            Assert.Equal("{DEP}", (string)manifest.Descendants(Dm + "Dependency").Single().Attribute("Id"));
            var contentId = ((string)manifest.Element(Dm + "ContentManifest").Attribute("Id")).Trim('{', '}');
            var content = XElement.Parse(Data(sequence, $"Contents/%7B{contentId}%7D/ContentManifest/Manifest"));
            Assert.Equal(new[] { "CDN", "P2P" }, content.Descendants(Cm + "Source").Select(s => (string)s.Attribute("Type")));

            var dependencyManifest = XElement.Parse(Data(sequence, "Deployments/%7BDEP%7D/DeploymentManifest/Manifest"));
            // A dependency keeps its braces-stripped code as Id and its own uninstall by code.
            Assert.Equal("MSIEXEC /x \"{DEP}\" /qn", Key(dependencyManifest, "uninstall", "CommandLine"));
            Assert.Empty(dependencyManifest.Descendants(Dm + "Dependency"));

            var policy = JObject.Parse(Data(sequence, "Policy/%7BPC%7D"))["policies"];
            Assert.Equal("2", (string)policy["restart_options"][0]["delay_after"]);
            Assert.Equal("install", (string)policy["service_hours"][0]["operations"][0]);
        }

        [Fact]
        public void DetectionCriteriaBecomeNumberedPropertiesJoinedIntoOneCondition()
        {
            var criteria = new List<MsiDeploymentOptionsCriteria>
            {
                new MsiDeploymentOptionsCriteria { CriteriaType = CriteriaType.FileExists, FilePath = "\"C:\\App\\a.exe\"", LogicalCondition = (byte)LogicalCondition.And, CriteriaOperator = (byte)LogicalOperator.GreaterThan, MajorVersion = 2 },
                new MsiDeploymentOptionsCriteria { CriteriaType = CriteriaType.RegistryDoesNotExist, KeyPath = @"HKEY_LOCAL_MACHINE\Software\App", LogicalCondition = (byte)LogicalCondition.Or },
                new MsiDeploymentOptionsCriteria { CriteriaType = CriteriaType.RegistryExists, KeyPath = @"HKLM:\Software\App", SubKeyName = "Ver", SubKeyType = 1, SubKeyValue = "5", ConfigureRegistryData = true, CriteriaOperator = (byte)LogicalOperator.GreaterThanOrEqualTo },
            };

            XElement ManifestFor(bool comparisonOperators)
            {
                var app = Msi("{PC}", "app.msi");
                app.DeploymentOptions.UseAdditionalCriteria = true;
                app.DeploymentOptions.IdentifyApplicationBy = (int)IdentifyAppBy.DefiningCriteria;
                app.DeploymentOptions.AppIdentificationCriteria = criteria;
                var payload = Body(new SfdSyncMLGenerator(new FeatureFlags(comparisonOperators)).GeneratePayload(app, null, new PayloadExtendedProperties { ProcessorArchitecture = 9 }));
                return XElement.Parse(Data(payload, "DeploymentManifest/Manifest"));
            }

            var manifest = ManifestFor(true);

            Assert.Equal("Property1 AND ((NOT (Property2)) OR (Property3 >= \"5\"))", manifest.Descendants(Dm + "Condition").Single().Value);
            var file = manifest.Descendants(Dm + "Property").Single(p => (string)p.Attribute("Id") == "Property1").Element(Dm + "DirectoryQuery");
            // System.IO.Path splits the path; under Mono it writes '/' as the separator.
            Assert.Equal(@"C:\App", ((string)file.Attribute("Path")).Replace('/', '\\'));
            Assert.Equal("a.exe", (string)file.Element(Dm + "FileQuery").Attribute("Name"));
            Assert.Equal("2.0.0.0", (string)file.Element(Dm + "FileQuery").Attribute("MinVersion"));
            Assert.Equal("false", (string)file.Element(Dm + "FileQuery").Attribute("CheckEquals"));
            var registry = manifest.Descendants(Dm + "RegistryQuery").ToList();
            Assert.Equal(new[] { "HKLM", "HKLM" }, registry.Select(r => (string)r.Attribute("Key")));
            Assert.Equal("REG_SZ", (string)registry[1].Attribute("ValueType"));
            Assert.Equal("true", (string)registry[1].Attribute("Win64"));

            // Without the comparison feature every registry value check is an equality.
            Assert.EndsWith("(Property3 = \"5\"))", ManifestFor(false).Descendants(Dm + "Condition").Single().Value);
        }

        [Fact]
        public void OmadmPayloadsTargetTheDesktopAppManagementNodes()
        {
            var omadm = new OmadmSyncMLPayloadGenerator();
            var app = Msi("{PC}", "app.msi");
            app.DeploymentOptions.InstallContext = 2;

            var install = Body(omadm.GenerateAppPayload(ApplicationSourceType.Internal, app, "p", null));

            Assert.Equal(new[] { "Add", "Atomic" }, install.Elements().Select(e => e.Name.LocalName));
            Assert.Equal("./User/Vendor/MSFT/EnterpriseDesktopAppManagement/MSI/%7BPC%7D", install.Element("Add").Descendants("LocURI").Single().Value);
            var exec = install.Element("Atomic").Element("Exec");
            Assert.StartsWith("p.", exec.Element("CmdID").Value);
            Assert.EndsWith("/MSI/%7BPC%7D/DownloadInstall", exec.Descendants("LocURI").Single().Value);
            var job = exec.Descendants("MsiInstallJob").Single();
            Assert.Equal("{UC}", (string)job.Attribute("id"));
            Assert.Equal("https://host/app.msi", job.Descendants("ContentURL").Single().Value);
            Assert.Equal("HASH", job.Descendants("FileHash").Single().Value);

            var uninstall = Body(omadm.GenerateUninstallAppPayload(ApplicationSourceType.Internal, FileType.WindowsPcMsi, "p", "{PC}", InstallationScope.Device));
            Assert.Equal("./device/Vendor/MSFT/EnterpriseDesktopAppManagement/MSI/%7BPC%7D", uninstall.Element("Delete").Descendants("LocURI").Single().Value);
        }

        [Fact]
        public void UpdateCommandsApprovePauseRollbackAndSample()
        {
            var update = Guid.NewGuid();
            var approve = Body(new ApprovedUpdatesPayloadGenerator(new CommandPrefixUtil()).GenerateApproveUpdatesPayload("p", new Dictionary<Guid, string> { [update] = "u-1" })).Element("Sequence");
            Assert.Equal("p." + update, approve.Element("Add").Element("CmdID").Value);
            Assert.Equal("./Device/Vendor/MSFT/Update/ApprovedUpdates/%7Bu-1%7D", approve.Descendants("LocURI").Single().Value);

            var operations = new AutomaticUpdatesV2OperationsPayloadGenerator();
            var rollback = Body(operations.GeneratePayload("t1", "Quality", "Rollback"));
            Assert.Equal(new[] { "./Device/Vendor/MSFT/Policy/Config/Update/PauseQualityUpdatesStartTime", "./Device/Vendor/MSFT/Update/Rollback/QualityUpdate" },
                rollback.Descendants("LocURI").Select(l => l.Value));
            Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), rollback.Descendants("Data").Single().Value);
            Assert.Equal("Delete", Body(operations.GeneratePayload(null, "Feature", "resume")).Elements().Single().Name.LocalName);
            Assert.Equal(string.Empty, operations.GeneratePayload("t1", "Feature", "other"));

            var sample = Body(new OsUpdateSamplePayloadGenerator(new TransactionProvider()).GeneratePayload("tx-1")).Element("Get");
            Assert.Equal("tx-1", sample.Element("CmdID").Value);
        }

        [Fact]
        public void PolicyCarriesDeferralAndKeepAppChoices()
        {
            var app = Msi("{PC}", "app.msi");
            var policies = new PolicyGenerator();

            var exitCodeDeferral = JObject.Parse(Serialize.ToJson(policies.GetPolicyData(app, new PayloadExtendedProperties
            {
                AllowDeferral = true,
                DeferralInterval = 4,
                DeferralExitCodes = "1, 2,x,2",
                KeepAppOnUnassignment = KeepAppOnUnassignment.DISABLED
            })))["policies"];

            Assert.Null(exitCodeDeferral["restart_options"]);
            Assert.Equal(new[] { 1, 2 }, exitCodeDeferral["app_install_deferral"][0]["exit_codes"].Select(c => (int)c));
            Assert.Equal(4, (int)exitCodeDeferral["app_install_deferral"][0]["interval"]);
            Assert.False((bool)exitCodeDeferral["keep_app_options"]["keep_app_on_unassignment"]);
            Assert.Null(exitCodeDeferral["keep_app_options"]["keep_app_on_enterprise_wipe"]);

            var uemDeferral = JObject.Parse(Serialize.ToJson(policies.GetPolicyData(app, new PayloadExtendedProperties
            {
                AllowDeferral = true,
                UseUemDeferral = true,
                MaxNoOfDeferrals = 3,
                DeferralMessageHeadline = "Later?"
            })))["policies"];
            Assert.True((bool)uemDeferral["app_install_deferral"][0]["use_uem_deferral"]);
            Assert.Equal(3, (int)uemDeferral["app_install_deferral"][0]["max_deferrals"]);
            Assert.Equal("Later?", (string)uemDeferral["app_install_deferral"][0]["deferral_header"]);
            Assert.Null(uemDeferral["keep_app_options"]);

            // Exit-code deferral without a usable code is left out.
            var none = JObject.Parse(Serialize.ToJson(policies.GetPolicyData(app, new PayloadExtendedProperties { AllowDeferral = true, DeferralExitCodes = "x" })))["policies"];
            Assert.Null(none["app_install_deferral"]);
        }
    }
}

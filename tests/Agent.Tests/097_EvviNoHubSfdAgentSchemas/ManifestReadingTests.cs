using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using EvviNo.Hub.SfdAgent.Schemas;
using LanvaRen.UEM.SyncML.Generator.Enum;
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Model;
using LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using Gen = LanvaRen.UEM.SyncML.Generator;

namespace Agent.Tests.Schemas
{
    /// <summary>
    /// The agent reads the manifests the SyncML generator writes, through the schema classes and
    /// their extensions.
    /// </summary>
    public class ManifestReadingTests
    {
        private static T Read<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        private static IEnumerable<T> Manifests<T>(XElement body, string locUriEnd) =>
            body.Descendants("LocURI").Where(l => l.Value.EndsWith(locUriEnd)).Select(l => Read<T>(l.Parent.Parent.Element("Data").Value));

        private static WindowsApplication Msi(Guid productCode, string file) => new WindowsApplication
        {
            Name = "App",
            BuildPackageVersion = productCode.ToString("B"),
            PackageVersion = "1.0",
            UniqueApplicationIdentifier = "{11111111-2222-3333-4444-555555555555}",
            ApplicationFileType = FileType.WindowsPcMsi,
            ApplicationUrl = "https://host/" + file,
            InternalVersion = 1,
            DeploymentOptions = { InstallCommand = "msiexec /i " + file + " /qn", InstallContext = 1 },
            BinaryFile = new WindowsAppFile { FileName = file, BlobId = new EntityKey(5), BlobGuid = Guid.NewGuid(), BlobFileHash = "HASH", CdnUrl = "https://cdn/" + file, FileSize = 100 },
        };

        [Fact]
        public void ApplicationManifestsFromTheGeneratorAreReadThroughTheExtensions()
        {
            var productCode = Guid.NewGuid();
            var dependencyCode = Guid.NewGuid();
            var app = Msi(productCode, "app.msi");
            app.AppDependencies.Add(new WindowsAppDependency { BuildVersion = dependencyCode.ToString("B") });
            var dependency = Msi(dependencyCode, "dep.msi");
            dependency.IsDependencyFile = true;

            var syncMl = new SfdSyncMLGenerator(new FeatureFlags(false)).GeneratePayload(app, new List<WindowsApplication> { dependency }, new PayloadExtendedProperties { IsSfdP2PEnabled = true });
            var body = XElement.Parse("<SyncBody>" + syncMl + "</SyncBody>");
            var manifest = Manifests<DeploymentManifest>(body, "DeploymentManifest/Manifest").Single(m => m.GetProductCode(out var c) && c == productCode);

            Assert.True(manifest.GetProductCode(out var readCode));
            Assert.Equal(productCode, readCode);
            Assert.True(manifest.GetUpgradeCode(out var upgradeCode));
            Assert.Equal(Guid.Parse("11111111-2222-3333-4444-555555555555"), upgradeCode);
            Assert.False(manifest.IsPatch());
            Assert.Equal(DeploymentManifestIdentityArchitecture.x86, manifest.Identity.Architecture);

            Assert.True(manifest.GetMethod(DeploymentManifestMethodID.install, out var installType, out IDictionary<string, object> install));
            Assert.Equal("EXEC", installType);
            Assert.Equal("msiexec /i app.msi /qn", install["commandline"]);
            Assert.True(manifest.IsDetectionMethodCondition());
            Assert.True(manifest.GetMethod(DeploymentManifestMethodID.detect, out _, out IEnumerable<string> rules));
            Assert.Equal(new[] { "PRODUCTCODE" }, rules);

            Assert.Equal(1u, manifest.GetDependencyCount());
            Assert.True(manifest.GetDependencyInfo(0, out var dependencyInfo));
            Assert.Equal(dependencyCode, Guid.Parse(dependencyInfo.DeploymentManifestId));
            Assert.True(dependencyInfo.AutoInstall && dependencyInfo.Fatal);
            Assert.False(manifest.GetDependencyInfo(1, out var none));
            Assert.Null(none);

            Assert.True(manifest.GetContentManifestId(out var contentId));
            var content = Manifests<ContentManifest>(body, "ContentManifest/Manifest").Single(c => Guid.Parse(c.Identity.Id) == contentId);
            var file = content.Contents.Single();
            Assert.Equal(new[] { "CDN:https://cdn/app.msi", "P2P:" + app.BinaryFile.BlobGuid }, file.Source.Select(s => s.Type + ":" + s.Value));
            var group = content.GroupSettings.Single(g => g.Id == file.SHA256);
            Assert.Equal("Application", group.Setting.Single(s => s.Key == "Type").Value);
        }

        [Fact]
        public void ManifestWithVersionCriteriaIsParsedAsDeployCmdAddsIt()
        {
            var app = Msi(Guid.NewGuid(), "app.msi");
            app.DeploymentOptions.UseAdditionalCriteria = true;
            app.DeploymentOptions.IdentifyApplicationBy = (int)IdentifyAppBy.DefiningCriteria;
            app.DeploymentOptions.AppIdentificationCriteria = new List<MsiDeploymentOptionsCriteria>
            {
                new MsiDeploymentOptionsCriteria { CriteriaType = CriteriaType.FileExists, FilePath = @"C:\App\a.exe", MajorVersion = 2, CriteriaOperator = (byte)LogicalOperator.GreaterThan },
            };
            var body = XElement.Parse("<SyncBody>" + new SfdSyncMLGenerator(new FeatureFlags(true)).GeneratePayload(app, null, new PayloadExtendedProperties()) + "</SyncBody>");
            var xml = body.Descendants("LocURI").Single(l => l.Value.EndsWith("DeploymentManifest/Manifest")).Parent.Parent.Element("Data").Value;

            var manifest = new EvviNo.Hub.SfdAgent.Deployment.DeploymentStore(NullLogger<EvviNo.Hub.SfdAgent.Deployment.DeploymentStore>.Instance, null, null, null, null, null, null).ParseDeploymentManifest(xml);

            var file = manifest.GetProperty<DirectoryQuery>("Property1").Item;
            Assert.True(file.CheckEqualsSpecified);
            Assert.False(file.CheckEquals);
        }

        [Fact]
        public void SystemUpdateManifestIsAPatchKeyedByItsExternalId()
        {
            var externalId = Guid.NewGuid();
            var update = new TargetedSystemUpdateDetails
            {
                TargetedSystemUpdateUuid = Guid.NewGuid().ToString(),
                ExternalUpdateUuid = externalId.ToString(),
                RevisionNumber = "200",
                UpdateName = "KB1",
                ArticleId = "5000001",
                DistributionContents = new List<Gen.Model.Api.DistributionContent>(),
                DeploymentConfiguration = new DeploymentConfiguration
                {
                    ExtendedProperties = new WindowsUpdateExtendedProperties
                    {
                        DeploymentMethod = new DeploymentMethod { Architecture = "x64", InstallContext = "Device" },
                        PolicyData = new PolicyData
                        {
                            RestartBehaviour = new RestartBehaviour { DeviceRestartOption = DeviceRestartOption.USER_ENGAGED_RESTART, RestartDeadlineInDays = 2 },
                            SchedulePolicies = new List<SchedulePolicy>
                            {
                                new SchedulePolicy
                                {
                                    StartDate = "2024-01-01",
                                    Actions = new[] { "install" },
                                    TimeZone = "utc",
                                    Recurrence = new Recurrence { Frequency = "weekly", Interval = 1, ByDay = new[] { "monday" } },
                                    TimeWindows = new[] { new TimeWindow { StartTime = "22:00", DurationInMinutes = 120 } }
                                }
                            }
                        }
                    }
                }
            };

            var response = new SfdHubPayloadGenerator(NullLogger<SfdHubPayloadGenerator>.Instance).GenerateSystemUpdatePayload(update);
            var manifest = Read<DeploymentManifest>(response.DeploymentManifests.Single());

            Assert.True(manifest.IsPatch());
            Assert.Equal(DeploymentManifestIdentityArchitecture.x64, manifest.Identity.Architecture);
            Assert.True(manifest.GetUpgradeCode(out var upgradeCode));
            Assert.Equal(externalId, upgradeCode);
            Assert.Equal("200", manifest.GetProperty<PatchQuery>("checkpatch").MinVersion);
            Assert.Null(manifest.GetProperty<MSIQuery>("CHECKPATCH"));
            Assert.True(manifest.GetMethodProperty(DeploymentManifestMethodID.install, "PerformReboot", out _, out var performReboot));
            Assert.Equal("true", performReboot);
            Assert.False(manifest.GetMethodProperty(DeploymentManifestMethodID.install, "Missing", out _, out _));
            Assert.False(manifest.GetMethod(DeploymentManifestMethodID.uninstall, out _, out IDictionary<string, object> _));

            // The policy the agent stores for the update, read with the agent's names.
            var policy = System.Text.Json.JsonSerializer.Deserialize<PolicyObject>(Gen.Xsd.Serialize.ToJson(response.PolicyData)).Policies;
            Assert.Equal("2", policy.RestartOptions.Single().DelayAfter);
            var schedule = policy.Schedules.Single();
            Assert.Equal(EvviNo.Hub.SfdAgent.TimeWindow.Model.ActionKind.INSTALL, schedule.Actions.Single());
            Assert.Equal(EvviNo.Hub.SfdAgent.TimeWindow.TimeWindowResult.Open,
                EvviNo.Hub.SfdAgent.TimeWindow.TimeWindowValidator.IsExecutionWindowOpen(schedule, new DateTime(2024, 1, 8, 22, 30, 0, DateTimeKind.Utc)));
        }
    }
}

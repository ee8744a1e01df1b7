using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using Recurrence = LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate.Recurrence;
using SchedulePolicy = LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate.SchedulePolicy;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Agent.Tests.SyncMLGenerator
{
    public class HubPayloadGeneratorTests
    {
        private static readonly XNamespace Dm = DeploymentManifest.Namespace;
        private static readonly XNamespace Cm = ContentManifest.Namespace;

        private static readonly IHubPayloadGenerator Generator = new SfdHubPayloadGenerator(NullLogger<SfdHubPayloadGenerator>.Instance);

        private static JObject App(string id, string blob, string context) => JObject.FromObject(new
        {
            name = "App " + id,
            version = "1.2.3",
            version_identifier = id,
            internal_version = "4",
            deployment_version_uuid = "dv-" + id,
            distribution_contents = new[]
            {
                new
                {
                    name = "setup.zip",
                    size = 2048,
                    content_type = "APPLICATION",
                    digests = new[] { new { algorithm = "SHA256", value = "ABC" + id } },
                    sources = new object[] { new { type = "CDN", url = "https://cdn/" + id }, new { type = "P2P", blobid = "b-" + id } }
                }
            },
            deployment_configuration = new
            {
                conditions = new[] { "SystemDriveFreeDiskSpace >= 5" },
                extended_properties = new
                {
                    deployment_methods = new
                    {
                        architecture = "x64",
                        install_context = context,
                        install_mode = 3,
                        blob_uuid = blob,
                        install = new { type = "EXEC", retry_count = 2, command_line = "setup.exe /q", check_exit_code = true, success_exit_code = "0;3010" },
                        uninstall = new { type = "EXEC", command_line = "setup.exe /u" },
                        detect_condition = "UPGRADECODE"
                    },
                    data_contingencies = new
                    {
                        properties = new object[]
                        {
                            new { type = "MSIQuery", id = "UPGRADECODE", upgrade_code = "{UC}" },
                            new { type = "RegistryQuery", id = "REG", key = "HKLM", subkey = @"Software\App", value_name = "Ver", win64 = true }
                        }
                    }
                }
            }
        });

        [Fact]
        public void AppJsonBecomesLinkedContentAndDeploymentManifests()
        {
            var app = App("{AAA}", "{BLOB-A}", "User");
            app["dependencies"] = new JArray(App("{DEP}", "{BLOB-D}", "Device"));
            app["deployment_configuration"]["extended_properties"]["data_contingencies"]["properties"][1]["directory_query"] = JObject.FromObject(new { path = "bin", file_query = new { name = "app.exe", min_date = "2024-01-02T00:00:00Z" } });
            app["deployment_configuration"]["extended_properties"]["policy_data"] = JObject.Parse("{\"policies\":{\"restart_options\":[{\"app_id\":\"{AAA}\",\"delay_after\":\"2\",\"system_prompt_timeout\":10}]}}");

            var response = Generator.GeneratePayload(app.ToString());

            Assert.Equal("{AAA}", response.ApplicationIdentifier);
            Assert.Equal("User", response.InstallContext);
            Assert.Equal(3, response.InstallMode);
            Assert.Equal("Device", response.DependencyApps.Single().InstallContext);
            Assert.Equal("2", response.PolicyData.Policies.RestartOptions.Single().DelayAfter);
            Assert.Equal(2, response.DeploymentManifests.Count);

            var deployment = XElement.Parse(response.DeploymentManifests[0]);
            Assert.Equal(Dm + "DeploymentManifest", deployment.Name);
            var identity = deployment.Element(Dm + "Identity");
            Assert.Equal("{AAA}", (string)identity.Attribute("Id"));
            Assert.Equal("4", (string)identity.Attribute("Revision"));
            Assert.Equal("x64", (string)identity.Attribute("Architecture"));
            Assert.Equal("{BLOB-A}", (string)deployment.Element(Dm + "ContentManifest").Attribute("Id"));
            Assert.Equal("{UC}", (string)deployment.Descendants(Dm + "MSIQuery").Single().Attribute("UpgradeCode"));
            Assert.Equal(@"Software\App", (string)deployment.Descendants(Dm + "RegistryQuery").Single().Attribute("SubKey"));
            // A file check under the registry query keeps its minimum date.
            Assert.Equal("2024-01-02", ((DateTime)deployment.Descendants(Dm + "RegistryQuery").Single().Descendants(Dm + "FileQuery").Single().Attribute("MinDate")).ToUniversalTime().ToString("yyyy-MM-dd"));
            Assert.Equal("SystemDriveFreeDiskSpace >= 5", deployment.Descendants(Dm + "Requirement").Single().Value);
            var methods = deployment.Element(Dm + "Deploy").Elements(Dm + "Method").ToList();
            Assert.Equal(new[] { "install", "uninstall", "detect" }, methods.Select(m => (string)m.Attribute("Id")));
            string Key(XElement method, string name) => (string)method.Elements(Dm + "Key").SingleOrDefault(k => (string)k.Attribute("Name") == name)?.Attribute("Value");
            Assert.Equal("setup.exe /q", Key(methods[0], "CommandLine"));
            Assert.Equal("0;3010", Key(methods[0], "SuccessExitCodeList"));
            Assert.Equal("UPGRADECODE", methods[2].Element(Dm + "Condition").Value);
            var dependency = deployment.Descendants(Dm + "Dependency").Single();
            Assert.Equal("{DEP}", (string)dependency.Attribute("DeploymentManifestId"));
            Assert.Equal("true", (string)dependency.Attribute("Fatal"));
            // A dependency's own manifest lists no dependencies.
            Assert.Empty(XElement.Parse(response.DeploymentManifests[1]).Descendants(Dm + "Dependency"));

            var content = XElement.Parse(response.ContentManifests[0]);
            Assert.Equal("{BLOB-A}", (string)content.Element(Cm + "Identity").Attribute("Id"));
            var entry = content.Descendants(Cm + "Content").Single();
            Assert.Equal("DecompressZip", (string)entry.Attribute("Transform"));
            // A CDN source is read as an Http source, so it is written back as "Http".
            Assert.Equal(new[] { "Http:https://cdn/{AAA}", "P2P:b-{AAA}" }, entry.Elements(Cm + "Source").Select(s => (string)s.Attribute("Type") + ":" + s.Value));
            var group = content.Descendants(Cm + "Group").Single();
            Assert.Equal("ABC{AAA}", (string)group.Attribute("Id"));
            Assert.Equal("Application", (string)group.Element(Cm + "Setting").Attribute("Value"));
        }

        private static TargetedSystemUpdateDetails Update(PolicyData policy) => new TargetedSystemUpdateDetails
        {
            TargetedSystemUpdateUuid = "upd-1",
            ExternalUpdateUuid = "ext-1",
            RevisionNumber = "200",
            UpdateName = "KB1",
            ArticleId = "5000001",
            DistributionContents = new List<LanvaRen.UEM.SyncML.Generator.Model.Api.DistributionContent>(),
            DeploymentConfiguration = new LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate.DeploymentConfiguration
            {
                DeploymentVersionUuid = Guid.Empty,
                ExtendedProperties = policy == null ? null : new WindowsUpdateExtendedProperties
                {
                    DeploymentMethod = new LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate.DeploymentMethod { Architecture = "x64", InstallContext = "Device" },
                    PolicyData = policy
                }
            }
        };

        [Fact]
        public void SystemUpdateBecomesPatchManifestWithRestartAndDeferralPolicy()
        {
            var response = Generator.GenerateSystemUpdatePayload(Update(new PolicyData
            {
                RestartBehaviour = new RestartBehaviour { DeviceRestartOption = DeviceRestartOption.USER_ENGAGED_RESTART, RestartDeadlineInDays = 3 },
                AllowDeferral = true,
                DeferralOptions = new DeferralOptionsModel { NotificationMethod = NotificationMethod.UEM, MaxDeferralTimes = 2, DeferralMessage = "later?" }
            }));

            Assert.Equal("{upd-1}", response.TargetedSystemUpdateIdentifier);
            var deployment = XElement.Parse(response.DeploymentManifests.Single());
            var identity = deployment.Element(Dm + "Identity");
            Assert.Equal("TargetedSystemUpdate", (string)identity.Attribute("ResourceType"));
            Assert.Equal("{ext-1}", (string)identity.Attribute("ExternalID"));
            var patch = deployment.Descendants(Dm + "PatchQuery").Single();
            Assert.Equal("CHECKPATCH", (string)patch.Parent.Attribute("Id"));
            Assert.Equal("200", (string)patch.Attribute("MinVersion"));
            var install = deployment.Descendants(Dm + "Method").First();
            Assert.Equal(new[] { "ForceReboot=false", "PerformReboot=true" }, install.Elements(Dm + "Key").Select(k => (string)k.Attribute("Name") + "=" + (string)k.Attribute("Value")));

            var policy = JObject.Parse(Serialize.ToJson(response.PolicyData))["policies"];
            Assert.Equal("{upd-1}", (string)policy["restart_options"][0]["app_id"]);
            Assert.Equal("3", (string)policy["restart_options"][0]["delay_after"]);
            Assert.Equal(2, (int)policy["app_install_deferral"][0]["max_deferrals"]);
            Assert.True((bool)policy["app_install_deferral"][0]["use_uem_deferral"]);
            Assert.Null(policy["service_hours"]);
        }

        [Fact]
        public void SystemUpdateWithoutInstallMethodOnlyDetects_AndInvalidSchedulesAreDropped()
        {
            var bare = Generator.GenerateSystemUpdatePayload(Update(null));
            Assert.Equal("Device", bare.InstallContext);
            Assert.Null(bare.PolicyData);
            Assert.Equal(new[] { "detect" }, XElement.Parse(bare.DeploymentManifests.Single()).Descendants(Dm + "Method").Select(m => (string)m.Attribute("Id")));
            // Extended properties without an install method still give a manifest.
            var noMethod = Update(new PolicyData());
            noMethod.DeploymentConfiguration.ExtendedProperties.DeploymentMethod = null;
            Assert.Equal(new[] { "install", "detect" }, XElement.Parse(Generator.GenerateSystemUpdatePayload(noMethod).DeploymentManifests.Single()).Descendants(Dm + "Method").Select(m => (string)m.Attribute("Id")));

            SchedulePolicy Schedule(string start, string zone, string frequency, params string[] days) => new SchedulePolicy
            {
                StartDate = start,
                Actions = new[] { "install" },
                TimeZone = zone,
                Recurrence = frequency == null ? null : new Recurrence { Frequency = frequency, Interval = 1, ByDay = days },
                TimeWindows = new[] { new LanvaRen.UEM.SyncML.Generator.Model.Api.TargetedSystemUpdate.TimeWindow { StartTime = "22:00", DurationInMinutes = 120 } }
            };
            var response = Generator.GenerateSystemUpdatePayload(Update(new PolicyData
            {
                SchedulePolicies = new List<SchedulePolicy>
                {
                    Schedule("2024-01-01", "utc", "weekly", "monday"),
                    Schedule("bad-zone", "mars", "daily"),
                    Schedule("no-recurrence", "local", null),
                    Schedule("weekly-no-days", "local", "weekly"),
                    Schedule("bad-day", "local", "daily", "someday"),
                }
            }));

            // Only the first schedule is valid; it is written with the agent's names.
            var schedules = (JArray)JObject.Parse(Serialize.ToJson(response.PolicyData))["policies"]["schedules"];
            var schedule = schedules.Single();
            Assert.Equal("2024-01-01", (string)schedule["start_date"]);
            Assert.Equal("UTC", (string)schedule["time_zone"]);
            Assert.Equal("INSTALL", (string)schedule["actions"][0]);
            Assert.Equal("WEEKLY", (string)schedule["recurrence"]["frequency"]);
            Assert.Equal("Monday", (string)schedule["recurrence"]["by_day"][0]);
            Assert.Equal(120, (int)schedule["time_windows"][0]["duration_in_minutes"]);
        }
    }
}

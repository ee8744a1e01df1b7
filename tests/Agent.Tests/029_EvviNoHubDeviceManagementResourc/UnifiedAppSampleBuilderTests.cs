using System;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.DeviceManagementResources.Apps;
using EvviNo.Hub.DeviceManagementResources.Apps.UnifiedAppSample;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Agent.Tests.DeviceManagementResources
{
    /// <summary>
    /// The unified application sample built from the inventory and the managed apps.
    /// </summary>
    public class UnifiedAppSampleBuilderTests
    {
        [Fact]
        public void AManagedAppWithoutBuildVersionMergesIntoItsInventoryEntry()
        {
            var inventory = new List<ApplicationData>
            {
                new ApplicationData { Name = "Paint", Version = "3.0", BundleIdentifier = "{PAINT}" },
                new ApplicationData { Name = "Notes", Version = "1.0", BundleIdentifier = "{NOTES}" },
            };
            var managed = new List<ManagedApp> { new ManagedApp { Name = "Notes", Version = "1.0", ProductCode = "{NOTES}", BuildVersion = "", Status = "Installed" } };

            var sample = new UnifiedAppSampleBuilder(NullLogger<UnifiedAppSampleBuilder>.Instance).BuildUnifiedAppSample(new AppCollectionEntity
            {
                InventoryAppsCollection = Result.Ok(inventory),
                ManagedAppsCollection = Result.Ok(managed),
            });

            Assert.True(sample.IsSuccess);
            Assert.Equal(new[] { "Paint", "Notes" }, sample.Value.ApplicationSamples.Select(a => a.ReportedName));
            Assert.True(sample.Value.ApplicationSamples.Single(a => a.ReportedName == "Notes").Management.IsManaged);
        }
    }
}

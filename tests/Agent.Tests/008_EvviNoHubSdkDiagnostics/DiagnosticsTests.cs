using System;
using System.Collections.Generic;
using EvviNo.Hub.Sdk.Diagnostics;
using EvviNo.Hub.Sdk.Diagnostics.Telemetry;
using Newtonsoft.Json;
using Xunit;

namespace Agent.Tests.HubSdkDiagnostics
{
    // Mono's EventSource hands nothing to listeners, so what TelemetrySource writes (an event's Name
    // and its ToString text) is checked on the events themselves.
    public class DiagnosticsTests
    {
        [Fact]
        public void AppLaunchEvent_WritesItsNameAndAJsonPayload()
        {
            ITelemetryEvent launch = new AppLaunchEvent("Tile", 1200, new DateTime(2024, 5, 1));

            var payload = JsonConvert.DeserializeObject<Dictionary<string, string>>(launch.ToString());

            Assert.Equal("App Launch", launch.Name);
            Assert.Equal("Event", payload["Type"]);
            Assert.Equal("App", payload["Kingdom"]);
            Assert.Equal("Launch", payload["Phylum"]);
            Assert.Equal("Tile", payload["Source"]);
            Assert.Equal("1200", payload["Duration"]);
            Assert.Equal(new DateTime(2024, 5, 1).ToString(), payload["LastAppLaunch"]);
        }

        [Fact]
        public void SystemInfo_DescribesThisMachine()
        {
            var systemInfo = new SystemInfo();

            Assert.Equal(Environment.MachineName, systemInfo.MachineName);
            Assert.Equal("WINDOWS", systemInfo.OsName);
            Assert.Equal(4, systemInfo.OsVersion.Split('.').Length);
            Assert.Equal(systemInfo.DeviceFamily == "Windows.Desktop" ? "Windows Desktop" : systemInfo.DeviceFamily, systemInfo.DeviceModel);
        }
    }
}

/*
 * Builds the "App Active" telemetry event, with kingdom "App" and phylum "Active", carrying the
 * time the app was last active. ToString renders it as a flat JSON object of strings.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.Diagnostics.Telemetry;

public class AppActiveEvent : TelemetryBaseEvent
{
    public AppActiveEvent(DateTime lastAppActive) : base("App Active", "App", "Active")
    {
        LastAppActive = lastAppActive;
    }

    // Additional Properties
    public DateTime LastAppActive { get; set; }

    public override string ToString()
    {
        // The timestamp uses DateTime.ToString() with no format, so its text follows the current
        // culture.
        var dict = new Dictionary<string, string>
        {
            { "Type", Type },
            { "Kingdom", Kingdom },
            { "Phylum", Phylum },
            { "LastAppActive", LastAppActive.ToString() }
        };

        return JsonConvert.SerializeObject(dict);
    }
}

/*
 * Builds the "App Launch" telemetry event, with kingdom "App" and phylum "Launch", carrying the
 * launch source, a short duration and the last launch time, all serialized as JSON strings.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.Diagnostics.Telemetry;

public class AppLaunchEvent : TelemetryBaseEvent
{
    public AppLaunchEvent(string source, short duration, DateTime lastAppLaunch) : base("App Launch", "App", "Launch")
    {
        Source = source;
        Duration = duration;
        LastAppLaunch = lastAppLaunch;
    }

    // Additional properties
    public short Duration { get; set; }

    public DateTime LastAppLaunch { get; set; }
    public string Source { get; set; }

    public override string ToString()
    {
        // Duration is written as decimal text and LastAppLaunch in the current culture's default
        // format. Name is not part of the JSON.
        var dict = new Dictionary<string, string>
        {
            { "Type", Type },
            { "Kingdom", Kingdom },
            { "Phylum", Phylum },
            { "Source", Source },
            { "Duration", Duration.ToString() },
            { "LastAppLaunch", LastAppLaunch.ToString() }
        };

        return JsonConvert.SerializeObject(dict);
    }
}

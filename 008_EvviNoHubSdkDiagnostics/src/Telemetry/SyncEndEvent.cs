/*
 * Marks the end of a sync as the "Sync End" event, with kingdom "Sync" and an empty phylum. Its
 * JSON holds only Type, Kingdom and Phylum.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.Diagnostics.Telemetry;

public class SyncEndEvent : TelemetryBaseEvent
{
    public SyncEndEvent() : base("Sync End", "Sync", string.Empty)
    {
    }

    public override string ToString()
    {
        var dict = new Dictionary<string, string>
        {
            { "Type", Type },
            { "Kingdom", Kingdom },
            { "Phylum", Phylum }
        };

        return JsonConvert.SerializeObject(dict);
    }
}

/*
 * Base for the telemetry events: the constructor fixes Type to "Event" and sets Name, Kingdom and
 * Phylum. Class, Family, Genus, Order and Species stay null unless assigned.
 */
namespace EvviNo.Hub.Sdk.Diagnostics.Telemetry;

public abstract class TelemetryBaseEvent : ITelemetryEvent, ITelemetryType
{
    protected TelemetryBaseEvent(string name, string kingdom, string phylum)
    {
        Name = name;
        Type = "Event";
        Kingdom = kingdom;
        Phylum = phylum;
    }

    public string Class { get; set; }

    public string Family { get; set; }

    public string Genus { get; set; }

    public string Kingdom { get; set; }

    /// <summary>
    /// Name can only be set here or by subclasses.
    /// </summary>
    public string Name { get; protected set; }

    public string Order { get; set; }
    public string Phylum { get; set; }
    public string Species { get; set; }
    public string Type { get; set; }

    /// <summary>
    /// Each subclass must supply the payload text that TelemetrySource writes.
    /// </summary>
    public abstract override string ToString();
}

using LanvaRen.UEM.Telemetry;

namespace LanvaRen.UEM.Telemetry
{
    public enum TagSupport
    {
        // no tag.
        None,

        // only the first tag is sent.
        Single,

        // all tags are sent.
        Multiple
    }
}

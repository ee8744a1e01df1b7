using System.Text.Json.Serialization;

namespace EvviNo.Hub.SfdAgent.TimeWindow.Model
{
    [JsonConverter(typeof(ActionKindConverter))]
    public enum ActionKind
    {
        DOWNLOAD = 1,
        INSTALL = 2,
        UNINSTALL = 3,
        Configure = 4 // SchedulePolicy: configuration runs in its own and the install windows
    }
}

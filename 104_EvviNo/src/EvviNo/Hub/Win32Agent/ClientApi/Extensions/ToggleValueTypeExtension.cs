/*
 * Turns a nullable bool into a ToggleValueType: null gives NotReceived, true gives ContextEnabled
 * and false gives ContextDisabled, so callers can tell an absent value from an explicit false.
 */
using EvviNo.Hub.HubApi.Enrollment;

namespace EvviNo.Hub.Win32Agent.ClientApi.Extensions
{
    public static class ToggleValueTypeExtension
    {
        public static ToggleValueType ToToggleValue(this bool? value)
        {
            if (!value.HasValue)
            {
                return ToggleValueType.NotReceived;
            }

            return value.Value ? ToggleValueType.ContextEnabled : ToggleValueType.ContextDisabled;
        }
    }
}

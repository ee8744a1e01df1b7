/*
 * Find-device request: a message plus a repetition count and a gap between repetitions, both plain
 * integers with no unit given here.
 */
using Newtonsoft.Json;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract
{
    public class FindDevice
    {
        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("number_of_repetitions")]
        public int NumberOfRepetitions { get; set; }

        [JsonProperty("gap_between_repetitions")]
        public int GapBetweenRepetitions { get; set; }
    }
}

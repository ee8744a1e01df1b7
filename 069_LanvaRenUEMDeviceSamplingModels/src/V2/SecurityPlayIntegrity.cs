/*
 * Holds a list of Play Integrity recognition verdicts, serialized as recognition_verdict by both
 * Newtonsoft.Json and System.Text.Json, and renders them as one string that does not depend on
 * list order.
 */
using LanvaRen.UEM.DeviceSampling.Models.Enumerations;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [System.Serializable]
    public class SecurityPlayIntegrity
    {
        public SecurityPlayIntegrity()
        {
            this.RecognitionVerdict = new List<PlayIntegrityRecognitionVerdict>();
        }

        [Newtonsoft.Json.JsonProperty("recognition_verdict")]
        [System.Text.Json.Serialization.JsonPropertyName("recognition_verdict")]
        public List<PlayIntegrityRecognitionVerdict> RecognitionVerdict { get; set; }

        public override string ToString()
        {
            // A null or empty list gives an empty string; otherwise the verdicts are sorted by
            // enum value before joining, so [B, A] and [A, B] render the same.
            if (RecognitionVerdict == null || RecognitionVerdict.Count == 0) return string.Empty;

            return string.Join(",", RecognitionVerdict.OrderBy(x => x).Select(x => x.GetEnumMemberValue()));
        }
    }
}

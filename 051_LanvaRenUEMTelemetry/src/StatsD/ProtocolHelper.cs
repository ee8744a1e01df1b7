/*
 * Builds and splits StatsD text lines and converts tag strings. BuildMetricData formats a name,
 * value and sample rate into a line and then appends tags as TagSupport allows.
 * SplitMetricDataBytes cuts a UTF-8 buffer holding several newline-separated lines into separate
 * byte arrays. The two tag helpers convert between "key:value,key:value" text and a dictionary.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LanvaRen.UEM.Telemetry.StatsD
{
    public static class ProtocolHelper
    {
        /// <summary>
        /// Empty segments are dropped: the bytes of "a\n\nb\n" give two arrays, "a" and "b", with
        /// no empty entry for the doubled or trailing newline.
        /// </summary>
        public static byte[][] SplitMetricDataBytes(byte[] metricDataBytes)
        {
            if (metricDataBytes == null)
            {
                throw new System.ArgumentException("metricDataBytes cannot be null", nameof(metricDataBytes));
            }

            // No data , empty array.
            if (metricDataBytes.Length < 1)
            {
                return new byte[][] { };
            }

            // #10 is UTF8 encoding for "\n".
            byte splitByte = Encoding.UTF8.GetBytes("\n")[0];
            var result = new List<byte[]>();
            int start = 0;
            // Runs one step past the last byte so the end of the array acts as a final separator
            // and the last segment is emitted.
            for (int i = 0, iMax = metricDataBytes.Length; i <= iMax; i++)
            {
                // Split if we are at the end of the array,
                // or we encounter splitByte.
                if (metricDataBytes.Length == i || metricDataBytes[i] == splitByte)
                {
                    // Only split if we would have some elements after the split.
                    if (i - start > 0)
                    {
                        var splitArray = new byte[i - start];
                        System.Buffer.BlockCopy(metricDataBytes, start, splitArray, 0, i - start);
                        result.Add(splitArray);
                    }

                    // Moves past the separator byte so it is never copied into a segment.
                    start = i + 1;
                }
            }

            return result.ToArray();
        }

        public static string BuildMetricData(string name,
                                             double value,
                                             MetricType metricType,
                                             double sampleRate = 1.0,
                                             string tags = null,
                                             TagSupport tagSupport = TagSupport.None,
                                             bool isDelta = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new System.ArgumentNullException(nameof(name), "Cannot be null or Empty");
            }

            if (sampleRate < 0 || sampleRate > 1)
            {
                throw new System.ArgumentOutOfRangeException(nameof(sampleRate), "Must be between 0 and 1 (inclusive).");
            }

            // Invariant culture keeps '.' as the decimal separator whatever the machine's locale
            // is.
            CultureInfo cultureInfo = CultureInfo.InvariantCulture;

            string body;
            switch (metricType)
            {
                case MetricType.Counter:
                    // The delta format has sections for positive, negative and zero values: 2.5
                    // gives "+2.5", -1 gives "-1", 0 gives "+0", and 0.12345 rounds to "+.123"
                    // because '#' forces no leading digit.
                    body = isDelta ? "{0}:{1:+#.###;-#.###;+0}|c|@{2}" : "{0}:{1}|c|@{2}";
                    break;
                case MetricType.Timer:
                    body = "{0}:{1}|ms|@{2}";
                    break;
                case MetricType.Gauge:
                    body = isDelta ? "{0}:{1:+#.###;-#.###;+0}|g|@{2}" : "{0}:{1}|g|@{2}";
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(metricType));
            }

            string result = string.Format(cultureInfo, body, name, value, sampleRate);
            switch (tagSupport)
            {
                case TagSupport.None:
                    return result;
                case TagSupport.Single:
                    if (string.IsNullOrEmpty(tags))
                    {
                        return result;
                    }

                    // just send the first metric tag name.
                    int separatorIndex = tags.IndexOf(",", System.StringComparison.Ordinal);
                    // Cuts at the first comma: "env:prod,zone:a" sends only "|#env:prod".
                    return $"{result}|#{(separatorIndex < 0 ? tags : tags.Substring(0, separatorIndex))}";

                case TagSupport.Multiple:
                    return string.IsNullOrEmpty(tags) ? result : $"{result}|#{tags}";
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(tagSupport), tagSupport, null);
            }
        }

        /// <summary>
        /// Splits on commas and then at the first colon of each pair, trimming both sides: "a: 1,
        /// b:2:3, c" gives a = "1" and b = "2:3", and "c" is skipped. A repeated key makes
        /// Dictionary.Add throw.
        /// </summary>
        public static IDictionary<string, string> TagsStringToDictionary(string tags)
        {
            var result = new Dictionary<string, string>();

            if (string.IsNullOrWhiteSpace(tags))
            {
                return result;
            }

            foreach (string pair in tags.Split(','))
            {
                int valueStartIndex = pair.IndexOf(':');
                if (valueStartIndex >= 0)
                {
                    result.Add(pair.Substring(0, valueStartIndex).Trim(), pair.Substring(valueStartIndex + 1, pair.Length - valueStartIndex - 1).Trim());
                }
            }

            return result;
        }

        /// <summary>
        /// Joins pairs as "k:v," in the dictionary's enumeration order; an empty or null dictionary
        /// gives an empty string.
        /// </summary>
        public static string TagsDictionaryToString(IDictionary<string, string> tags)
        {
            if (tags == null || tags.Count == 0)
            {
                return string.Empty;
            }

            StringBuilder stringBuilder = new();
            foreach (KeyValuePair<string, string> pair in tags)
            {
                stringBuilder.AppendFormat("{0}:{1},", pair.Key, pair.Value);
            }

            // Remove the last ",".
            return stringBuilder.ToString(0, stringBuilder.Length - 1);
        }
    }
}

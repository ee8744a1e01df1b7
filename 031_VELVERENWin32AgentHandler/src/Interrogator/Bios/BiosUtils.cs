/*
 * Helpers that turn BIOS values into text. Dictionaries become JSON through a
 * DataContractJsonSerializer, and single property values, including arrays, become strings trimmed
 * by BiosConstants.Trim.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Bios
{
    public class BiosUtils
    {
        /// <summary>
        /// Builds a serializer typed for Dictionary&lt;string, List&lt;string&gt;&gt; and hands off
        /// to the general overload.
        /// </summary>
        public static string ToJsonString(IDictionary<string, List<string>> classTable)
        {
            return ToJsonString(new DataContractJsonSerializer(typeof(Dictionary<string, List<string>>)), classTable);
        }

        public static string ToJsonString(IDictionary<string, bool> cctkFiles)
        {
            return ToJsonString(new DataContractJsonSerializer(typeof(Dictionary<string, bool>)), cctkFiles);
        }

        public static string ToJsonString(DataContractJsonSerializer serializer, object obj)
        {
            if (serializer == null)
            {
                throw new ArgumentNullException(nameof(serializer));
            }

            try
            {
                using (var memStream = new MemoryStream())
                {
                    serializer.WriteObject(memStream, obj);
                    // The serialized bytes are decoded with Encoding.Default, and any leading or
                    // trailing CR and LF characters are removed.
                    return Encoding.Default.GetString(memStream.ToArray()).Trim('\r', '\n');
                }
            }
            catch (Exception ex)
            {
                Log.Logger.LogError(ex, nameof(ToJsonString));
                // A bare throw rethrows after logging, so the caller sees the original exception
                // and its stack trace.
                throw;
            }
        }

        /// <summary>
        /// Null gives an empty string, an array is joined with commas, and anything else uses
        /// ToString; all three results then pass through BiosConstants.Trim.
        /// </summary>
        public static string PropertyToString(object value)
        {
            var valueString = string.Empty;
            if (value != null)
            {
                if (value.GetType().IsArray)
                {
                    var values = value as Array;
                    var builder = new StringBuilder();
                    foreach (var arrayVal in values)
                    {
                        // For example, {1, 2, 3} builds "1,2,3," and TrimEnd leaves "1,2,3". A
                        // null element adds only a comma, an empty array yields an empty string,
                        // and TrimEnd also strips any commas the last element itself ends with.
                        builder.Append($"{arrayVal},");
                    }

                    // Take off trailing comma
                    valueString = builder.ToString().TrimEnd(',');
                }
                else
                {
                    valueString = value.ToString();
                }
            }

            return BiosConstants.Trim(valueString);
        }
    }
}

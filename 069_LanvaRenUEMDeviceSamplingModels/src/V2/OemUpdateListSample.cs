/*
 * Turns an OEM update list sample into the string its hash is computed from, appending the sample
 * type and then each entry's fields in one fixed order to a builder the caller passes in.
 */
namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// OEM Update List Sample
    /// </summary>
    [Serializable]
    public class OemUpdateListSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Gets or sets the OEM Update List
        /// </summary>
        public List<OemUpdateSampleEntity> OemUpdateSampleEntities { get; set; }

        /// <summary>
        /// Gets the SampleType
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.OemUpdate;

        /// <summary>
        /// Gets the sample value to Compute the hash
        /// </summary>
        /// <param name="stringBuilder">String builder object</param>
        /// <returns>Returns a string</returns>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // The enum appends by its name, here "OemUpdate", so every result starts with it.
            stringBuilder.Append(this.SampleType);
            // With a null or empty list, only the type name is added.
            if (this.OemUpdateSampleEntities != null)
            {
                foreach (var eventLog in this.OemUpdateSampleEntities)
                {
                    // The field order is part of the hash input, so reordering these appends
                    // changes the hash for the same data; null strings and null dates append
                    // nothing.
                    stringBuilder.Append(eventLog.Level);
                    // A present date appends through DateTime.ToString, so its text follows the
                    // current culture.
                    stringBuilder.Append(eventLog.InstalledDate);
                    stringBuilder.Append(eventLog.Message);
                    stringBuilder.Append(eventLog.Type);
                    stringBuilder.Append(eventLog.Process);
                    stringBuilder.Append(eventLog.ReleaseID);
                    stringBuilder.Append(eventLog.Name);
                    stringBuilder.Append(eventLog.Version);
                    stringBuilder.Append(eventLog.Criticality);
                    stringBuilder.Append(eventLog.UpdateDate);
                    stringBuilder.Append(eventLog.UpdateType);
                    stringBuilder.Append(eventLog.Category);
                    stringBuilder.Append(eventLog.Framework);
                    stringBuilder.Append(eventLog.Reboot);
                    stringBuilder.Append(eventLog.Status);
                }
            }

            // Returns the whole builder, including any text it already held before this call.
            return stringBuilder.ToString();
        }
    }
}

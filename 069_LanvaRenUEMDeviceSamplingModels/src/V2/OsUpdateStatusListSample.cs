namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// OS Update Status List Sample
    /// </summary>
    [Serializable]
    public class OsUpdateStatusListSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Gets or sets the OS Update Status List
        /// </summary>
        public List<OsUpdateStatus> OsUpdateStatusList { get; set; }

        /// <summary>
        /// Gets the SampleType
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.OsUpdateStatus;

        /// <summary>
        /// Gets the sample value to Compute the hash
        /// </summary>
        /// <param name="stringBuilder">String builder object</param>
        /// <returns>Returns a string</returns>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // The sample type is appended first so lists of different sample types never produce
            // the same leading text.
            stringBuilder.Append(this.SampleType);
            if (this.OsUpdateStatusList != null)
            {
                foreach (var eventLog in this.OsUpdateStatusList)
                {
                    stringBuilder.Append(eventLog.ProductKey);
                    // IsDownloaded appends "True" or "False", and the float percentage appends in
                    // the invariant culture, such as "12.5".
                    stringBuilder.Append(eventLog.IsDownloaded);
                    stringBuilder.Append(Convert.ToString(eventLog.DownloadPercentComplete, CultureInfo.InvariantCulture));
                    stringBuilder.Append(eventLog.Status);
                    stringBuilder.Append(eventLog.ProductVersion);
                    // A null DeferralsRemaining or MaxDeferrals appends nothing, so a null value
                    // is not distinguished from an empty neighbour in the concatenation.
                    stringBuilder.Append(eventLog.DeferralsRemaining);
                    stringBuilder.Append(eventLog.MaxDeferrals?.ToString());
                    // A null next install time appends nothing; a present one uses the invariant
                    // culture's DateTime format.
                    stringBuilder.Append(eventLog.NextScheduledInstall?.ToString(CultureInfo.InvariantCulture));
                }
            }

            return stringBuilder.ToString();
        }
    }
}

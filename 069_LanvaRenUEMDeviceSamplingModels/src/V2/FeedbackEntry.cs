using System;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Feedback data for the sample
    /// FeedbackData - list of key value pair and identifier : internal tracking property
    /// </summary>
    [Serializable]
    public class FeedbackEntry
    {
        /// <summary>
        /// Both values stay as plain strings, so any key-value layout inside FeedbackData is up to
        /// the code that fills it.
        /// </summary>
        public string FeedbackData { get; set; }
        public string Identifier { get; set; }
    }
}

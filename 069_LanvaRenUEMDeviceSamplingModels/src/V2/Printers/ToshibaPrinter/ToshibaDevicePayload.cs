using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ToshibaPrinter
{
    /// <summary>
    /// Represents the payload structure for Toshiba printer device attributes.
    /// </summary>
    [DataContract]
    public class ToshibaDevicePayload
    {
        /// <summary>
        /// HeadCheck checkbox (display of item) PowerOn checkbox Cover Close checkbox
        /// Values: Off, On , Cover Close
        /// </summary>
        [DataMember(Name = "Control.HeadcheckPoweron")]
        [JsonPropertyName("Control.HeadcheckPoweron")]
        public string HeadCheckPowerOn { get; set; }

        /// <summary>
        /// Values: Off, On, Cover Close
        /// </summary>

        [DataMember(Name = "Control.HeadcheckCoverClose")]
        [JsonPropertyName("Control.HeadcheckCoverClose")]
        public string HeadCheckCoverClose { get; set; }

        /// <summary>
        /// Printing check dot(material issue) dot(material issue)
        /// Values: Off, On
        /// </summary>
        [DataMember(Name = "Control.PrintingBrokenDots")]
        [JsonPropertyName("Control.PrintingBrokenDots")]
        public string PrintingBrokenDots { get; set; }

        /// <summary>
        /// Live Auto-Calibration checkbox (display of item) Feed cover close checkbox
        /// Values: Off , On
        /// </summary>
        [DataMember(Name = "Control.FeedCoverClose")]
        [JsonPropertyName("Control.FeedCoverClose")]
        public string FeedCoverClose { get; set; }

        /// <summary>
        /// PowerOn checkbox Values: Off , On
        /// </summary>
        [DataMember(Name = "Control.AutoCalibPoweron")]
        [JsonPropertyName("Control.AutoCalibPoweron")]
        public string AutoCalibPowerOn { get; set; }

        /// <summary>
        /// Feed cover close checkbox Values: Off , On
        /// </summary>
        [DataMember(Name = "Control.AutoCalibCoverClose")]
        [JsonPropertyName("Control.AutoCalibCoverClose")]
        public string AutoCalibCoverClose { get; set; }

        /// <summary>
        /// Sensor type Values: Reflection, Through
        /// </summary>
        [DataMember(Name = "Control.SensorTypeAutoCalib")]
        [JsonPropertyName("Control.SensorTypeAutoCalib")]
        public string SensorTypeAutoCalib { get; set; }

        /// <summary>
        /// Feed length Values: 10 mm , 150 mm
        /// </summary>
        [DataMember(Name = "Control.AutoCalibFeedLength")]
        [JsonPropertyName("Control.AutoCalibFeedLength")]
        public string AutoCalibFeedLength { get; set; }

        /// <summary>
        /// Output Signal Processing of Head Overheat
        /// Values: Time Division(ON/OFF Cyclic),Disable ON signal(ON/OFF Cyclic),Same as TH624/TH628
        /// </summary>
        [DataMember(Name = "Control.HeadOutputDivision")]
        [JsonPropertyName("Control.HeadOutputDivision")]
        public string HeadOutputDivision { get; set; }

        /// <summary>
        /// IssueMode
        /// Values:nextjobprintafterissuepositionreach,nextjobprintimmediately
        /// </summary>
        [DataMember(Name = "Control.IssueMode")]
        [JsonPropertyName("Control.IssueMode")]
        public string IssueMode { get; set; }

        /// <summary>
        /// Setting of stopping position after printing
        /// Values:Stopspositioningthelabelissueposition,Stopsthelabelcontinuoussupplyposition
        /// </summary>
        [DataMember(Name = "Control.FeedStopPositionAfterPrinting")]
        [JsonPropertyName("Control.FeedStopPositionAfterPrinting")]
        public string FeedStopPositionAfterPrinting { get; set; }

        /// <summary>
        /// Limiting A Back Indexent Feed After Printing
        /// Values:Donotprohibitbackindeximentfeed,ProhibitBackIndexment
        /// </summary>
        [DataMember(Name = "Control.BackfeedRestriction")]
        [JsonPropertyName("Control.BackfeedRestriction")]
        public string BackfeedRestriction { get; set; }

        /// <summary>
        /// Setting Of A Purvey Label To Reel Continuity
        /// Values:Takethisandseeseehasnotbeendetected,Takethisandseeseeeveryblack
        /// </summary>
        [DataMember(Name = "Control.BackfeedAfterPeeloff")]
        [JsonPropertyName("Control.BackfeedAfterPeeloff")]
        public string BackfeedAfterPeeloff { get; set; }
    }
}

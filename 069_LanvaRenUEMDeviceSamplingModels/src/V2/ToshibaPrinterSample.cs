/*
 * Groups a Toshiba printer's settings into six optional payload sections. Three sections are
 * serialized under names that differ from their properties: Device as "Control", WiFi as "WLAN"
 * and ZMode as "Zmode". These names are given both as DataMember names and as System.Text.Json
 * names. GetSampleValueToComputeHash starts with the sample type, then appends a fixed set of
 * fields from each non-null section in declaration order.
 */
using System;
using System.Runtime.Serialization;
using System.Text;
using LanvaRen.UEM.DeviceSampling.Models.V2.Printers;
using LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ToshibaPrinter;
using SystemJson = System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Service contract class that represents the sample data transmitted from a Toshiba Printer to Lanvaren.
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class ToshibaPrinterSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Under DataContract only members marked DataMember are serialized by
        /// DataContractSerializer; General keeps its property name.
        /// </summary>
        [DataMember]
        public ToshibaGeneralPayload General { get; set; }

        [DataMember(Name = "Control")]
        [SystemJson.JsonPropertyName("Control")]
        public ToshibaDevicePayload Device { get; set; }

        [DataMember]
        public ToshibaPowerPayload Power { get; set; }

        [DataMember(Name = "WLAN")]
        [SystemJson.JsonPropertyName("WLAN")]
        public ToshibaWifiPayload WiFi { get; set; }

        [DataMember]
        public ToshibaAdjustmentPayload Adjustment { get; set; }

        [DataMember(Name = "Zmode")]
        [SystemJson.JsonPropertyName("Zmode")]
        public ToshibaZModePayload ZMode { get; set; }

        /// <summary>
        /// Always Unknown, so the leading value appended below does not set this sample apart from
        /// other samples that report Unknown.
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.Unknown;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);

            // A null section adds nothing, and values are joined without separators, so for
            // example "12" then "3" yields the same "123" as "1" then "23".
            if (General != null)
            {
                stringBuilder.Append(General.FirmwareVersion)
                    .Append(General.BatteryLevel)
                    .Append(General.PrintMethod);
            }

            // The order of these appends fixes the string, so reordering them changes the result
            // for the same data.
            if (Device != null)
            {
                stringBuilder
                    .Append(Device.HeadCheckPowerOn)
                    .Append(Device.HeadCheckCoverClose)
                    .Append(Device.PrintingBrokenDots)
                    .Append(Device.FeedCoverClose)
                    .Append(Device.AutoCalibPowerOn)
                    .Append(Device.AutoCalibCoverClose)
                    .Append(Device.SensorTypeAutoCalib)
                    .Append(Device.AutoCalibFeedLength)
                    .Append(Device.HeadOutputDivision)
                    .Append(Device.IssueMode)
                    .Append(Device.FeedStopPositionAfterPrinting)
                    .Append(Device.BackfeedRestriction)
                    .Append(Device.BackfeedAfterPeeloff);
            }

            if (Power != null)
            {
                stringBuilder
                    .Append(Power.PowerSaveTime)
                    .Append(Power.AutoPoweroffTime)
                    .Append(Power.LcdBackLightoffTime)
                    .Append(Power.PoweroffAfterError)
                    .Append(Power.BatteryChargeMode);
            }

            // Only these four WiFi values feed the string.
            if (WiFi != null)
            {
                stringBuilder
                    .Append(WiFi.StaticIpAddr)
                    .Append(WiFi.PortNumber)
                    .Append(WiFi.DhcpEnable)
                    .Append(WiFi.WlanEssid);
            }

            if (Adjustment != null)
            {
                stringBuilder
                    .Append(Adjustment.AdjustmentFeed)
                    .Append(Adjustment.AdjustmentPeeloff)
                    .Append(Adjustment.XCoordinate)
                    .Append(Adjustment.DirectThermal);
            }

            // ZMode contributes label length, label width and Dpm, appended last.
            if (ZMode != null)
            {
                stringBuilder
                    .Append(ZMode.LabelLength)
                    .Append(ZMode.LabelWidth)
                    .Append(ZMode.Dpm);
            }

            return stringBuilder.ToString();
        }
    }
}

/*
 * Carries a printer's general details, print counters and settings, device configuration, custom
 * key-value settings, Wi-Fi configuration and credentials, and flattens them into one string for
 * hashing. Serialization uses DataContract members, and the WiFi property is named "Wifi" for both
 * DataContract and System.Text.Json. GetSampleValueToComputeHash writes the sample type, which is
 * Unknown, then each non-null section in a fixed order, so a change to any written value yields a
 * different string.
 */
using System;
using System.Text;
using LanvaRen.UEM.DeviceSampling.Models.V2.Printers;
using LanvaRen.UEM.DeviceSampling.Models.V2.Printers.EpsonPrinter;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Datamodel for Epson Sample
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class EpsonPrinterSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Epson General Details related to available general information.
        /// </summary>
        [DataMember]
        public EpsonGeneralDetails General { get; set; }

        /// <summary>
        /// Epson printer settings information
        /// </summary>
        [DataMember]
        public EpsonPrintSettingsDetails PrintSettings { get; set; }

        /// <summary>
        /// Epson device configuration payload
        /// </summary>
        [DataMember]
        public EpsonDevicePayload Device { get; set; }

        /// <summary>
        /// Epson custom setting configuration payload
        /// </summary>
        [DataMember]
        public EpsonCustomSettingsPayload CustomSettings { get; set; }

        /// <summary>
        /// Epson WiFi configuration payload
        /// </summary>
        [DataMember(Name = "Wifi")]
        [JsonPropertyName("Wifi")]
        public EpsonWifiPayload WiFi { get; set; }

        /// <summary>
        /// Epson credential payload
        /// </summary>
        [DataMember]
        public CredentialPayload Credentials { get; set; }

        /// <summary>
        /// Represents sample type for Epson Device
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.Unknown;

        /// <summary>
        /// Gets the sample value to compute hash
        /// </summary>
        /// <param name="stringBuilder">Instance of string builder</param>
        /// <returns>Returns the string builder value to compute hash</returns>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // The builder is not cleared first, so anything the caller appended before stays at
            // the front of the result; values follow with no separators.
            stringBuilder.Append(this.SampleType);
            // Each section is null-checked on its own, and a missing section adds nothing and
            // leaves no marker, so the string holds only the values of sections that were present.
            if (this.General != null)
            {
                // Network identity such as IP address, subnet mask and gateway is part of the
                // string, so a printer that gets a new address produces a new value.
                stringBuilder.Append(this.General.SerialNumber);
                stringBuilder.Append(this.General.FirmwareVersion);
                stringBuilder.Append(this.General.MACAddress);
                stringBuilder.Append(this.General.HardVersion);
                stringBuilder.Append(this.General.SoftVersion);
                stringBuilder.Append(this.General.IPAddress);
                stringBuilder.Append(this.General.SubnetMask);
                stringBuilder.Append(this.General.DefaultGateway);
                stringBuilder.Append(this.General.LocationName);
                // AdministratorName ends the general section; the next value written is the first
                // print counter, or a later section's first value if PrintSettings is null.
                stringBuilder.Append(this.General.AdministratorName);
            }

            // The accumulative and resettable counters are included, so a printer that only
            // printed more lines between two samples still yields a different string.
            if (this.PrintSettings != null)
            {
                stringBuilder.Append(this.PrintSettings.AccumulativeLineFeed);
                stringBuilder.Append(this.PrintSettings.AccumulativeHeadEnergizations);
                stringBuilder.Append(this.PrintSettings.AccumulativeLineFeedHeadReplaced);
                stringBuilder.Append(this.PrintSettings.AccumulativeAutoCutterOperations);
                stringBuilder.Append(this.PrintSettings.AccumulativePrinterOperations);
                stringBuilder.Append(this.PrintSettings.ResetableLineFeed);
                stringBuilder.Append(this.PrintSettings.ResetableHeadEnergizations);
                stringBuilder.Append(this.PrintSettings.ResetableLineFeedHeadReplaced);
                stringBuilder.Append(this.PrintSettings.ResetableAutoCutterOperations);
                stringBuilder.Append(this.PrintSettings.ResetablePrinterOperations);
                stringBuilder.Append(this.PrintSettings.AutomaticPaperCut);
                stringBuilder.Append(this.PrintSettings.AutomaticLineFeed);
                stringBuilder.Append(this.PrintSettings.PrintDensity);
                stringBuilder.Append(this.PrintSettings.PaperSaving);
            }

            if (this.Device != null)
            {
                stringBuilder.Append(this.Device.ExtraUpperSpaceReduction);
                stringBuilder.Append(this.Device.ExtraLowerSpaceReduction);
                stringBuilder.Append(this.Device.LineSpaceReductionRate);
                stringBuilder.Append(this.Device.LineFeedReductionRate);
                stringBuilder.Append(this.Device.BarcodeHeightReductionRate);
                // This PrintDensity and PrintSettings.PrintDensity are both written, each at its
                // own position, so a change to either one alters the string.
                stringBuilder.Append(this.Device.PrintDensity);
                stringBuilder.Append(this.Device.MultiTonePrintDensity);
                stringBuilder.Append(this.Device.PrintSpeed);
                stringBuilder.Append(this.Device.Buzzer);
            }

            // The null-conditional covers both a null CustomSettings and a null KeyValue list, so
            // either case skips the loop without throwing.
            if (this.CustomSettings?.KeyValue != null)
            {
                foreach (CustomKeyValuePair value in this.CustomSettings.KeyValue)
                {
                    // Each pair adds its key and then its value, in list order, so the same pairs
                    // in a different order give a different string.
                    stringBuilder.Append(value.Key);
                    stringBuilder.Append(value.Value);
                }
            }

            // The Wi-Fi section writes the most fields, covering radio, security, certificate,
            // addressing, DNS, community, time server and protocol settings, so a change in any of
            // them alters the string.
            if (this.WiFi != null)
            {
                stringBuilder.Append(this.WiFi.CommunicationStandard);
                stringBuilder.Append(this.WiFi.NetworkMode);
                stringBuilder.Append(this.WiFi.SSID);
                stringBuilder.Append(this.WiFi.Channel);
                stringBuilder.Append(this.WiFi.EncryptionType);
                stringBuilder.Append(this.WiFi.PowerSave);
                // Key and password values are written as they are, so changing a pre-shared key or
                // a WEP key alone is enough to change the string.
                stringBuilder.Append(this.WiFi.WPAPreSharedKey);
                stringBuilder.Append(this.WiFi.DefaultWEPKey);
                stringBuilder.Append(this.WiFi.WEPKey1);
                stringBuilder.Append(this.WiFi.WEPKey2);
                stringBuilder.Append(this.WiFi.WEPKey3);
                stringBuilder.Append(this.WiFi.WEPKey4);
                stringBuilder.Append(this.WiFi.AuthenticationAlgorithm);
                stringBuilder.Append(this.WiFi.EAPType);
                stringBuilder.Append(this.WiFi.ServerID);
                stringBuilder.Append(this.WiFi.AnonymousName);
                stringBuilder.Append(this.WiFi.UserID);
                stringBuilder.Append(this.WiFi.Password);
                stringBuilder.Append(this.WiFi.ClientCertificate);
                stringBuilder.Append(this.WiFi.CACertificate);
                stringBuilder.Append(this.WiFi.EncryptionStrength);
                stringBuilder.Append(this.WiFi.ServerCertificate);
                stringBuilder.Append(this.WiFi.SsltlsEncryptionStrength);
                stringBuilder.Append(this.WiFi.RedirectHttptoHttps);
                stringBuilder.Append(this.WiFi.AcquireIPAddress);
                stringBuilder.Append(this.WiFi.IPAddress);
                stringBuilder.Append(this.WiFi.SubnetMask);
                stringBuilder.Append(this.WiFi.DefaultGateway);
                stringBuilder.Append(this.WiFi.Apipa);
                stringBuilder.Append(this.WiFi.AcquireDnsAutomatically);
                stringBuilder.Append(this.WiFi.DnsServerAddresses);
                stringBuilder.Append(this.WiFi.AcquireHostAndDnsName);
                stringBuilder.Append(this.WiFi.HostName);
                stringBuilder.Append(this.WiFi.DomainName);
                stringBuilder.Append(this.WiFi.RegisterNiAddresstoDns);
                stringBuilder.Append(this.WiFi.CommunityReadOnly);
                stringBuilder.Append(this.WiFi.CommunityReadWrite);
                stringBuilder.Append(this.WiFi.IPTrap1);
                stringBuilder.Append(this.WiFi.Address);
                stringBuilder.Append(this.WiFi.Community);
                stringBuilder.Append(this.WiFi.UseTimeServer);
                stringBuilder.Append(this.WiFi.TimeServerAddress);
                stringBuilder.Append(this.WiFi.UpdateInterval);
                stringBuilder.Append(this.WiFi.LPR);
                stringBuilder.Append(this.WiFi.RAW);
            }

            // The credentials section comes last, so its values always sit at the end of the
            // string, after any Wi-Fi values.
            if (this.Credentials != null)
            {
                stringBuilder.Append(this.Credentials.UUID);
                stringBuilder.Append(this.Credentials.CertificateType);
                stringBuilder.Append(this.Credentials.CertificateName);
                stringBuilder.Append(this.Credentials.CertificateData);
                stringBuilder.Append(this.Credentials.CertificateThumbprint);
                stringBuilder.Append(this.Credentials.CertificatePassword);
            }

            // Every path reaches this single return, and no section's members are read before that
            // section has been null-checked.
            return stringBuilder.ToString();
        }
    }
}

using System;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DeviceSampling.Models.V2.Printers.ZebraPrinter;
using FluentValidation;
using Newtonsoft.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Used to identify the Zebra Printer Interrogator Sample
    /// </summary>
    [Serializable]
    [DataContract]
    public sealed class ZebraPrinterSample : InterrogatorTypedSample
    {
        /// <summary>
        /// Object that holds the FTP operations payload that might be indirectly drive the printer model caption
        /// </summary>
        [DataMember]
        public MirrorPayload Mirror { get; set; }

        /// <summary>
        /// Object that holds the Wi-Fi connection payload that might be indirectly drive the printer model caption
        /// </summary>
        [JsonPropertyName("Wi-Fi")]
        [DataMember(Name="Wi-Fi")]
        public WifiPayload WiFi { get; set; }

        /// <summary>
        /// Object that holds the battery probe raw payload that might be indirectly drive the printer model caption
        /// </summary>
        [DataMember]
        public PowerPayload Power { get; set; }

        /// <summary>
        /// Object that holds the Device query raw payload that might be indirectly drive the printer model caption
        /// </summary>
        [DataMember]
        public DevicePayload Device { get; set; }

        /// <summary>
        /// Object that holds the zpl configuration raw payload that might be indirectly drive the printer model caption
        /// </summary>
        [DataMember]
        public ZplPayload ZPL { get; set; }

        /// <summary>
        /// Object that holds the cpcl configuration raw payload that might be indirectly drive the printer model caption
        /// </summary>
        [DataMember]
        public CpclPayload CPCL { get; set; }

        /// <summary>
        /// Object that holds the Printer connection web link information
        /// </summary>
        [DataMember]
        public WebLinkPayload WebLink { get; set; }
        
		/// <summary>
        /// Object that list all of the XML settings of the printer that the OEMs provide and have been added to the printer
        /// </summary>
        [DataMember]
        public ZebraCustomSettingsPayload CustomSettings { get; set; }

        /// <summary>
        /// Object that list the mac address and network adapter information of the printer that will be used for asset inventory
        /// </summary>
        [DataMember]
        public ZebraAdditionalParameterPayload AdditionalParameters { get; set; }
        
        /// <summary>
        /// This sample always reports SampleTypes.Unknown, so the type tag written into the hash
        /// text is Unknown as well.
        /// </summary>
        public override SampleTypes SampleType=>SampleTypes.Unknown;
		
		/// <summary>
		/// Builds the hash text by appending every payload field in a fixed order with no
		/// separators. Reordering or inserting a field changes the hash of every existing sample,
		/// so a change is reported even when nothing on the device changed.
		/// </summary>
		public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // The type tag comes first, so two samples whose payload text is equal still hash
            // apart if their types differ.
            stringBuilder.Append(SampleType);

            // A null payload adds nothing, so a missing Mirror block and a block whose fields all
            // append as empty give the same text.
            if (Mirror != null)
            {
                // Fields are joined with no delimiter, so "ab"+"c" and "a"+"bc" give the same
                // text. Only a change that moves characters between neighbouring fields goes
                // unseen.
                stringBuilder.Append(Mirror.IpMirrorAuto);
                stringBuilder.Append(Mirror.IpMirrorUsername);
                // Credentials are part of the hash text, so changing only a password still shows
                // up as a change.
                stringBuilder.Append(Mirror.IpMirrorPassword);
                stringBuilder.Append(Mirror.IpMirrorServer);
                stringBuilder.Append(Mirror.IpMirrorpath);
                stringBuilder.Append(Mirror.IpMirrorFeedbackAuto);
                stringBuilder.Append(Mirror.IpMirrorFeedbackPath);
                stringBuilder.Append(Mirror.IpMirrorMode);
                stringBuilder.Append(Mirror.IpMirrorSuccess);
                stringBuilder.Append(Mirror.IpMirrorLastError);
            }

            // The Wi-Fi block is serialized under the name "Wi-Fi", but it is hashed here through
            // the WiFi property, so the JSON name plays no part in the hash.
            if (WiFi != null)
            {
                stringBuilder.Append(WiFi.WlanEssid);
                stringBuilder.Append(WiFi.IpDhcpEnable);
                stringBuilder.Append(WiFi.InterfaceNetworkActiveIpAddr);
                stringBuilder.Append(WiFi.InterfaceNetworkActiveProtocol);
                stringBuilder.Append(WiFi.WlanIpPort);
                stringBuilder.Append(WiFi.WlanIpTimeoutEnable);
                stringBuilder.Append(WiFi.WlanIpTimeoutValue);
                stringBuilder.Append(WiFi.WlanIpPortAlternate);
                stringBuilder.Append(WiFi.WlanIpSgdJsonPort);
                stringBuilder.Append(WiFi.SecurityType);
                stringBuilder.Append(WiFi.UserID);
                // The Wi-Fi password and certificates are hashed like any other setting, so
                // rotating any of them counts as a change.
                stringBuilder.Append(WiFi.Password);
                stringBuilder.Append(WiFi.IdentityCertificate);
                stringBuilder.Append(WiFi.RootCertificate);
                stringBuilder.Append(WiFi.InterfaceNetworkActivePrintserver);
                stringBuilder.Append(WiFi.InterfaceNetworkActiveNetmask);
                stringBuilder.Append(WiFi.InterfaceNetworkActiveGateway);
                stringBuilder.Append(WiFi.InterfaceNetworkActiveServerAddress);
                stringBuilder.Append(WiFi.IpDiscoveryEnable);
                stringBuilder.Append(WiFi.IpDiscoveryPort);
            }

            if (Power != null)
            {
                stringBuilder.Append(Power.PowerLowBatteryTimeout);
                stringBuilder.Append(Power.PowerInactivityTimeout);
                stringBuilder.Append(Power.PowerLowBatteryAudioAlert);
                stringBuilder.Append(Power.PowerCradleShutdownTimeout);
                stringBuilder.Append(Power.PowerLabelQueueShutdown);
                // Battery level and status are live readings, so any change in them also changes
                // the hash, even when no setting was changed.
                stringBuilder.Append(Power.PercentFull);
                stringBuilder.Append(Power.Status);
                stringBuilder.Append(Power.PowerOnCycles);
                stringBuilder.Append(Power.Health);
            }

            if (Device != null)
            {
                stringBuilder.Append(Device.DeviceLocation);
                stringBuilder.Append(Device.DeviceIdleDisplayFormat);
                stringBuilder.Append(Device.DeviceIdleDisplayValue);
                stringBuilder.Append(Device.DeviceCphEnable);
                stringBuilder.Append(Device.DeviceCphInterval);
                stringBuilder.Append(Device.DeviceUserP1);
                stringBuilder.Append(Device.DeviceUserP2);
                stringBuilder.Append(Device.DeviceDownloadConnectionTimeout);
                stringBuilder.Append(Device.MediaSpeed);
                stringBuilder.Append(Device.PrintTone);
                stringBuilder.Append(Device.ApplName);
                stringBuilder.Append(Device.ProductName);
                stringBuilder.Append(Device.UniqueId);
                stringBuilder.Append(Device.PnpString);
                stringBuilder.Append(Device.HostIdentification);
                stringBuilder.Append(Device.HostStatus);
                stringBuilder.Append(Device.InputCapture);
                stringBuilder.Append(Device.UsbConnected);
                stringBuilder.Append(Device.MediaStatus);
                stringBuilder.Append(Device.FriendlyName);
            }

            if (ZPL != null)
            {
                stringBuilder.Append(ZPL.ZplLabelLength);
                stringBuilder.Append(ZPL.ZplLeftPosition);
                stringBuilder.Append(ZPL.AplEnable);
                stringBuilder.Append(ZPL.EzplPrintWidth);
                stringBuilder.Append(ZPL.EzplMediaType);
                stringBuilder.Append(ZPL.EzplPrintMethod);
                stringBuilder.Append(ZPL.EzplTearOff);
                stringBuilder.Append(ZPL.EzplPrintMode);
                stringBuilder.Append(ZPL.EzplHeadCloseAction);
                stringBuilder.Append(ZPL.EzplPowerUpAction);
                stringBuilder.Append(ZPL.ZbiState);
                stringBuilder.Append(ZPL.ZbirunningProgramName);
                stringBuilder.Append(ZPL.ZplSystemStatus);
                stringBuilder.Append(ZPL.ZplSystemError);
            }

            if (CPCL != null)
            {
                stringBuilder.Append(CPCL.MediaSenseMode);
                stringBuilder.Append(CPCL.MediaTof);
                stringBuilder.Append(CPCL.MediaType);
                stringBuilder.Append(CPCL.MediaPrintMode);
                stringBuilder.Append(CPCL.MediaFeedLength);
                stringBuilder.Append(CPCL.MediaFeedSkip);
                stringBuilder.Append(CPCL.LinePrintBufferHeight);
            }

            if (WebLink != null)
            {
                stringBuilder.Append(WebLink.IpConn1Location);
                stringBuilder.Append(WebLink.IpConn1Proxy);
                stringBuilder.Append(WebLink.IpConn1AuthenticationEntries);
                stringBuilder.Append(WebLink.IpConn2Location);
                stringBuilder.Append(WebLink.IpConn2Proxy);
                stringBuilder.Append(WebLink.IpConn2AuthenticationEntries);
            }
            
            if (CustomSettings != null)
            {
                // The custom settings object is appended as a whole. Its text form is whatever its
                // ToString returns.
                stringBuilder.Append(CustomSettings.CustomSettings);
            }

            if (AdditionalParameters != null)
            {
                stringBuilder.Append(AdditionalParameters.MacAddress);
                stringBuilder.Append(AdditionalParameters.NetworkAdapter);
            }

            // Returns the whole builder, including any text the caller had already put in it.
            return stringBuilder.ToString();  
        }
    }
}

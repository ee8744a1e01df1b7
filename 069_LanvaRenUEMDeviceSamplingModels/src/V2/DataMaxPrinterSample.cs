/*
 * Models a DataMax printer's settings as twelve optional payload groups, several of them
 * serialized under names with spaces, and flattens them into one string for hashing.
 * GetSampleValueToComputeHash appends the sample type name, then calls one private helper per
 * group in a fixed order, and each helper appends that group's fields in its own listed order to
 * the shared builder. A null group is skipped by its helper, so it adds nothing. The helpers read
 * only their parameters, never the instance, and changing the call order or the field order
 * changes the string produced for the same data.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Json.Serialization;
using LanvaRen.UEM.DeviceSampling.Models.V2.Printers;
using LanvaRen.UEM.DeviceSampling.Models.V2.Printers.DataMaxPrinter;
namespace LanvaRen.UEM.DeviceSampling.Models.V2
{

   /// <summary>
   /// Under [DataContract], the data contract serializer picks up only the members of this class
   /// that are marked [DataMember]; the class is sealed, so GetSampleValueToComputeHash cannot be
   /// overridden further.
   /// </summary>
   [Serializable]
   [DataContract]
   public sealed class DataMaxPrinterSample : InterrogatorTypedSample
   {
      /// <summary>
      /// With no Name given, the data contract key is the property name, General, and
      /// System.Text.Json also uses the property name unless a naming policy changes it.
      /// </summary>
      [DataMember]
      public DataMaxGeneralPayload General { get; set; }

      /// <summary>
      /// Both attributes carry the same spaced name, so the data contract and System.Text.Json
      /// serializers both use the key "Auto Update"; a rename has to change both to keep the two
      /// formats alike.
      /// </summary>
      [DataMember(Name = "Auto Update")]
      [JsonPropertyName("Auto Update")]
      public DataMaxAutoUpdatePayload AutoUpdate { get; set; }

      /// <summary>
      /// No Name is given, so, like General, it is keyed by its property name in both formats.
      /// </summary>
      [DataMember]
      public DataMaxBatteryPayload Battery { get; set; }

      [DataMember]
      public DataMaxBluetoothPayload Bluetooth { get; set; }

      /// <summary>
      /// The key "General Network" has a space, so it never matches the property name
      /// GeneralNetwork on its own; the explicit names are what make the mapping work.
      /// </summary>
      [DataMember(Name = "General Network")]
      [JsonPropertyName("General Network")]
      public DataMaxGeneralNetworkPayload GeneralNetwork { get; set; }

      /// <summary>
      /// Keyed "Media Label" in both serializers by the two matching attributes.
      /// </summary>
      [DataMember(Name = "Media Label")]
      [JsonPropertyName("Media Label")]
      public DataMaxMediaLabelPayload MediaLabel { get; set; }

      /// <summary>
      /// Keyed by its property name, Miscellaneous, in both formats.
      /// </summary>
      [DataMember]
      public DataMaxMiscellaneousPayload Miscellaneous { get; set; }

      /// <summary>
      /// Keyed "Print Control" in both formats; only the two attributes link that key to
      /// PrintControl.
      /// </summary>
      [DataMember(Name = "Print Control")]
      [JsonPropertyName("Print Control")]
      public DataMaxPrintControlPayload PrintControl { get; set; }

      /// <summary>
      /// Keyed "System Settings" in both formats, through the two matching attributes.
      /// </summary>
      [DataMember(Name = "System Settings")]
      [JsonPropertyName("System Settings")]
      public DataMaxSystemSettingsPayload SystemSettings { get; set; }

      /// <summary>
      /// The key is "WIFI" in capitals while the property is WiFi, so the wire name and the C# name
      /// differ in case as well as form.
      /// </summary>
      [DataMember(Name = "WIFI")]
      [JsonPropertyName("WIFI")]
      public DataMaxWiFiPayload WiFi { get; set; }

      /// <summary>
      /// The key "RS232" differs in case from the property Rs232, and both serializers use the key
      /// set here.
      /// </summary>
      [DataMember(Name = "RS232")]
      [JsonPropertyName("RS232")]
      public DataMaxRS232Payload Rs232 { get; set; }

      /// <summary>
      /// Keyed "Custom Settings"; only its KeyValue list takes part in the hash string.
      /// </summary>
      [DataMember(Name = "Custom Settings")]
      [JsonPropertyName("Custom Settings")]
      public DataMaxCustomSettingPayload CustomSettings { get; set; }

      /// <summary>
      /// Reports Unknown, so the hash string begins with "Unknown" after any text the caller
      /// already put in the builder.
      /// </summary>
      public override SampleTypes SampleType => SampleTypes.Unknown;

      /// <summary>
      /// Appends to the caller's builder rather than a new one, so whatever it already holds
      /// becomes a prefix of the returned string.
      /// </summary>
      public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
      {
         // The type name goes in before any payload field, and each helper call below adds its
         // group right after the previous one.
         stringBuilder.Append(SampleType);
         AddGeneralPayloadhash(General, stringBuilder);
         AddAutoUpdatePayloadHash(AutoUpdate, stringBuilder);
         AddBatteryPayloadHash(Battery, stringBuilder);
         AddBluetoothPayloadHash(Bluetooth, stringBuilder);
         AddGeneralNetworkPayloadHash(GeneralNetwork, stringBuilder);
         AddMediaLabelPayloadHash(MediaLabel, stringBuilder);
         AddMiscellaneousPayloadHash(Miscellaneous, stringBuilder);
         AddPrintControlPayloadHash(PrintControl, stringBuilder);
         AddSystemSettingsPayloadHash(SystemSettings, stringBuilder);
         AddWiFiPayloadHash(WiFi, stringBuilder);
         AddRs232PayloadHash(Rs232, stringBuilder);
         // The null-conditional turns a null CustomSettings into a null list, which the helper
         // then skips, so no separate null check is needed here.
         AddCustomSettingPayloadHash(CustomSettings?.KeyValue, stringBuilder);
         return stringBuilder.ToString();
      }

      #region <General>
      /// <summary>
      /// Appends fourteen fields of the General payload in the listed order; a null payload adds
      /// nothing at all.
      /// </summary>
      private void AddGeneralPayloadhash(DataMaxGeneralPayload dataMaxGeneralPayload, StringBuilder stringBuilder)
      {
         if (dataMaxGeneralPayload != null)
         {
            stringBuilder.Append(dataMaxGeneralPayload.PrinterName);
            stringBuilder.Append(dataMaxGeneralPayload.ModelNumber);
            stringBuilder.Append(dataMaxGeneralPayload.PrinterSerialNo);
            stringBuilder.Append(dataMaxGeneralPayload.DateTime);
            stringBuilder.Append(dataMaxGeneralPayload.Boot1Version);
            stringBuilder.Append(dataMaxGeneralPayload.Boot1Architecture);
            stringBuilder.Append(dataMaxGeneralPayload.Boot2Version);
            stringBuilder.Append(dataMaxGeneralPayload.Boot2Architecture);
            stringBuilder.Append(dataMaxGeneralPayload.VersionInfo);
            stringBuilder.Append(dataMaxGeneralPayload.FirmwareBuild);
            stringBuilder.Append(dataMaxGeneralPayload.WIFIMACAddress);
            stringBuilder.Append(dataMaxGeneralPayload.WIFIType);
            stringBuilder.Append(dataMaxGeneralPayload.Odometer);
            // BluetoothDeviceAddress is appended again by the Bluetooth helper, so an address set
            // in both payloads shows up twice in the string.
            stringBuilder.Append(dataMaxGeneralPayload.BluetoothDeviceAddress);
         }
      }
      #endregion

      #region < AutoUpdate >
      /// <summary>
      /// Appends fourteen fields of the auto update payload in the listed order; a null payload
      /// adds nothing.
      /// </summary>
      private void AddAutoUpdatePayloadHash(DataMaxAutoUpdatePayload dataMaxAutoUpdatePayload, StringBuilder stringBuilder)
      {
         if (dataMaxAutoUpdatePayload != null)
         {
            stringBuilder.Append(dataMaxAutoUpdatePayload.UpdateType);
            stringBuilder.Append(dataMaxAutoUpdatePayload.ConfigFilename);
            stringBuilder.Append(dataMaxAutoUpdatePayload.TFTPSerIPAddr);
            stringBuilder.Append(dataMaxAutoUpdatePayload.TFTPSerPort);
            stringBuilder.Append(dataMaxAutoUpdatePayload.BeeperEnabled);
            stringBuilder.Append(dataMaxAutoUpdatePayload.SCFileFormat);
            stringBuilder.Append(dataMaxAutoUpdatePayload.PrintStatus);
            stringBuilder.Append(dataMaxAutoUpdatePayload.FTPUserName);
            // The password field counts like any other, so a change to it alone changes the
            // resulting string.
            stringBuilder.Append(dataMaxAutoUpdatePayload.FTPPassword);
            stringBuilder.Append(dataMaxAutoUpdatePayload.FTPServer);
            stringBuilder.Append(dataMaxAutoUpdatePayload.FTPServerPort);
            stringBuilder.Append(dataMaxAutoUpdatePayload.PrintSerIPAddr);
            stringBuilder.Append(dataMaxAutoUpdatePayload.PrintSerName);
            stringBuilder.Append(dataMaxAutoUpdatePayload.PrintSerPort);
         }
      }
      #endregion

      #region < Battery >
      /// <summary>
      /// Appends nine fields of the Battery payload in the listed order; a null payload adds
      /// nothing.
      /// </summary>
      private void AddBatteryPayloadHash(DataMaxBatteryPayload dataMaxBatteryPayload, StringBuilder stringBuilder)
      {
         if (dataMaxBatteryPayload != null)
         {
            stringBuilder.Append(dataMaxBatteryPayload.StateOfCharge);
            stringBuilder.Append(dataMaxBatteryPayload.AverageCurrent);
            stringBuilder.Append(dataMaxBatteryPayload.Current);
            stringBuilder.Append(dataMaxBatteryPayload.CycleCount);
            stringBuilder.Append(dataMaxBatteryPayload.ManufactureDate);
            stringBuilder.Append(dataMaxBatteryPayload.SerialNumber);
            stringBuilder.Append(dataMaxBatteryPayload.Status);
            stringBuilder.Append(dataMaxBatteryPayload.Temperature);
            stringBuilder.Append(dataMaxBatteryPayload.Voltage);
         }
      }
      #endregion

      #region <Bluetooth>
      /// <summary>
      /// Appends ten fields of the Bluetooth payload in the listed order; a null payload adds
      /// nothing.
      /// </summary>
      private void AddBluetoothPayloadHash(DataMaxBluetoothPayload dataMaxBluetoothPayload, StringBuilder stringBuilder)
      {
         if (dataMaxBluetoothPayload != null)
         {
            stringBuilder.Append(dataMaxBluetoothPayload.DeviceName);
            stringBuilder.Append(dataMaxBluetoothPayload.Discoverable);
            stringBuilder.Append(dataMaxBluetoothPayload.Connectable);
            stringBuilder.Append(dataMaxBluetoothPayload.Bondable);
            stringBuilder.Append(dataMaxBluetoothPayload.AuthenticationReq);
            stringBuilder.Append(dataMaxBluetoothPayload.Encryption);
            stringBuilder.Append(dataMaxBluetoothPayload.Passkey);
            stringBuilder.Append(dataMaxBluetoothPayload.InactiveDisconnect);
            stringBuilder.Append(dataMaxBluetoothPayload.PowerDownTime);
            // This is the second place BluetoothDeviceAddress is appended; the first is in the
            // General helper.
            stringBuilder.Append(dataMaxBluetoothPayload.BluetoothDeviceAddress);
         }
      }
      #endregion

      #region < GeneralNetwork >
      /// <summary>
      /// Appends eleven fields of the general network payload in the listed order; a null payload
      /// adds nothing.
      /// </summary>
      private void AddGeneralNetworkPayloadHash(DataMaxGeneralNetworkPayload dataMaxGeneralNetworkPayload, StringBuilder stringBuilder)
      {
         if (dataMaxGeneralNetworkPayload != null)
         {
            stringBuilder.Append(dataMaxGeneralNetworkPayload.ActiveInterface);
            // NetworkPassword is part of the string, so changing it alone changes the result.
            stringBuilder.Append(dataMaxGeneralNetworkPayload.NetworkPassword);
            stringBuilder.Append(dataMaxGeneralNetworkPayload.SNMPEnable);
            stringBuilder.Append(dataMaxGeneralNetworkPayload.TelnetEnable);
            stringBuilder.Append(dataMaxGeneralNetworkPayload.FTPServerEnable);
            stringBuilder.Append(dataMaxGeneralNetworkPayload.HTTPServerEnable);
            stringBuilder.Append(dataMaxGeneralNetworkPayload.LPDPrintEnable);
            stringBuilder.Append(dataMaxGeneralNetworkPayload.TCPPrintEnable);
            stringBuilder.Append(dataMaxGeneralNetworkPayload.NetCenterEnable);
            stringBuilder.Append(dataMaxGeneralNetworkPayload.GratuitousARPPeriod);
            stringBuilder.Append(dataMaxGeneralNetworkPayload.WiFiOptionType);
         }
      }
      #endregion

      #region < MediaLabel >
      /// <summary>
      /// Appends thirteen fields of the media label payload in the listed order; a null payload
      /// adds nothing.
      /// </summary>
      private void AddMediaLabelPayloadHash(DataMaxMediaLabelPayload dataMaxMediaLabelPayload, StringBuilder stringBuilder)
      {
         if (dataMaxMediaLabelPayload != null)
         {
            stringBuilder.Append(dataMaxMediaLabelPayload.UnitOfMeasure);
            stringBuilder.Append(dataMaxMediaLabelPayload.PresentDistance);
            stringBuilder.Append(dataMaxMediaLabelPayload.AllowPrsentBackup);
            stringBuilder.Append(dataMaxMediaLabelPayload.LabelLength);
            stringBuilder.Append(dataMaxMediaLabelPayload.MaximumLabelLength);
            stringBuilder.Append(dataMaxMediaLabelPayload.SensorType);
            stringBuilder.Append(dataMaxMediaLabelPayload.GapAlternateMode);
            stringBuilder.Append(dataMaxMediaLabelPayload.BackAfterPrint);
            stringBuilder.Append(dataMaxMediaLabelPayload.LabelWidth);
            stringBuilder.Append(dataMaxMediaLabelPayload.PaperOutDistance);
            stringBuilder.Append(dataMaxMediaLabelPayload.TOFPrecedence);
            stringBuilder.Append(dataMaxMediaLabelPayload.CleanHeadCounter);
            stringBuilder.Append(dataMaxMediaLabelPayload.StopLocation);
         }
      }
      #endregion

      #region <Miscellaneous>
      /// <summary>
      /// Appends eighteen fields of the Miscellaneous payload in the listed order; a null payload
      /// adds nothing.
      /// </summary>
      private void AddMiscellaneousPayloadHash(DataMaxMiscellaneousPayload dataMaxMiscellaneousPayload, StringBuilder stringBuilder)
      {
         if (dataMaxMiscellaneousPayload != null)
         {
            stringBuilder.Append(dataMaxMiscellaneousPayload.PresentSensor);
            stringBuilder.Append(dataMaxMiscellaneousPayload.Cutter);
            stringBuilder.Append(dataMaxMiscellaneousPayload.ControlCodes);
            stringBuilder.Append(dataMaxMiscellaneousPayload.FeedbackCharacters);
            stringBuilder.Append(dataMaxMiscellaneousPayload.PauseMode);
            stringBuilder.Append(dataMaxMiscellaneousPayload.PeelMode);
            stringBuilder.Append(dataMaxMiscellaneousPayload.HeatCommand);
            stringBuilder.Append(dataMaxMiscellaneousPayload.SpeedCommands);
            stringBuilder.Append(dataMaxMiscellaneousPayload.TofSensingCommands);
            stringBuilder.Append(dataMaxMiscellaneousPayload.BritishPound);
            stringBuilder.Append(dataMaxMiscellaneousPayload.ControlCodesData);
            stringBuilder.Append(dataMaxMiscellaneousPayload.STX_V_SW_Settings);
            stringBuilder.Append(dataMaxMiscellaneousPayload.MaxLengthCommand);
            stringBuilder.Append(dataMaxMiscellaneousPayload.ProcessSOHData);
            stringBuilder.Append(dataMaxMiscellaneousPayload.WD);
            stringBuilder.Append(dataMaxMiscellaneousPayload.DelayRate);
            stringBuilder.Append(dataMaxMiscellaneousPayload.USBDeviceClass);
            stringBuilder.Append(dataMaxMiscellaneousPayload.DNSDisplayMode);
         }
      }
      #endregion

      #region <PrintControl>
      /// <summary>
      /// Appends thirteen fields of the print control payload in the listed order; a null payload
      /// adds nothing.
      /// </summary>
      private void AddPrintControlPayloadHash(DataMaxPrintControlPayload dataMaxPrintControlPayload, StringBuilder stringBuilder)
      {
         if (dataMaxPrintControlPayload != null)
         {
            stringBuilder.Append(dataMaxPrintControlPayload.RowOffset);
            stringBuilder.Append(dataMaxPrintControlPayload.ColumnOffset);
            stringBuilder.Append(dataMaxPrintControlPayload.Darkness);
            stringBuilder.Append(dataMaxPrintControlPayload.Heat);
            stringBuilder.Append(dataMaxPrintControlPayload.ReverseSpeed);
            stringBuilder.Append(dataMaxPrintControlPayload.FeedSpeed);
            stringBuilder.Append(dataMaxPrintControlPayload.PrintSpeed);
            stringBuilder.Append(dataMaxPrintControlPayload.SlewSpeed);
            stringBuilder.Append(dataMaxPrintControlPayload.BackupDelay);
            stringBuilder.Append(dataMaxPrintControlPayload.ColumnAdjust);
            stringBuilder.Append(dataMaxPrintControlPayload.PresentAdjust);
            stringBuilder.Append(dataMaxPrintControlPayload.RowAdjust);
            stringBuilder.Append(dataMaxPrintControlPayload.Contrast);
         }
      }
      #endregion

      #region <SystemSettings>
      /// <summary>
      /// Appends thirty-five fields of the system settings payload in the listed order, the longest
      /// run after WiFi; a null payload adds nothing.
      /// </summary>
      private void AddSystemSettingsPayloadHash(DataMaxSystemSettingsPayload dataMaxSystemSettingsPayload, StringBuilder stringBuilder)
      {
         if (dataMaxSystemSettingsPayload != null)
         {
            stringBuilder.Append(dataMaxSystemSettingsPayload.EscSequences);
            stringBuilder.Append(dataMaxSystemSettingsPayload.SingleByteSymbols);
            stringBuilder.Append(dataMaxSystemSettingsPayload.DoubleByteSymbols);
            stringBuilder.Append(dataMaxSystemSettingsPayload.FormatAttributes);
            stringBuilder.Append(dataMaxSystemSettingsPayload.SopEmulation);
            stringBuilder.Append(dataMaxSystemSettingsPayload.DefaultModule);
            stringBuilder.Append(dataMaxSystemSettingsPayload.ImagingMode);
            stringBuilder.Append(dataMaxSystemSettingsPayload.DpiEmulation);
            stringBuilder.Append(dataMaxSystemSettingsPayload.HostTimeout);
            stringBuilder.Append(dataMaxSystemSettingsPayload.MenuLanguage);
            stringBuilder.Append(dataMaxSystemSettingsPayload.ScaleableFontCache);
            stringBuilder.Append(dataMaxSystemSettingsPayload.FaultHandlingLevel);
            stringBuilder.Append(dataMaxSystemSettingsPayload.FaultHandlingRetryCount);
            stringBuilder.Append(dataMaxSystemSettingsPayload.FaultHandlingVoidDistance);
            stringBuilder.Append(dataMaxSystemSettingsPayload.FaultHandlingRetract);
            stringBuilder.Append(dataMaxSystemSettingsPayload.ColumnEmulation);
            stringBuilder.Append(dataMaxSystemSettingsPayload.RowEmulation);
            stringBuilder.Append(dataMaxSystemSettingsPayload.SymbolSetCommand);
            stringBuilder.Append(dataMaxSystemSettingsPayload.FontEmulation);
            stringBuilder.Append(dataMaxSystemSettingsPayload.InputMode);
            stringBuilder.Append(dataMaxSystemSettingsPayload.RetractDelay);
            stringBuilder.Append(dataMaxSystemSettingsPayload.LabelRotation);
            stringBuilder.Append(dataMaxSystemSettingsPayload.LabelStore);
            stringBuilder.Append(dataMaxSystemSettingsPayload.Buzzer);
            stringBuilder.Append(dataMaxSystemSettingsPayload.MenuMode);
            stringBuilder.Append(dataMaxSystemSettingsPayload.SYSSleepTime);
            stringBuilder.Append(dataMaxSystemSettingsPayload.SYSPowerDownTime);
            stringBuilder.Append(dataMaxSystemSettingsPayload.RFPowerDownTime);
            stringBuilder.Append(dataMaxSystemSettingsPayload.BacklightMode);
            stringBuilder.Append(dataMaxSystemSettingsPayload.BackltAutoOnTimer);
            stringBuilder.Append(dataMaxSystemSettingsPayload.UserLabelMode);
            stringBuilder.Append(dataMaxSystemSettingsPayload.StartupScript);
            stringBuilder.Append(dataMaxSystemSettingsPayload.RunOnceScript);
            stringBuilder.Append(dataMaxSystemSettingsPayload.StartupConfig);
            stringBuilder.Append(dataMaxSystemSettingsPayload.TopLevelMenu);
         }
      }
      #endregion

      #region <Wifi>
      /// <summary>
      /// Appends forty-nine fields of the WiFi payload in the listed order; a null payload adds
      /// nothing, and any field moved within this list changes the string for the same settings.
      /// </summary>
      private void AddWiFiPayloadHash(DataMaxWiFiPayload dataMaxWiFiPayload, StringBuilder stringBuilder)
      {
         if (dataMaxWiFiPayload != null)
         {
            stringBuilder.Append(dataMaxWiFiPayload.EnableStaticDNS);
            stringBuilder.Append(dataMaxWiFiPayload.PreferredDNSServer);
            stringBuilder.Append(dataMaxWiFiPayload.SecondaryDNSServer);
            stringBuilder.Append(dataMaxWiFiPayload.DNSSuffix);
            stringBuilder.Append(dataMaxWiFiPayload.InActiveTimeout);
            stringBuilder.Append(dataMaxWiFiPayload.IpAddressMethod);
            stringBuilder.Append(dataMaxWiFiPayload.PrinterDNSName);
            stringBuilder.Append(dataMaxWiFiPayload.RegisterToDNS);
            stringBuilder.Append(dataMaxWiFiPayload.UseDNSSuffix);
            stringBuilder.Append(dataMaxWiFiPayload.UDPPort);
            stringBuilder.Append(dataMaxWiFiPayload.TCPPort);
            stringBuilder.Append(dataMaxWiFiPayload.StatusReport);
            stringBuilder.Append(dataMaxWiFiPayload.DHCPUserClassOption);
            stringBuilder.Append(dataMaxWiFiPayload.StaticIPAddress);
            stringBuilder.Append(dataMaxWiFiPayload.StaticSubnetMask);
            stringBuilder.Append(dataMaxWiFiPayload.StaticGateway);
            stringBuilder.Append(dataMaxWiFiPayload.LPDPort);
            stringBuilder.Append(dataMaxWiFiPayload.LPDEnable);
            stringBuilder.Append(dataMaxWiFiPayload.NetworkType);
            stringBuilder.Append(dataMaxWiFiPayload.ESSID);
            stringBuilder.Append(dataMaxWiFiPayload.NetworkAuthenType);
            stringBuilder.Append(dataMaxWiFiPayload.EAPType);
            stringBuilder.Append(dataMaxWiFiPayload.Phase2Method);
            stringBuilder.Append(dataMaxWiFiPayload.UserName);
            // Password, PassPhrase and the four WEP keys below all count, so a change to any one
            // of them changes the result.
            stringBuilder.Append(dataMaxWiFiPayload.Password);
            stringBuilder.Append(dataMaxWiFiPayload.PassPhrase);
            stringBuilder.Append(dataMaxWiFiPayload.WEPDataEncryption);
            stringBuilder.Append(dataMaxWiFiPayload.WEP_AP_Authen);
            stringBuilder.Append(dataMaxWiFiPayload.WEP_SelectedKey);
            stringBuilder.Append(dataMaxWiFiPayload.WEPKey1);
            stringBuilder.Append(dataMaxWiFiPayload.WEPKey2);
            stringBuilder.Append(dataMaxWiFiPayload.WEPKey3);
            stringBuilder.Append(dataMaxWiFiPayload.WEPKey4);
            stringBuilder.Append(dataMaxWiFiPayload.SignalIndicator);
            stringBuilder.Append(dataMaxWiFiPayload.PowerSavingMode);
            stringBuilder.Append(dataMaxWiFiPayload.GroupCipher);
            stringBuilder.Append(dataMaxWiFiPayload.RegulatoryDomain);
            stringBuilder.Append(dataMaxWiFiPayload.RadioPhysicalMode);
            stringBuilder.Append(dataMaxWiFiPayload.MinimumDwellTime);
            stringBuilder.Append(dataMaxWiFiPayload.MaximumDwellTime);
            stringBuilder.Append(dataMaxWiFiPayload.ScanChannelSelection);
            stringBuilder.Append(dataMaxWiFiPayload.HexadecimalPassPhase);
            stringBuilder.Append(dataMaxWiFiPayload.UseHexadecimalPass);
            stringBuilder.Append(dataMaxWiFiPayload.WIFITestingMode);
            stringBuilder.Append(dataMaxWiFiPayload.UseClientCertificate);
            stringBuilder.Append(dataMaxWiFiPayload.ActiveIPAddress);
            stringBuilder.Append(dataMaxWiFiPayload.ActiveSubnetMask);
            stringBuilder.Append(dataMaxWiFiPayload.ActiveGateway);
            stringBuilder.Append(dataMaxWiFiPayload.SSL_Port);
         }
      }
      #endregion

      #region <RS232>
      /// <summary>
      /// Appends five fields of the RS232 payload in the listed order; a null payload adds nothing.
      /// </summary>
      private void AddRs232PayloadHash(DataMaxRS232Payload dataMaxRS232Payload, StringBuilder stringBuilder)
      {
         if (dataMaxRS232Payload != null)
         {
            stringBuilder.Append(dataMaxRS232Payload.BaudRate);
            stringBuilder.Append(dataMaxRS232Payload.Protocol);
            stringBuilder.Append(dataMaxRS232Payload.Parity);
            stringBuilder.Append(dataMaxRS232Payload.DataBits);
            stringBuilder.Append(dataMaxRS232Payload.StopBits);
         }
      }
      #endregion

      #region <CustomSetting>
      /// <summary>
      /// Walks the pairs in list order, appending each Key and then its Value with no separator;
      /// for example, pairs ("a", "1") then ("b", "2") add "a1b2". A null or empty list adds
      /// nothing, and the same pairs in another order give a different string.
      /// </summary>
      private void AddCustomSettingPayloadHash(List<CustomKeyValuePair> keyValue, StringBuilder stringBuilder)
      {
         if (keyValue != null)
         {
            foreach (var item in keyValue)
            {
               stringBuilder.Append(item.Key);
               stringBuilder.Append(item.Value);
            }
         }
      }
      #endregion
   }

}

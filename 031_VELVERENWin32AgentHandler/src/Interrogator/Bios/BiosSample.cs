/*
 * Builds the BIOS sample message. The injected IBiosData first fills itself from WMI queries, then
 * its properties are appended one by one to a byte list, which Utility.AddHeaderToSample wraps
 * with the BIOS sample header. Warranty data gets a second try: if the first query leaves no end
 * date, the data is refreshed and that one query runs again before anything is appended. Two
 * asynchronous reads on the same data object run last and add their results at the end. An
 * exception anywhere drops the whole sample, so the method returns a message holding an empty byte
 * array instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.AgentHandler.Common;
using VELVEREN.Win32.Utilities.Extensions;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Bios
{
    /// <inheritdoc cref="IBiosSample" />
    public class BiosSample : IBiosSample
    {
        private readonly ILogger<BiosSample> logger;

        /// <summary>
        /// Only stores its arguments; no query runs until PrepareSamplesAsync is called.
        /// </summary>
        public BiosSample(IBiosData biosData, ILogger<BiosSample> logger)
        {
            BiosData = biosData;
            this.logger = logger;
        }

        ///<inheritdoc/>
        public IBiosData BiosData { get; set; }

        public object SampleObject { get; set; }

        ///<inheritdoc/>
        public async Task<SampleMessageEntity> PrepareSamplesAsync()
        {
            // Bytes build up here in call order, so the order of the appends below fixes the
            // layout of the sample; inserting, removing or moving one append shifts every field
            // after it.
            var biosSample = new List<byte>();
            // Read once, so every step below works on the same IBiosData instance even if the
            // settable BiosData property is reassigned while the method awaits.
            var data = BiosData;
            var sampleMessage = new SampleMessageEntity();
            try
            {
                logger.LogDebug("Retrieving Dell BIOS information.");

                // Fills the general WMI values before the class-specific queries below add to the
                // same object.
                data.GetUniversalWMIValues();

                // Use generic methods to retrieve data.
                data.GetBiosValuesViaWmi("SELECT * FROM DCIM_BIOSElement");
                data.GetBiosValuesViaWmi("SELECT * FROM DCIM_BIOSEnumeration");
                data.GetBiosValuesViaWmi("SELECT * FROM DCIM_Chassis");
                data.GetBiosValuesViaWmi("SELECT * FROM DCIM_AssetWarrantyInformation");

                // if there isn't a warranty end date, refresh the warranty data and retry getting the WMI values
                if (data.WarrantyEndDate == null)
                {
                    // The refresh comes before the query, so only the warranty class is queried a
                    // second time, and with refreshed data.
                    data.RefreshWarrantyData();
                    data.GetBiosValuesViaWmi("SELECT * FROM DCIM_AssetWarrantyInformation");
                }

                // Bios Miscellaneous
                biosSample.AddSampleRangeHasValue(data.TpmEnabled);
                biosSample.AddSampleRangeHasValue(data.CpuVirtualization);
                biosSample.AddSampleRangeHasValue(data.TrustedExecution);
                biosSample.AddSampleRangeHasValue(data.VirtualizationIO);
                biosSample.AddSampleRange(data.BatteryDesignCapacity);
                biosSample.AddSampleRange(data.BatteryFullChargeCapacity);
                biosSample.AddSampleRange(data.BiosVersion);

                // Bios Configuration
                biosSample.AddSampleRangeHasValue(data.BootMode);
                biosSample.AddSampleRangeHasValue(data.SecureBoot);
                biosSample.AddSampleRangeHasValue(data.LegacyOptionRoms);
                biosSample.AddSampleRangeHasValue(data.UsbBootSupport);

                //Bios Wireless Switches
                biosSample.AddSampleRangeHasValue(data.WirelessLan);
                biosSample.AddSampleRangeHasValue(data.CellularRadio);
                biosSample.AddSampleRangeHasValue(data.Bluetooth);
                biosSample.AddSampleRangeHasValue(data.Gps);

                biosSample.AddSampleRangeHasValue(data.SmartReporting);
                biosSample.AddSampleRangeHasValue(data.PrimaryBatteryCharge);
                biosSample.AddSampleRangeHasValue(data.PrimaryBatteryCustomChargeStartLimit);
                biosSample.AddSampleRangeHasValue(data.PrimaryBatteryCustomChargeStopLimit);
                biosSample.AddSampleRangeHasValue(data.PeakShift);
                biosSample.AddSampleRangeHasValue(data.MondayPeakShiftStart);
                biosSample.AddSampleRangeHasValue(data.MondayPeakShiftEnd);
                biosSample.AddSampleRangeHasValue(data.MondayPeakShiftChargeStart);
                biosSample.AddSampleRangeHasValue(data.TuesdayPeakShiftStart);
                biosSample.AddSampleRangeHasValue(data.TuesdayPeakShiftEnd);
                biosSample.AddSampleRangeHasValue(data.TuesdayPeakShiftChargeStart);
                biosSample.AddSampleRangeHasValue(data.WednesdayPeakShiftStart);
                biosSample.AddSampleRangeHasValue(data.WednesdayPeakShiftEnd);
                biosSample.AddSampleRangeHasValue(data.WednesdayPeakShiftChargeStart);
                biosSample.AddSampleRangeHasValue(data.ThursdayPeakShiftStart);
                biosSample.AddSampleRangeHasValue(data.ThursdayPeakShiftEnd);
                biosSample.AddSampleRangeHasValue(data.ThursdayPeakShiftChargeStart);
                biosSample.AddSampleRangeHasValue(data.FridayPeakShiftStart);
                biosSample.AddSampleRangeHasValue(data.FridayPeakShiftEnd);
                biosSample.AddSampleRangeHasValue(data.FridayPeakShiftChargeStart);
                biosSample.AddSampleRangeHasValue(data.SaturdayPeakShiftStart);
                biosSample.AddSampleRangeHasValue(data.SaturdayPeakShiftEnd);
                biosSample.AddSampleRangeHasValue(data.SaturdayPeakShiftChargeStart);
                biosSample.AddSampleRangeHasValue(data.SundayPeakShiftStart);
                biosSample.AddSampleRangeHasValue(data.SundayPeakShiftEnd);
                biosSample.AddSampleRangeHasValue(data.SundayPeakShiftChargeStart);
                biosSample.AddSampleRangeHasValue(data.PeakShiftBatteryThreshold);

                //Bios System Info
                biosSample.AddSampleRangeBytesFromString(data.Manufacturer);
                biosSample.AddSampleRangeBytesFromString(data.Model);
                biosSample.AddSampleRangeBytesFromString(data.AssetTag);
                biosSample.AddSampleRangeHasValue(data.ManufactureDate);
                biosSample.AddSampleRangeHasValue(data.FirstPowerOnDate);
                biosSample.AddSampleRangeHasValue(data.WarrantyEndDate);
                biosSample.AddSampleRangeBytesFromString(data.BatteryHealthStatus);

                // Written after all WMI-backed values are appended and before the two asynchronous
                // reads below run.
                logger.LogDebug("{DebugString}", data.GetDebugString());

                // Rapid setting collection through CCTK
                biosSample.AddSampleRangeHasValue(await data.ReadCustomValuesAsync());
                // The two reads are awaited one after the other, so this check starts only when
                // the custom-value read has finished, and its result is the last field before the
                // header.
                biosSample.AddSampleRangeHasValue(await data.CheckConfigurationPackagesAsync());

                // The header is added only once every field has been appended, so a failure above
                // never yields a partly built sample.
                sampleMessage.SampleMessage = Utility.AddHeaderToSample(biosSample, InterrogatorEnumerations.BiosSample);
            }
            catch (Exception exception)
            {
                // Callers get an empty byte array rather than null or a partial sample, and the
                // exception is logged, not rethrown.
                sampleMessage.SampleMessage = Array.Empty<byte>();
                logger.LogError(exception, "Error while preparing the Dell BIOS Sample.");
            }

            return sampleMessage;
        }
    }
}

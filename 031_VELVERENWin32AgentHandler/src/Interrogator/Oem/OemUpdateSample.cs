/*
 * Builds an OEM update sample by reading the update tool's activity log entries and packing them
 * into a byte message with a header. PrepareSamplesAsync asks IDcuHelper for the tool's version
 * and install path, derives the log path and reads entries through IDcuActivityLogReader. It
 * stores the path and the entries in ActivityLogFilePath and OemUpdateData before packing. A
 * cutoff taken from the scheduler's last-sent times drops older Error entries. Every early exit
 * and every caught failure yields an empty SampleMessage rather than a null one.
 */
using VELVEREN.Win32.AgentHandler.Common;
using VELVEREN.Win32.Utilities.Extensions;
using Core.Business;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

#nullable enable
namespace VELVEREN.Win32.AgentHandler.Interrogator.Oem
{
    public class OemUpdateSample : IOemUpdateSample
    {
        /// <summary>
        /// Set on each PrepareSamplesAsync run that finds an install path.
        /// </summary>
        public string? ActivityLogFilePath { get; set; }
        /// <summary>
        /// Holds every entry read from the log, including Error entries later skipped by the
        /// cutoff; null or empty when nothing was read.
        /// </summary>
        public IList<OemUpdateData>? OemUpdateData { get; private set; }

        private readonly ILogger<OemUpdateSample> logger;

        private IDcuActivityLogReader DcuActivityLog { get; }
        private IDcuHelper DcuHelper { get; }
        private IScheduleSampleBusiness SchedulerDBreference { get; }

        public OemUpdateSample(IDcuActivityLogReader dcuActivityLog, IDcuHelper dcuHelper, IScheduleSampleBusiness schedulerDBreference, ILogger<OemUpdateSample> logger)
        {
            DcuActivityLog = dcuActivityLog;
            DcuHelper = dcuHelper;
            SchedulerDBreference = schedulerDBreference;
            this.logger = logger;
        }

        public object? SampleObject { get; set; }

        public async Task<Agent.Entity.Sample.SampleMessageEntity> PrepareSamplesAsync()
        {
            Agent.Entity.Sample.SampleMessageEntity sampleMessage = new();
            var dcuVersion = DcuHelper.GetVersionOfDcu();
            var dcuExe = DcuHelper.GetInstallPathOfDcu();
            // Without an install path no log path can be derived, so the sample is skipped.
            if (string.IsNullOrWhiteSpace(dcuExe))
            {
                logger.LogDebug("{DellCommandUpdateProductName} Application is not found on the device. Skipping OemUpdate Sample.", "Dell Command | Update");
                sampleMessage.SampleMessage = Array.Empty<byte>();
                return sampleMessage;
            }
            ActivityLogFilePath = DcuHelper.GetDcuActivityLogFilePath(dcuVersion, dcuExe);
            logger.LogDebug("ActivityLogFilePath: {ActivityLogFilePath}", ActivityLogFilePath);
            var samples = DcuActivityLog.ReadActivityLog(ActivityLogFilePath);
            OemUpdateData = samples;
            if (samples == null || samples.Count == 0)
            {
                logger.LogDebug("No oem update samples to send");
                sampleMessage.SampleMessage = Array.Empty<byte>();
                return sampleMessage;
            }
            try
            {
                var oemUpdateModel = await SchedulerDBreference.GetLastSampleSentTimeAsync(Agent.Entity.SampleType.OemUpdate.ToString());
                // Convert.ToDateTime returns DateTime.MinValue for a null value, so with no stored
                // record the cutoff excludes nothing.
                var oemSentTime = Convert.ToDateTime(oemUpdateModel?.LastSentTime);
                var oemCommandSent = await SchedulerDBreference.GetLastSampleSentTimeAsync(Agent.Entity.SampleType.OemCommand.ToString());
                var commandSentTime = Convert.ToDateTime(oemCommandSent?.LastSentTime);
                // The later of the two sent times is the cutoff, so an entry already covered by
                // either sample type is not resent.
                var sentTime = oemSentTime > commandSentTime ? oemSentTime : commandSentTime;
                logger.LogDebug("Retrieving OemUpdate Sample information.");
                List<byte> samplebuffer = new();

                foreach (OemUpdateData oemUpdateSample in samples)
                {
                    // Only Error entries with an installed date before the cutoff are skipped;
                    // entries of other types, and Error entries without a date, are always sent.
                    if (oemUpdateSample.Type == "Error")
                    {
                        if (oemUpdateSample.InstalledDate != null && oemUpdateSample.InstalledDate.Value < sentTime)
                        {
                            continue;
                        }
                    }
                    // Fifteen fields are written per entry in a fixed order. Strings are UTF-8 and
                    // dates are the 8-byte DateTime.ToBinary form, so reordering these calls
                    // changes the byte layout of the sample.
                    samplebuffer.AddSampleRangeHasValue(GetStringBytes(oemUpdateSample.Level), true);
                    samplebuffer.AddSampleRangeHasValue(GetDateTimeBytes(oemUpdateSample.InstalledDate), false);
                    samplebuffer.AddSampleRangeHasValue(GetStringBytes(oemUpdateSample.Message), true);
                    samplebuffer.AddSampleRangeHasValue(GetStringBytes(oemUpdateSample.Type), true);
                    samplebuffer.AddSampleRangeHasValue(GetStringBytes(oemUpdateSample.Process), true);
                    samplebuffer.AddSampleRangeHasValue(GetStringBytes(oemUpdateSample.ReleaseID), true);
                    samplebuffer.AddSampleRangeHasValue(GetStringBytes(oemUpdateSample.Name), true);
                    samplebuffer.AddSampleRangeHasValue(GetStringBytes(oemUpdateSample.Version), true);
                    samplebuffer.AddSampleRangeHasValue(GetStringBytes(oemUpdateSample.Criticality), true);
                    samplebuffer.AddSampleRangeHasValue(GetDateTimeBytes(oemUpdateSample.UpdateDate), false);
                    samplebuffer.AddSampleRangeHasValue(GetStringBytes(oemUpdateSample.UpdateType), true);
                    samplebuffer.AddSampleRangeHasValue(GetStringBytes(oemUpdateSample.Category), true);
                    samplebuffer.AddSampleRangeHasValue(GetStringBytes(oemUpdateSample.Framework), true);
                    samplebuffer.AddSampleRangeHasValue(GetStringBytes(oemUpdateSample.Reboot), true);
                    samplebuffer.AddSampleRangeHasValue(GetStringBytes(oemUpdateSample.Status), true);
                }
                // The header tags the buffer as InterrogatorEnumerations.OemSample.
                sampleMessage.SampleMessage = Utility.AddHeaderToSample(samplebuffer, InterrogatorEnumerations.OemSample);
            }
            catch (Exception ex)
            {
                // Any failure discards the partly filled buffer.
                sampleMessage.SampleMessage = Array.Empty<byte>();
                logger.LogError(ex, nameof(PrepareSamplesAsync));
            }
            return sampleMessage;
        }

        /// <summary>
        /// Encoding.UTF8.GetBytes throws on a null string, so a null string field fails the whole
        /// sample through the catch in PrepareSamplesAsync.
        /// </summary>
        private static byte[] GetStringBytes(string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }

        /// <summary>
        /// A null date yields null instead of bytes, and that null is passed on to
        /// AddSampleRangeHasValue.
        /// </summary>
        private static byte[]? GetDateTimeBytes(DateTime? dateTime)
        {
            return dateTime == null ? null : BitConverter.GetBytes(dateTime.Value.ToBinary());
        }
    }
}

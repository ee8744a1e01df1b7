/*
 * Decides when download progress is reported: on a new multiple-of-five percent, or after the
 * configured interval since the last report.
 */
using System;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Logging;
using EvviNo.Hub.SfdAgent.Schemas;
using System.Security.Cryptography;
using System.Text.Json;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    internal static class DownloadProgressUtils
    {
        public static bool IsDownloadProgressReportNeeded(int currentPercent, (int Percentage, DateTime DateTime) lastReported)
        {
            // Example: last 40, current 45 reports; current 47 waits for the interval.
            return (currentPercent != lastReported.Percentage && currentPercent % 5 == 0) ||
                   DateTime.Now - lastReported.DateTime > SfdConstants.Deployment.DownloadProgressTimespanLogInterval;
        }
    }
}

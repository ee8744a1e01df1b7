/*
 * Chooses an icon glyph for a scheduled application tile: PendingReboot, parsed by name from the
 * value's string form, gets PendingRebootGlyph, and every other value, including null or
 * unparsable input, gets ScheduledGlyph.
 */
using Microsoft.UI.Xaml.Data;
using System;
using EvviNo.IntelligentHub.Storage.Contract.Enums;

namespace EvviNo.IntelligentHub.App.WinUI.Convertors
{
    internal class StatusToScheduleGlyphConverter : IValueConverter
    {
        private const string PendingRebootGlyph = "\uE777";
        private const string ScheduledGlyph = "\uEC92";

        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // The parse is case-sensitive, so a lowercase status name takes the default glyph.
            if (Enum.TryParse<ApplicationInstallStatus>(value?.ToString(), out var applicationInstallStatus) &&
                applicationInstallStatus == ApplicationInstallStatus.PendingReboot)
            {
                return PendingRebootGlyph;
            }
            return ScheduledGlyph;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            throw new NotImplementedException();
        }
    }
}

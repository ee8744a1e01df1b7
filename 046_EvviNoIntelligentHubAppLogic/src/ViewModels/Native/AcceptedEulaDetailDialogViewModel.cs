/*
 * Holds the accepted EULA and device name shown in a detail dialog, and derives two display
 * strings from the EULA's AcceptedAt text: a title with a long date appended and a short numeric
 * date. SetEulaContent is the only way to fill both values because their setters are private.
 * FormattedTitle and FormattedDate have no backing fields and are computed on every read, so
 * SetEulaContent raises their change notifications itself. Both parse with the invariant culture,
 * trying DateTime first and DateTimeOffset second.
 */
using Microsoft.Toolkit.Mvvm.ComponentModel;
using System;
using System.Globalization;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

public class AcceptedEulaDetailDialogViewModel : ObservableObject, IAcceptedEulaDetailDialogViewModel
{
    /// <summary>
    /// Formatting with the invariant culture keeps English month names whatever the user's locale
    /// is.
    /// </summary>
    private const string TitleDateFormat = "MMMM d, yyyy"; // e.g. September 11, 2025

    private readonly IUIDispatcher uiDispatcher;

    public AcceptedEulaDetailDialogViewModel(IUIDispatcher uiDispatcher)
    {
        this.uiDispatcher = uiDispatcher;
    }

    private EnrollmentEulaContent eulaContent;

    public EnrollmentEulaContent EulaContent
    {
        get => eulaContent;
        // Assignment and its change notification go through uiDispatcher.SafeAction, like every
        // setter in this class.
        private set
        {
            uiDispatcher.SafeAction(() =>
            {
                SetProperty(ref eulaContent, value);
            });
        }
    }

    private string deviceFriendlyName;
    public string DeviceFriendlyName
    {
        get => deviceFriendlyName;
        private set
        {
            uiDispatcher.SafeAction(() =>
            {
                SetProperty(ref deviceFriendlyName, value);
            });
        }
    }

    /// <summary>
    /// Sets the header title and the renderer content.
    /// </summary>
    public void SetEulaContent(EnrollmentEulaContent eulaContent, string deviceFriendlyName)
    {
        this.EulaContent = eulaContent;
        this.DeviceFriendlyName = deviceFriendlyName;
        // The derived properties depend on EulaContent, so bindings only refresh them when they
        // are raised here.
        OnPropertyChanged(nameof(FormattedTitle));
        OnPropertyChanged(nameof(FormattedDate));
    }

    public string FormattedTitle
    {
        get
        {
            // A null EulaContent or null Title gives an empty base, so the property never returns
            // null.
            var baseTitle = EulaContent?.Title ?? string.Empty;
            var acceptedAtRaw = EulaContent?.AcceptedAt;

            if (string.IsNullOrWhiteSpace(acceptedAtRaw))
            {
                return baseTitle; // nothing to append -> exactly as provided
            }

            // With DateTimeStyles.None, a string that carries an offset is converted to local
            // time, so the calendar day shown can differ from the day written.
            if (DateTime.TryParse(acceptedAtRaw, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt))
            {
                // A blank title yields only the date, which avoids a leading space; otherwise the
                // result is the title, one space, then the long date.
                return string.IsNullOrWhiteSpace(baseTitle)
                    ? dt.ToString(TitleDateFormat, CultureInfo.InvariantCulture)
                    : $"{baseTitle} {dt.ToString(TitleDateFormat, CultureInfo.InvariantCulture)}";
            }

            // Reached only when DateTime parsing fails; dto.DateTime drops the offset and keeps
            // the clock time as written.
            if (DateTimeOffset.TryParse(acceptedAtRaw, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dto))
            {
                var clockTime = dto.DateTime;
                return string.IsNullOrWhiteSpace(baseTitle)
                    ? clockTime.ToString(TitleDateFormat, CultureInfo.InvariantCulture)
                    : $"{baseTitle} {clockTime.ToString(TitleDateFormat, CultureInfo.InvariantCulture)}";
            }

            // An unparseable timestamp leaves the title without a date rather than failing.
            return baseTitle;
        }
    }

    // Returns the accepted timestamp formatted as MM/dd/yyyy.
    // If parsing fails an empty string is returned.
    public string FormattedDate
    {
        get
        {
            var acceptedAtRaw = EulaContent?.AcceptedAt;

            if (string.IsNullOrWhiteSpace(acceptedAtRaw))
            {
                return string.Empty;
            }

            if (DateTime.TryParse(acceptedAtRaw, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt))
            {
                // The slash is the invariant culture's date separator, so a timestamp on the ninth
                // day of the third month renders as 03/09 followed by the four-digit year.
                return dt.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            }

            if (DateTimeOffset.TryParse(acceptedAtRaw, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dto))
            {
                return dto.DateTime.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture);
            }

            return string.Empty;
        }
    }
}

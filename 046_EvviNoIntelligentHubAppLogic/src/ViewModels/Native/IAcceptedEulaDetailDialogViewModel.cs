using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

/// <inheritdoc />
public interface IAcceptedEulaDetailDialogViewModel
{
    /// <summary>
    ///     Gets the Eula.
    /// </summary>
    EnrollmentEulaContent EulaContent { get; }

    /// <summary>
    ///     Gets the device friendly name.
    /// </summary>
    string DeviceFriendlyName { get; }

    /// <summary>
    ///     Gets the formatted Title. For example, EULA for This_PC.
    /// </summary>
    string FormattedTitle { get; }

    /// <summary>
    ///     Gets the formatted date. For example, Sep 20, 2023.
    /// </summary>
    string FormattedDate { get; }

    /// <summary>
    ///     This method allows that the EULA and the specified device may be passed in from the caller.
    /// </summary>
    /// <param name="eulaContent">EULA Content object to be set.</param>
    /// <param name="deviceFriendlyName">The device friendly name to be set.</param>
    void SetEulaContent(EnrollmentEulaContent eulaContent, string deviceFriendlyName);
}

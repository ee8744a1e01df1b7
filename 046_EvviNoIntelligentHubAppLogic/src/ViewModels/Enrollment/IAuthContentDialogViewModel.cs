namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;

/// <summary>
/// Defines the behavior associated with the QRCode Auth Dialog View Model.
/// </summary>
public interface IAuthContentDialogViewModel
{
    /// <summary>
    /// Gets a value indicating whether the Submit button should be active or not.
    /// This depends on whether every data is filled with valid values.
    /// </summary>
    bool EnableSubmit { get; }
}

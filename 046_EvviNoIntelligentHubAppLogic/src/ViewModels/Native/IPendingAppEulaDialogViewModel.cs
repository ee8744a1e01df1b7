using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native;

/// <inheritdoc />
public interface IPendingAppEulaDialogViewModel
{
    /// <summary>
    ///     Gets the AppEulaInfo.
    /// </summary>
    AppEulaInfo AppEulaInfo { get; }

    /// <summary>
    /// Add pending eula.
    /// </summary>
    /// <param name="appEulaInfo">Eula info.</param>
    void AddPendingAppEula(AppEulaInfo appEulaInfo);
}

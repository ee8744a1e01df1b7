using System;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    /// <summary>
    /// Image view model for branding. It is disposable.
    /// </summary>
    public interface IHubImageControlViewModel : IDisposable
    {
        /// <summary>
        /// Gets if the brand logo which is downloaded is available.
        /// </summary>
        bool IsBrandingLogoAvailable { get; }
    }
}

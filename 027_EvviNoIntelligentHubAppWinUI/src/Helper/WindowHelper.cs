using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;

namespace EvviNo.IntelligentHub.App.WinUI.Helper
{
    /// <summary>
    /// Size limits of the app's windows.
    /// </summary>
    internal static class WindowHelper
    {
        /// <summary>
        /// Below this size the navigation pane and a page no longer fit side by side.
        /// </summary>
        private const int MinimumWidth = 500;

        private const int MinimumHeight = 500;

        /// <summary>
        /// Keeps the window from being resized below the minimum; a window whose presenter is
        /// not overlapped (full screen) is left as it is.
        /// </summary>
        public static void RegisterWindowMinMax(Window window)
        {
            if (window.AppWindow.Presenter is OverlappedPresenter presenter)
            {
                presenter.PreferredMinimumWidth = MinimumWidth;
                presenter.PreferredMinimumHeight = MinimumHeight;
            }
        }
    }
}

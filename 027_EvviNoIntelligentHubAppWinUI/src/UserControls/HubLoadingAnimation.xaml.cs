/*
 * Shows one of two loading animations, chosen in the constructor by whether the current theme is
 * dark: the light variant is collapsed in a dark theme, and the dark variant is collapsed
 * otherwise.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.Utils;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class HubLoadingAnimation : UserControl
    {
        public HubLoadingAnimation()
        {
            // InitializeComponent has to run first so that both named animation elements exist
            // before their Visibility is set.
            InitializeComponent();

            bool currentTheme = global::EvviNo.IntelligentHub.App.Logic.Utils.Helper.IsCurrentThemeDark();
            hubLoadingAnimationLight.Visibility = currentTheme ? Visibility.Collapsed : Visibility.Visible;
            hubLoadingAnimationDark.Visibility = currentTheme ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}

/*
 * A user control that exposes two boolean dependency properties, both false until set, and a fixed
 * list of seven integers; the constructor only loads its XAML layout.
 */
using CommunityToolkit.WinUI.Collections;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using System.Collections.Generic;
using System.Numerics;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class PagePreview : UserControl
    {
        /// <summary>
        /// Registering the flag as a dependency property lets bindings and styles set it, and the
        /// metadata default means it reads false until a caller sets it.
        /// </summary>
        public static readonly DependencyProperty ShowCustomizationPillsProperty =
            DependencyProperty.Register(nameof(ShowCustomizationPills), typeof(bool), typeof(PagePreview), new PropertyMetadata(false));
        public bool ShowCustomizationPills
        {
            get => (bool)GetValue(ShowCustomizationPillsProperty);
            set => SetValue(ShowCustomizationPillsProperty, value);
        }

        public static readonly DependencyProperty ShowPromoTilesProperty =
            DependencyProperty.Register(nameof(ShowPromoTiles), typeof(bool), typeof(PagePreview), new PropertyMetadata(false));
        public bool ShowPromoTiles
        {
            get => (bool)GetValue(ShowPromoTilesProperty);
            set => SetValue(ShowPromoTilesProperty, value);
        }

        /// <summary>
        /// Get-only, so the same list instance stays for the control's lifetime; a plain List
        /// raises no change notifications.
        /// </summary>
        public List<int> PreviewAppTileItems { get; } = new List<int> { 1, 2, 3, 4, 5, 6, 7 };

        public PagePreview()
        {
            // Builds the control's element tree from its XAML before anything can use it.
            this.InitializeComponent();
        }
    }
}

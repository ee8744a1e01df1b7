/*
 * Code-behind for a user control whose constructor only loads its XAML layout; it declares no
 * properties, events or handlers of its own.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.System;
using EvviNo.IntelligentHub.App.Logic;
using Colors = global::Microsoft.UI.Colors;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class DueDateControl : UserControl
    {
        public DueDateControl()
        {
            // InitializeComponent builds the element tree from the paired XAML and assigns any
            // named elements.
            this.InitializeComponent();
        }
    }
}

/*
 * The constructor only builds the control's XAML-defined visual tree through InitializeComponent
 * and adds no other behavior.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class NotificationsPreview : UserControl
    {
        public NotificationsPreview()
        {
            InitializeComponent();
        }
    }
}

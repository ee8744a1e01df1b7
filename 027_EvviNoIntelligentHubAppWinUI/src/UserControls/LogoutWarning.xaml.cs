/*
 * The constructor only loads the control's XAML-defined content through InitializeComponent and
 * adds no logic of its own here.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace EvviNo.IntelligentHub.App.WinUI.UserControls
{
    public sealed partial class LogoutWarning : UserControl
    {
        public LogoutWarning()
        {
            InitializeComponent();
        }
    }
}

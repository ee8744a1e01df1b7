/*
 * Exposes a settable FrameworkElement through IDialogHelper, and nothing here reads or assigns it.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;
using EvviNo.IntelligentHub.App.WinUI.Services;

namespace EvviNo.IntelligentHub.App.WinUI
{
    public class DialogHelper : IDialogHelper
    {
        public FrameworkElement Element { get; set; }
    }
}

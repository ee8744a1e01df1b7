/*
 * Code-behind for a page that only loads its XAML content, then obtains a CoverPageViewModel from
 * the view-model resolver and keeps it in a private property.
 */
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;

using EvviNo.IntelligentHub.App.WinUI.ViewModels.GDPR;

namespace EvviNo.IntelligentHub.App.WinUI.Views.GDPR
{
    public sealed partial class CoverPage : Page
    {
        /// <summary>
        /// Constructor of Cover Page
        /// </summary>
        public CoverPage()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the page's XAML elements already exist when
            // the resolver receives this page.
            ViewModel = Resolver.ViewModelResolver.AutowireViewModel<CoverPageViewModel>(this);
        }

        private CoverPageViewModel ViewModel
        {
            get;
            set;
        }
    }
}

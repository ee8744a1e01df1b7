namespace EvviNo.IntelligentHub.App.WinUI.Views.WebViews
{
    /// <summary>
    /// GbSupportPage
    /// </summary>
    public sealed partial class GbSupportPage : global::Microsoft.UI.Xaml.Controls.Page
    {
        public GbSupportPage()
        {
            this.InitializeComponent();
            ViewModel = global::EvviNo.IntelligentHub.App.WinUI.Resolver.ViewModelResolver.AutowireViewModel<global::EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews.GbSupportPageViewModel>(this);
            this.ViewModel.Initialize(this.GbSupportWebView);
            this.Unloaded += GbSupportPage_Unloaded;
        }

        private void GbSupportPage_Unloaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            ViewModel.Dispose();
        }

        public EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews.GbSupportPageViewModel ViewModel { get; set; }
    }
}

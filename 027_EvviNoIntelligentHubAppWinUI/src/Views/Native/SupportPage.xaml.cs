using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;
using Windows.Storage.Streams;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Native
{
    /// <summary>
    /// Native Support Page.
    /// </summary>
    public sealed partial class SupportPage : Page
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SupportPage"/> class.
        /// Creates a new instance of the <see cref="SupportPage"/> class.
        /// </summary>
        public SupportPage()
        {
            this.InitializeComponent();
            // Set after InitializeComponent; the Loaded handler treats a null result as nothing to
            // load.
            this.ViewModel = ViewModelResolver.AutowireViewModel<SupportPageViewModel>(this);
            Loaded += Root_Loaded;
            Unloaded += Root_Unloaded;
        }

        /// <summary>
        /// Gets or sets View Model.
        /// </summary>
        public SupportPageViewModel ViewModel { get; set; }

        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                // The task is not awaited, so Loaded returns at once and any exception stays on
                // the unobserved task.
                this.ViewModel.LoadSupportPageDataAsync().ConfigureAwait(false);
            }
        }

        private void Root_Unloaded(object sender, RoutedEventArgs e)
        {
            // The EULA overlay is hidden when the page leaves the tree so it does not stay visible
            // over whatever page comes next.
            this.ViewModel?.EulaOverlayViewModel?.Hide();
        }

        /// <summary>
        /// On Scroll to Helpful Resources Click event.
        /// </summary>
        /// <param name="sender"><see cref="object"/>.</param>
        /// <param name="e"><see cref="RoutedEventArgs"/>.</param>
        private void ScrollToHelpfulResourcesSection_Click(object sender, RoutedEventArgs e)
        {
            this.ScrollToSection(this.HelpfulResourcesSectionContainer);
        }

        /// <summary>
        /// On Scroll to My Devices Click event.
        /// </summary>
        /// <param name="sender"><see cref="object"/>.</param>
        /// <param name="e"><see cref="RoutedEventArgs"/>.</param>
        private void ScrollToMyDevicesSection_Click(object sender, RoutedEventArgs e)
        {
            this.ScrollToSection(this.MyDevicesSectionContainer);
        }

        /// <summary>
        /// On Scroll to Contact Info Click event.
        /// </summary>
        /// <param name="sender"><see cref="object"/>.</param>
        /// <param name="e"><see cref="RoutedEventArgs"/>.</param>
        private void ScrollToContactInfoSection_Click(object sender, RoutedEventArgs e)
        {
            this.ScrollToSection(this.ContactInfoSectionContainer);
        }

        /// <summary>
        /// Smoothly scrolls the support content ScrollViewer to the specified section.
        /// </summary>
        /// <param name="section">Target section to focus.</param>
        private void ScrollToSection(FrameworkElement section)
        {
            // Get position of section relative to content container
            var position = section.TransformToVisual(this.ContentInnerWrapper)
                                  .TransformPoint(new Point(0, 0));

            // Scroll with smooth animation
            this.SupportContentContainer.ChangeView(null, position.Y, null);
        }

        private void OnGridViewSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is GridView gridView)
            {
                this.ViewModel?.OnGridViewSizeChanged(gridView);
                // Forces a synchronous layout right after the view model adjusts the grid, so the
                // new sizing applies in this pass.
                gridView.UpdateLayout();
            }
        }

        private void OnGridViewLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is GridView gridView)
            {
                // The event args are passed as null, so OnGridViewSizeChanged must never read e;
                // the same layout pass then runs once at load even if no size change follows.
                this.OnGridViewSizeChanged(gridView, null);
            }
        }

        private void OnGridViewContainerContentChanging(Microsoft.UI.Xaml.Controls.ListViewBase sender, ContainerContentChangingEventArgs args)
        {
            // Only a GridView is handled; any other ListViewBase sender leaves the layout
            // untouched.
            if (sender as GridView is not GridView grid)
            {
                return;
            }

            // Exceptions from the view model or from the layout pass are swallowed, so a failure
            // while containers are being realized never reaches the item-rendering pipeline.
            try
            {
                // ViewModel is not null-checked here, unlike the other handlers; a null ViewModel
                // ends up in the empty catch.
                this.ViewModel.OnGridViewSizeChanged(grid);
                grid.UpdateLayout();
            }
            catch
            {
            }
        }
    }
}

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Notification;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.App.WinUI.UserControls;
using EvviNo.IntelligentHub.App.WinUI.Views.Native.Notification;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Native
{
    public sealed partial class NotificationsPage : Microsoft.UI.Xaml.Controls.Page
    {
        /// <summary>
        /// Bound with x:Bind in the XAML, which reads this property directly; it must be set before
        /// any binding update runs, which the constructor does right after InitializeComponent.
        /// </summary>
        public NotificationsPageViewModel ViewModel { get; private set; }

        public NotificationsPage()
        {
            this.InitializeComponent();
            this.ViewModel = ViewModelResolver.AutowireViewModel<NotificationsPageViewModel>(this);
            this.Loaded += Root_Loaded;
        }

        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            // Lifecycle: Trigger loading
            if (this.ViewModel != null)
            {
                // The returned task is not awaited, so Loaded returns at once and any failure
                // inside it is not observed here.
                this.ViewModel.LoadPageDataAsync();
            }
        }

        /// <summary>
        /// Smoothly navigates the notification list viewport to a specific notification section
        /// when the user clicks on a category pill button.
        /// </summary>
        private void NotificationPill_Click(object sender, RoutedEventArgs e)
        {
            // The pill's Tag, not its Content, selects the section and must match a name in
            // ScrollToNotificationSection; an unknown tag scrolls nowhere.
            if (sender is Button pillButton && pillButton.Tag is string sectionName)
            {
                ScrollToNotificationSection(sectionName);
            }
        }

        /// <summary>
        /// Locates the corresponding notification section user control, calculates its absolute
        /// vertical offset relative to the parent ScrollViewer, and animates the scroll view transition.
        /// </summary>
        private void ScrollToNotificationSection(string sectionName)
        {
            try
            {
                // Resolve target section user control
                NotificationSectionControl? targetSection = sectionName switch
                {
                    "Priority" => PrioritySection,
                    "Actionable" => ActionableSection,
                    "Informational" => InformationalSection,
                    _ => null
                };

                // Collapsed sections have no layout position, so clicking their pill leaves the
                // scroll position unchanged.
                if (targetSection != null && targetSection.Visibility == Visibility.Visible)
                {
                    // Transform coordinates of section relative to scrollable viewport root container
                    var transform = targetSection.TransformToVisual(NotificationContentScrollViewer);
                    // The section's top-left corner in the scroll viewer's coordinates; for
                    // example a section 480 pixels below the viewport's top gives Y = 480.
                    var point = transform.TransformPoint(new Windows.Foundation.Point(0, 0));

                    // Scroll to target coordinate
                    NotificationContentScrollViewer.ChangeView(null, NotificationContentScrollViewer.VerticalOffset + point.Y, null);
                }
            }
            catch (System.Exception)
            {
                // Suppress offsets calculation issues if layout tree state is currently in flux
            }
        }
    }
}

/*
 * Page code-behind for entering server details: it resolves its view model, subscribes to the view
 * model's navigation and property-change events, and starts the shrink animation when constructed.
 * On each navigation to the page, it reads a catalog URL from a managed settings container in
 * local app data and writes it into the view model's input. Pressing Enter in either text box runs
 * the connect command, but only when the view model allows moving on. The group ID panel is
 * created on demand once the view model reports it as visible.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Windows.Storage;
using System.ComponentModel;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Windows.System;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.Hub.Sdk.Navigation;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment
{
    public sealed partial class ServerDetailsPage : Page
    {
        private ServerDetailsPageViewModel viewModel;

        public ServerDetailsPage()
        {
            this.InitializeComponent();
            // Every subscription below is made on this instance, so it has to be resolved before
            // the event wiring.
            viewModel = ViewModelResolver.AutowireViewModel<ServerDetailsPageViewModel>(this);
            viewModel.AfterAnimationVisible = true;

            viewModel.OnPageNavigatedTo += ViewModel_OnPageNavigatedTo;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // The storyboard starts at construction, and its Completed handler sets
            // AfterAnimationVisible again.
            shrinkImageBox.Begin();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change that turns GroupIdVisible on is handled; turning it off leaves an
            // already created panel in place.
            if (e.PropertyName == "GroupIdVisible" && viewModel.GroupIdVisible)
            {
                // FindName creates a deferred-load element named GroupIdPanel, so the panel exists
                // only once it is first needed.
                this.FindName("GroupIdPanel");
            }
        }

        private void ServerUrlBox_KeyUp(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                // Enter is ignored unless EnableNext is true, so an incomplete entry never runs
                // the connect command.
                if (viewModel?.EnableNext == true)
                {
                    viewModel?.ConnectClicked.Execute(null);
                }
            }
        }

        public void ShrinkImageBox_Completed(object sender, object e)
        {
            if (viewModel != null)
            {
                viewModel.AfterAnimationVisible = true;
            }
        }

        private void UseManagedAppSettings()
        {
            var settings = ApplicationData.Current.LocalSettings;
            const string registryPath = "Managed.App.Settings";
            // If the managed container or its catalogurl key is absent, the input keeps whatever
            // the view model already holds.
            if (settings.Containers.TryGetValue(registryPath, out ApplicationDataContainer managedAppSettings))
            {
                if (managedAppSettings.Values.ContainsKey("catalogurl"))
                {
                    // The stored value replaces the current input each time the page is navigated
                    // to.
                    viewModel.TextBoxInput = managedAppSettings.Values["catalogurl"].ToString();
                }
            }
        }

        private void ViewModel_OnPageNavigatedTo(object sender, NavigatedToEventArgs e)
        {
            // Settings are read on every navigation rather than once in the constructor, so
            // returning to the page reloads the stored catalog URL.
            UseManagedAppSettings();
        }

        private void GroupIdBox_KeyUp(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                // This is the same Enter handling as the server URL box, so either field can
                // submit.
                if (viewModel?.EnableNext == true)
                {
                    viewModel?.ConnectClicked.Execute(null);
                }
            }
        }
    }
}

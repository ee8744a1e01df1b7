/*
 * Lets Enter in the page's optional fields submit the ownership step by running the view model's
 * NextCommand, but only while the view model reports that moving on is allowed.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Windows.System;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment
{
    /// <summary>
    /// An ownership page that can be used on its own or navigated to within a Frame.
    /// </summary>
    public sealed partial class EnrollmentOwnershipPage : Page
    {
        private EnrollmentOwnershipPageViewModel viewModel;

        public EnrollmentOwnershipPage()
        {
            this.InitializeComponent();
            this.viewModel = this.AutowireViewModel<EnrollmentOwnershipPageViewModel>();
        }

        private void Optional_KeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Enter)
            {
                // A null view model yields false through ?? and so does EnableNext being false;
                // either way Enter is ignored.
                if (this.viewModel?.EnableNext ?? false)
                {
                    this.viewModel?.NextCommand.Execute(null);
                }
            }
        }
    }
}

/*
 * Shows the view model's blocked-enrollment message in a rich text block. The constructor
 * subscribes to the view model's PageLoaded event, and each time it fires the text block is
 * rebuilt as a single paragraph holding the current message.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using System;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Enrollment
{
    /// <summary>
    /// An enrollment blocked page that can be used on its own or navigated to within a Frame.
    /// </summary>
    public sealed partial class EnrollmentBlockedPage : Page
    {
        private EnrollmentBlockedPageViewModel viewModel;

        public EnrollmentBlockedPage()
        {
            InitializeComponent();
            this.viewModel = this.AutowireViewModel<EnrollmentBlockedPageViewModel>();
            // Until PageLoaded is raised, the text block keeps whatever content it already had.
            this.viewModel.PageLoaded += this.ViewModel_PageLoaded;
        }

        private void ViewModel_PageLoaded(object sender, System.EventArgs e)
        {
            // Clearing first stops repeated PageLoaded events from stacking copies of the message.
            EnrollmentBlockedText.Blocks.Clear();
            Paragraph paragraph = new Paragraph();
            paragraph.Inlines.Add(new Run
            {
                Text = viewModel.EnrollmentBlockedMessage
            });
            EnrollmentBlockedText.Blocks.Add(paragraph);
        }
    }
}

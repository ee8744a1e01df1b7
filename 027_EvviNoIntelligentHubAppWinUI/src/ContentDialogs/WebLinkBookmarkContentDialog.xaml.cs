using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;

namespace EvviNo.IntelligentHub.App.WinUI.ContentDialogs
{
    /// <summary>
    /// Weblink Bookmark popup.
    /// </summary>
    public sealed partial class WebLinkBookmarkContentDialog : ContentDialog
    {
        /// <summary>
        /// Gets content dialog task.
        /// </summary>
        public Task<bool> Task
        {
            get
            {
                return TaskCompletion.Task;
            }
        }

        private TaskCompletionSource<bool> TaskCompletion { get; set; } = new TaskCompletionSource<bool>();

        /// <summary>
        /// Weblink ViewModel.
        /// </summary>
        private WebLinkBookmarkContentDialogViewModel viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebLinkBookmarkContentDialog" /> class.
        /// </summary>
        /// <param name="webLinkTile">The webLink Tile.</param>
        public WebLinkBookmarkContentDialog(WebLinkTile webLinkTile = null)
        {
            this.InitializeComponent();
            viewModel = ViewModelResolver.AutowireViewModel<WebLinkBookmarkContentDialogViewModel>(this);

            // A null tile means add mode. Tag keeps its XAML value "Add" and the add title and
            // button text are used.
            if (webLinkTile != null)
            {
                this.SetContent(webLinkTile);
            }
            else
            {
                WeblinkHeader.Text = viewModel.ResourceLoader.GetString("AddWebLinkTitle/Text");
                this.PrimaryButtonText = viewModel.ResourceLoader.GetString("WebLinkAddButtonLabel/Text");
            }
        }

        /// <summary>
        /// Set content for the webLink dialog to update.
        /// </summary>
        /// <param name="webLinkTile">The webLink Tile.</param>
        private void SetContent(WebLinkTile webLinkTile)
        {
            // The primary button handler reads Tag: "Update" selects the update path.
            this.Tag = "Update";
            WeblinkHeader.Text = viewModel.ResourceLoader.GetString("UpdateWebLinkTitle/Text");
            this.PrimaryButtonText = viewModel.ResourceLoader.GetString("WebLinkUpdateButtonLabel/Text");
            viewModel.AppId = webLinkTile.AppId;
            viewModel.Name = webLinkTile.Name;
            viewModel.LinkUrl = webLinkTile.LinkUrl;
            viewModel.ThumbnailColor = webLinkTile.ThumbnailColor;
            viewModel.ThumbnailLetter = webLinkTile.ThumbnailLetter;
            // These counters use the same limits the TextChanged handlers check: 500 for the URL
            // and 50 for the title. A 23-character URL shows "23 / 500". LinkUrl and Name must be
            // non-null here or Length throws.
            UrlTextLength.Text = $"{viewModel.LinkUrl.Length} / 500";
            TitleTextLength.Text = $"{viewModel.Name.Length} / 50";
        }

        /// <summary>
        /// Event handler for Add WebLink button after validate the fields.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The ContentDialogButtonClickEventArgs.</param>
        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            // Only an exact "Add" Tag gives an add. "Update", or any other value, gives an update.
            bool isAdd = (sender as ContentDialog).Tag as string == "Add" ? true : false;
            viewModel.AddOrUpdateBookmarkClicked(isAdd);
            // args.Cancel is left unset, so the dialog closes after this click, whatever the error
            // texts say.
            this.TaskCompletion.TrySetResult(true);
        }

        /// <summary>
        /// Event handler for Close button.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs.</param>
        private void CloseButton_Click(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            // The close button is an ordinary Button, not the dialog's own close button, so the
            // dialog must be hidden explicitly.
            this.Hide();
            this.TaskCompletion.TrySetResult(true);
        }

        /// <summary>
        /// Event handler for Url text box text changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs.</param>
        private void UrlTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var urlLength = UrlTextBox.Text.Length;
            UrlTextLength.Text = $"{urlLength} / 500";
            // The limit is inclusive: 500 characters pass and 501 show the length error.
            if (urlLength > 500)
            {
                viewModel.UrlErrorText = viewModel.ResourceLoader.GetString("WebLinkUrlLengthExceededError/Text");
            }
            else
            {
                viewModel.UrlErrorText = string.Empty;
            }
        }

        /// <summary>
        /// Event handler for title text box text changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The EventArgs.</param>
        private void TitleTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var titleLength = TitleTextBox.Text;
            TitleTextLength.Text = $"{titleLength.Length} / 50";
            // The length check comes first, so a title over 50 characters shows the length error
            // even if it also holds invalid characters.
            if (titleLength.Length > 50)
            {
                viewModel.TitleErrorText = viewModel.ResourceLoader.GetString("WebLinkTitleLengthExceededError/Text");
            }
            else if (Regex.IsMatch(titleLength, @"[\\/:*?""<>|]"))
            {
                viewModel.TitleErrorText = viewModel.ResourceLoader.GetString("WebLinkTitleInvalidError/Text");
            }
            else
            {
                viewModel.TitleErrorText = string.Empty;
            }
        }

        /// <summary>
        /// Event when url text box looses focus. This will make sure website conforms to correct
        /// format.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The Routed Event arguments.</param>
        private void UrlTextBox_LostFocus(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            string userUrl = UrlTextBox.Text;

            // An empty URL clears the error rather than flagging it when focus leaves.
            if (string.IsNullOrEmpty(userUrl))
            {
                viewModel.UrlErrorText = string.Empty;
                return;
            }

            // Length is checked before parsing, so an over-long URL gets the length message
            // instead of a format message.
            if (UrlTextBox.Text.Length > 500)
            {
                viewModel.UrlErrorText = viewModel.ResourceLoader.GetString("WebLinkUrlLengthExceededError/Text");
                return;
            }

            bool conformsToUriTemplate = Uri.TryCreate(userUrl, UriKind.Absolute, out Uri url);

            // If Url format is incorrect.
            if (conformsToUriTemplate == false)
            {
                viewModel.UrlErrorText = viewModel.ResourceLoader.GetString("WebLinkUrlIncorrectFormatError/Text");
                return;
            }

            // If Url is not matching as the Uri Scheme.
            if (url.Scheme != Uri.UriSchemeHttps)
            {
                viewModel.UrlErrorText = viewModel.ResourceLoader.GetString("WebLinkUrlUriSchemeNotMatch/Text");
                return;
            }

            viewModel.UrlErrorText = string.Empty;
        }
    }
}

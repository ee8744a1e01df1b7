/*
 * Drives a dialog for adding or editing a web link bookmark. The view binds to Name and LinkUrl
 * plus two error texts. Each setter updates its field through the UI dispatcher and raises change
 * notification for IsPrimaryButtonEnabled, which is true only when both inputs are non-empty and
 * both error texts are empty. Name also sets the thumbnail letter. The thumbnail color is drawn at
 * random from a fixed palette the first time it is read. AddOrUpdateBookmarkClicked copies these
 * values into a WebLinkTile and hands it to the bookmark service, posting a localized info bar
 * message through the messenger when the service reports failure.
 */
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.Hub.Sdk.Validation;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    public class WebLinkBookmarkContentDialogViewModel : ObservableObject
    {
        private readonly ILogger<WebLinkBookmarkContentDialogViewModel> logger;
        private readonly IMessenger messenger;
        private readonly IUIDispatcher uIDispatcher;
        private readonly IWebLinkBookmarkService webLinkBookmarkService;
        private string linkUrl;
        private string name;
        /// <summary>
        /// Palette of nine colors; GetRandomHexColor picks one by index.
        /// </summary>
        private readonly string[] iconBackgroundColors = new string[] { "#25333D", "#1D5100", "#A32100", "#006668", "#CD3517", "#DF1E82", "#003979", "#AA4500", "#4D007A" };
        private string thumbnailColor;
        private string thumbnailLetter;
        private string urlErrorText;
        private string titleErrorText;

        public string AppId { get; set; }

        public string Name
        {
            get => name;
            set
            {
                uIDispatcher.SafeAction(() =>
                {
                    SetProperty(ref name, value);
                    // Only the first character is used, upper-cased, so "news" gives "N". A null
                    // or whitespace-only name clears the letter, which also hides the thumbnail
                    // through ThumbnailVisible.
                    ThumbnailLetter = !string.IsNullOrWhiteSpace(value) ? value[0].ToString().ToUpper() : string.Empty;
                    OnPropertyChanged(nameof(IsPrimaryButtonEnabled));
                });
            }
        }

        public string LinkUrl
        {
            get => linkUrl;
            set
            {
                uIDispatcher.SafeAction(() =>
                {
                    SetProperty(ref linkUrl, value);
                    OnPropertyChanged(nameof(IsPrimaryButtonEnabled));
                });
            }
        }

        public string ThumbnailColor
        {
            // The color is chosen lazily on first read and then kept, so the dialog and the saved
            // bookmark use the same color unless the setter replaces it.
            get
            {
                if (string.IsNullOrEmpty(thumbnailColor))
                {
                    thumbnailColor = GetRandomHexColor();
                }

                return thumbnailColor;
            }
            set
            {
                uIDispatcher.SafeAction(() =>
                {
                    SetProperty(ref thumbnailColor, value);
                });
            }
        }

        public string ThumbnailLetter
        {
            get => thumbnailLetter;
            set
            {
                uIDispatcher.SafeAction(() =>
                {
                    SetProperty(ref thumbnailLetter, value);
                    OnPropertyChanged(nameof(ThumbnailVisible));
                });
            }
        }

        /// <summary>
        /// Computed on each read. Every setter of its four inputs raises a notification for it, so
        /// the button state follows edits and error texts.
        /// </summary>
        public bool IsPrimaryButtonEnabled => !string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(LinkUrl) && string.IsNullOrEmpty(UrlErrorText) && string.IsNullOrEmpty(TitleErrorText);

        public bool ThumbnailVisible => !string.IsNullOrEmpty(ThumbnailLetter);

        public string UrlErrorText
        {
            get => urlErrorText;
            set
            {
                uIDispatcher.SafeAction(() =>
                {
                    SetProperty(ref urlErrorText, value);
                    OnPropertyChanged(nameof(IsPrimaryButtonEnabled));
                });
            }
        }

        public string TitleErrorText
        {
            get => titleErrorText;
            set
            {
                uIDispatcher.SafeAction(() =>
                {
                    SetProperty(ref titleErrorText, value);
                    OnPropertyChanged(nameof(IsPrimaryButtonEnabled));
                });
            }
        }

        public readonly IResourceLoader ResourceLoader = null;

        public WebLinkBookmarkContentDialogViewModel(ILogger<WebLinkBookmarkContentDialogViewModel> logger,
            IMessenger messenger,
            IUIDispatcher uIDispatcher,
            IResourceLoader resourceLoader,
            IWebLinkBookmarkService webLinkBookmarkService)
        {
            // Each dependency is checked before any field is assigned.
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(uIDispatcher, nameof(uIDispatcher));
            Validator.ValidateObject(resourceLoader, nameof(resourceLoader));
            Validator.ValidateObject(webLinkBookmarkService, nameof(webLinkBookmarkService));

            this.logger = logger;
            this.messenger = messenger;
            this.uIDispatcher = uIDispatcher;
            this.ResourceLoader = resourceLoader;
            this.webLinkBookmarkService = webLinkBookmarkService;
        }

        public async Task<bool> AddOrUpdateBookmarkClicked(bool addBookmark)
        {
            try
            {
                // The tile is built from the current property values. Reading ThumbnailColor here
                // picks a random color if none has been chosen yet.
                var bookMark = new WebLinkTile
                {
                    AppId = AppId,
                    Name = Name,
                    LinkUrl = LinkUrl,
                    ThumbnailColor = ThumbnailColor,
                    ThumbnailLetter = ThumbnailLetter
                };

                if (addBookmark)
                {
                    // Because of ConfigureAwait(false), the code after this await, including
                    // messenger.Send, may continue off the calling context.
                    if (!await this.webLinkBookmarkService.AddBookmarksAsync(bookMark).ConfigureAwait(continueOnCapturedContext: false))
                    {
                        // The tuple pairs the localized error text with true; the same pattern is
                        // used for the update failure below.
                        this.messenger.Send(new InfoBarNotifyEvent((ResourceLoader.GetString("ErrorAddWeblinksMessage/Text"), true)));
                    }
                }
                else
                {
                    if (!await this.webLinkBookmarkService.UpdateBookmarksAsync(bookMark).ConfigureAwait(continueOnCapturedContext: false))
                    {
                        this.messenger.Send(new InfoBarNotifyEvent((ResourceLoader.GetString("ErrorUpdateWeblinksMessage/Text"), true)));
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "AddOrUpdateBookmarkClicked");
            }

            return false;
        }

        private string GetRandomHexColor()
        {
            // Four bytes from the cryptographic generator make one Int32 used to pick an index.
            using var rng = RandomNumberGenerator.Create();
            byte[] randomNumber = new byte[4];
            rng.GetBytes(randomNumber);

            // The remainder by 9 lies between -8 and 8, and Math.Abs maps it to 0 to 8. For
            // example, an Int32 of -20 gives -20 % 9 = -2, then index 2.
            var randomIndex = Math.Abs(BitConverter.ToInt32(randomNumber, 0) % iconBackgroundColors.Length);
            return iconBackgroundColors[randomIndex];
        }
    }
}

/*
 * WinUI page code-behind for an app detail view that passes user input to an
 * AppDetailPageViewModel and handles purely visual behaviour itself. On navigation in, the view
 * model is resolved, its PropertyChanged event is subscribed and the navigation arguments are
 * handed over; on navigation out, the handler is removed and the view model disposed, so handlers
 * do not pile up across visits. Tapping a screenshot thumbnail runs the view model's screenshot
 * command, and when the view model then raises ShouldShowScreenshotDialog the page shows a full
 * overlay, closed by button or Escape. The horizontal screenshot scroller pages by one viewport
 * width and reports offsets so the view model can set scroll button visibility.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.UI.Xaml.Shapes;
using Microsoft.Windows.ApplicationModel.Resources;
using Windows.System;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using static EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.HubLandingV4;

namespace EvviNo.IntelligentHub.App.WinUI.Views.Native;

public sealed partial class AppDetailPage : Page
{
    public AppDetailPage()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Shows or hides the HoverOverlay border inside a thumbnail grid through opacity; if the grid
    /// has no element by that name, nothing changes.
    /// </summary>
    private static void SetThumbnailHoverState(Grid grid, bool isHovered)
    {
        var opacity = isHovered ? 1 : 0;
        if (grid.FindName("HoverOverlay") is Border hoverOverlay)
        {
            hoverOverlay.Opacity = opacity;
        }
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        ViewModel = ViewModelResolver.AutowireViewModel<AppDetailPageViewModel>(this);
        ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        // Every navigation is reported as Forward, with the frame's content, source page type and
        // parameter; e is null-conditioned, so a null argument gives null fields.
        var args = new NavigatedToEventArgs(e?.Content, e?.SourcePageType, NavigationType.Forward, true, e?.Parameter);
        // The call is not awaited, so OnNavigatedTo returns before the view model finishes
        // handling the navigation.
        ViewModel.HandleNavigatedToAsync(args);
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        if (ViewModel is not null)
        {
            // The handler is detached before Dispose so the disposed view model can no longer open
            // the overlay.
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }

        ViewModel?.Dispose();
    }

    public AppDetailPageViewModel ViewModel { get; set; }

    private void CategoryItemClicked(object sender, ItemClickEventArgs e)
    {
        // The clicked item's string form becomes a Category with only its name set.
        var myItem = new Category() { name = e.ClickedItem.ToString() };
        ViewModel.CategoryItemClicked(myItem);
    }

    /// <summary>
    /// For category hyperlinks the name is read from the first inline; if that inline is not a Run
    /// or its text is empty, nothing happens.
    /// </summary>
    private void CategoryItemClicked(Hyperlink sender, HyperlinkClickEventArgs args)
    {
        if (sender == null)
        {
            return;
        }

        var textElement = sender.Inlines.FirstOrDefault() as Run;
        string categoryName = textElement?.Text;

        if (!string.IsNullOrEmpty(categoryName))
        {
            ViewModel.GetCategoryEntitlementAndDisplayAsync(categoryName);
        }
    }

    private async void ToggleAppRatings(object sender, PointerRoutedEventArgs e)
    {
        // The sender is matched by identity against the two named rating paths, so any other Path
        // is ignored.
        if (sender is Path path)
        {
            if (path == ThumbsUpRating)
            {
                await ViewModel.UpdateAppRatingAsync(true);
            }

            if (path == ThumbsDownRating)
            {
                await ViewModel.UpdateAppRatingAsync(false);
            }
        }
    }

    private void ResetInfoBar_Closed(InfoBar sender, InfoBarClosedEventArgs args)
    {
        if (ViewModel is not null)
        {
            ViewModel.OnInfoBarClosed();
            ResetInfoBar.IsOpen = false;
        }
    }

    private void ToggleFavoriteButton(object sender, PointerRoutedEventArgs e)
    {
        ViewModel.OnToggleFavoriteClicked(ViewModel.Entitlement);
    }

    public void ScreenshotsScroller_ViewChanging(object sender, ScrollViewerViewChangingEventArgs e)
    {
        // FinalView gives the offset the scroll will end at, so button visibility matches the
        // destination rather than the current position.
        ViewModel?.UpdateScrollButtonVisibility(e.FinalView.HorizontalOffset, this.ScreenshotsScroller.ScrollableWidth);
    }

    public void ScreenshotsScroller_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (this.ScreenshotsScroller != null)
        {
            ViewModel?.UpdateScrollButtonVisibility(this.ScreenshotsScroller.HorizontalOffset, this.ScreenshotsScroller.ScrollableWidth);
        }
    }

    private void Screenshot_Tapped(object sender, TappedRoutedEventArgs e)
    {
        var grid = sender as Grid;
        // The sender may be a thumbnail Grid or an Image; the screenshot link comes from whichever
        // one's DataContext holds it.
        var screenshot = grid?.DataContext as ScreenshotLink
            ?? (sender as Image)?.DataContext as ScreenshotLink;

        if (screenshot is not null)
        {
            if (grid != null)
            {
                SetThumbnailHoverState(grid, false);
            }

            ViewModel?.ScreenshotTappedCommand?.Execute(screenshot.Href);
        }
    }

    private void ShowScreenshotOverlay()
    {
        // The overlay opens only when the view model has a screenshot URL; focus moves to the
        // close button so the keyboard can dismiss it.
        if (string.IsNullOrEmpty(ViewModel?.CurrentScreenshotUrl))
        {
            return;
        }

        this.ScreenshotOverlay.Visibility = Visibility.Visible;
        this.ScreenshotCloseButton.Focus(FocusState.Programmatic);
    }

    public void ScreenshotsScrollBackBtn_Click(object sender, RoutedEventArgs e)
    {
        if (this.ScreenshotsScroller != null)
        {
            // Pages back by one viewport width, for example offset 800 with viewport 500 targets
            // 300.
            this.ScreenshotsScroller.ChangeView(this.ScreenshotsScroller.HorizontalOffset - this.ScreenshotsScroller.ViewportWidth, null, null);
        }

        this.ScreenshotsScrollForwardBtn.Focus(FocusState.Programmatic);
    }

    public void ScreenshotsScrollForwardBtn_Click(object sender, RoutedEventArgs e)
    {
        if (this.ScreenshotsScroller != null)
        {
            this.ScreenshotsScroller.ChangeView(this.ScreenshotsScroller.HorizontalOffset + this.ScreenshotsScroller.ViewportWidth, null, null);
        }

        this.ScreenshotsScrollBackBtn.Focus(FocusState.Programmatic);
    }

    private void ScreenshotCloseButton_Click(object sender, RoutedEventArgs e)
    {
        this.ScreenshotOverlay.Visibility = Visibility.Collapsed;
    }

    private void ScreenshotThumbnail_PointerEntered(object sender, PointerRoutedEventArgs e)
    {
        if (sender is Grid grid)
        {
            SetThumbnailHoverState(grid, true);
        }
    }

    private void ScreenshotThumbnail_PointerExited(object sender, PointerRoutedEventArgs e)
    {
        if (sender is Grid grid)
        {
            SetThumbnailHoverState(grid, false);
        }
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // The flag works as a one-shot trigger: setting it back to false lets the next true raise
        // a change again, and the false change fails the check, so there is no loop.
        if (e.PropertyName == nameof(AppDetailPageViewModel.ShouldShowScreenshotDialog) && ViewModel.ShouldShowScreenshotDialog)
        {
            ShowScreenshotOverlay();
            ViewModel.ShouldShowScreenshotDialog = false;
        }
    }

    protected override void OnKeyDown(KeyRoutedEventArgs e)
    {
        base.OnKeyDown(e);
        // Escape is only consumed while the overlay is visible; otherwise the key keeps routing.
        if (e.Key == VirtualKey.Escape && this.ScreenshotOverlay.Visibility == Visibility.Visible)
        {
            this.ScreenshotOverlay.Visibility = Visibility.Collapsed;
            e.Handled = true;
        }
    }
}

/*
 * Code-behind for a WinUI app catalog page: it resolves a view model, passes tile, category,
 * promotion and sort events to it, and moves the catalog scroll view and two horizontal strips
 * itself. The view model lives from Loaded to Unloaded: Unloaded disposes it and clears the
 * property, and the next Loaded resolves a new one and starts loading data. The forwarding
 * handlers use ViewModel without a null check, so they expect to run only while the page is
 * loaded. Arrow visibility for each horizontal strip is kept in step by its ViewChanging and
 * SizeChanged handlers.
 */
using System;
using System.Linq;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;
using EvviNo.IntelligentHub.App.Logic.Events;
using EvviNo.IntelligentHub.App.Logic.Models;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.App.WinUI.UserControls;
using static EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.HubLandingV4;


namespace EvviNo.IntelligentHub.App.WinUI.Views.Native
{
    public sealed partial class AppCatalogPage : Page
    {
        public AppCatalogPage()
        {
            this.InitializeComponent();
            // Resolved once the XAML tree exists, with the page passed in so the resolver can
            // attach the view model to it; Root_Loaded resolves again only when Unloaded has
            // cleared this property.
            ViewModel = ViewModelResolver.AutowireViewModel<AppCatalogPageViewModel>(this);
            this.Loaded += Root_Loaded;
            this.Unloaded += Root_UnLoaded;
        }

        /// <summary>
        /// Gets or sets viewModel for this page
        /// </summary>
        public AppCatalogPageViewModel ViewModel { get; set; }

        private void Root_Loaded(object sender, RoutedEventArgs e)
        {
            // After an Unloaded, ViewModel is null; Bindings.Update re-evaluates the compiled
            // bindings so they stop pointing at the disposed instance and use the new one.
            if (this.ViewModel == null)
            {
                this.ViewModel = ViewModelResolver.AutowireViewModel<AppCatalogPageViewModel>(this);
                this.Bindings.Update();
            }

            if (this.ViewModel != null)
            {
                // The load task is discarded, so this handler returns before any data arrives and
                // any exception from the load is not observed here.
                _ = this.ViewModel.LoadPageDataAsync().ConfigureAwait(false);
            }

            // Runs on every Loaded, whether or not a view model was found.
            this.PageHeader.IsEnabled = true;
        }

        private void Root_UnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.ViewModel != null)
            {
                // The view model is disposed on every Unloaded and resolved again on the next
                // Loaded.
                this.ViewModel.Dispose();
                // Clearing the property is what lets the null check in Root_Loaded resolve a fresh
                // view model when the page is shown again.
                this.ViewModel = null;
            }
        }

        /// <summary>
        /// Install app button clicked
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Entitlement object</param>
        private void AppTileItem_InstallClicked(object sender, EntitlementTile e)
        {
            // This and the tile handlers below only hand the clicked EntitlementTile or event args
            // to the matching view model method; all install, launch, favorite and navigation
            // logic lives there.
            this.ViewModel.OnInstallClicked(e);
        }

        /// <summary>
        /// Uninstall app button clicked
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Entitlement object</param>
        private void AppTileItem_UninstallClicked(object sender, EntitlementTile e)
        {
            this.ViewModel.OnUninstallClicked(e);
        }

        /// <summary>
        /// Triggers when the favorite icon on the app tile is clicked
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Entitlement tile</param>
        private void AppTileItem_ToggleFavoriteClicked(object sender, EntitlementTile e)
        {
            this.ViewModel.OnToggleFavoriteClicked(e);
        }

        /// <summary>
        /// Triggers when an app is launched
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">calling EntitlementTile object</param>
        private void AppTileItem_AppLaunchClicked(object sender, EntitlementTile e)
        {
            this.ViewModel.OnAppLaunchClicked(e);
        }

        /// <summary>
        /// To handle horizon Launch
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">EventArg</param>
        private void AppTileItem_HorizonLaunchClicked(object sender, HorizonLaunchEventArgs e)
        {
            this.ViewModel.OnHorizonLaunchClicked(e);
        }

        /// <summary>
        /// Launches app detail page for the selected entitlement
        /// </summary>
        /// <param name="sender">AppTile user control</param>
        /// <param name="e">User selected tile</param>
        private void AppTileItem_GoToAppDetailClicked(object sender, EntitlementTile e)
        {
            this.ViewModel.OnGoToAppDetailClicked(e);
        }

        /// <summary>
        /// Fires when a category item is clicked
        /// </summary>
        /// <param name="sender">GridView Item</param>
        /// <param name="e">Event Args</param>
        private void CategoryItemClicked(object sender, ItemClickEventArgs e)
        {
            // Any clicked item that is not a Category becomes null here, and that null is what
            // gets passed on.
            var category = e.ClickedItem as Category;

            this.ViewModel.CategoryItemClicked(category);
            // Closes the category flyout once a choice has been handed to the view model.
            this.CategoriesSplitButton.Flyout.Hide();
        }

        /// <summary>
        /// Categories Split Button caret button event. It expands categories split button column
        /// </summary>
        /// <param name="sender">Caret button</param>
        /// <param name="e">Event args</param>
        private void CategoryCaretButton_Click(object sender, RoutedEventArgs e)
        {
            // The caret part of the split button opens the same category flyout, anchored to the
            // split button.
            this.AppsPageCategoryFlyout.ShowAt(this.CategoriesSplitButton);
        }

        /// <summary>
        /// Scrolls to the catalog section of the clicked customization pill
        /// </summary>
        /// <param name="sender">Sending button</param>
        /// <param name="e">Event args</param>
        private void Customization_PillClick_ScrollToSection(object sender, RoutedEventArgs e)
        {
            if (sender is Button pillButton)
            {
                var sectionTag = pillButton?.CommandParameter as string;
                // The "ActiveApps" tag opens a category view instead of scrolling; every other
                // tag, null included, goes to ScrollToSection.
                if (sectionTag != null && sectionTag == "ActiveApps")
                {
                    // For Active Apps, trigger the same logic as category button
                    this.ViewModel.CategoryItemClicked(new Category { name = "ActiveApps" });
                }
                else
                {
                    this.ScrollToSection(sectionTag);
                }
            }
        }

        private void ScrollToSection(string sectionName)
        {
            try
            {
                // When no section has this name, selectedSection is null and IndexOf gives -1 for
                // it.
                var selectedSection = ViewModel.AppCatalogSections.FirstOrDefault(x => x.AppSectionName == sectionName);
                // GetOrCreateElement builds the element for that index if it is not yet realized,
                // so even a section that is off screen can be measured.
                var itemElement = this.CatalogSectionsListContainer.GetOrCreateElement(ViewModel.AppCatalogSections.IndexOf(selectedSection)) as FrameworkElement;

                if (itemElement != null)
                {
                    // Calculate the position relative to ContentInnerWrapper
                    var transform = itemElement.TransformToVisual(this.ContentInnerWrapper);
                    // The element origin in ContentInnerWrapper coordinates is its vertical
                    // distance from the wrapper top; for a section 640 px down, Y is 640 and the
                    // scroll view is moved to offset 640. This equals the scroll offset only when
                    // the wrapper starts at the top of the scroll content.
                    var position = transform.TransformPoint(new Point(0, 0));

                    // Scroll to that position
                    this.AppCatalogContentContainer.ChangeView(null, position.Y, null);
                }
            }
            catch (Exception)
            {
            }
        }

        private void Categories_Tapped_ScrollToSection(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            try
            {
                // Same measurement as ScrollToSection, but for the fixed categories block, so a
                // tap brings its top to the top of the viewport; any failure is caught and the
                // view stays put.
                var transform = this.CategoriesContainer.TransformToVisual(this.ContentInnerWrapper);
                var position = transform.TransformPoint(new Point(0, 0));

                this.AppCatalogContentContainer.ChangeView(null, position.Y, null);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Manage click events for promotional apps
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event Args</param>
        private void PromotionApps_Button_Click(object sender, RoutedEventArgs e)
        {
            // The button DataContext is a PromotionTile, and its Entitlement takes the same
            // detail-page path as a tile GoToAppDetail click.
            var promotionTile = (sender as Button).DataContext as PromotionTile;
            this.ViewModel.OnGoToAppDetailClicked(promotionTile.Entitlement);
        }

        /// <summary>
        /// Manage click events for promotional category tiles
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Event Args</param>
        private void PromotionCategory_Button_Click(object sender, RoutedEventArgs e)
        {
            // A promotion category tile opens its Category through the same path as a pick from
            // the category flyout.
            var category = (sender as Button).DataContext as Category;
            this.ViewModel.CategoryItemClicked(category);
        }

        /// <summary>
        /// Event handler for gridview size change event
        /// </summary>
        /// <param name="sender">GridView/ListViewBase</param>
        /// <param name="e">SizeChangedEventArgs</param>
        private void OnGridViewSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is GridView gridView)
            {
                // The view model adjusts the grid to its new size, and UpdateLayout then runs a
                // layout pass right away so the change applies before the next frame.
                this.ViewModel.OnGridViewSizeChanged(gridView);
            }

            ((GridView)sender).UpdateLayout();
        }

        /// <summary>
        /// Event handler for gridview items size change event
        /// </summary>
        /// <param name="sender">GridView/ListViewBase</param>
        /// <param name="args">ContainerContentChangingEventArgs</param>
        private void OnGridViewContainerContentChanging(ListViewBase sender, ContainerContentChangingEventArgs args)
        {
            // ContainerContentChanging fires as each item container is prepared, so the same
            // sizing step runs per item; any exception from it is caught and ignored.
            var gridView = sender as GridView;
            if(gridView is null) { return; }

            try
            {
                this.ViewModel.OnGridViewSizeChanged(gridView);
                gridView.UpdateLayout();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Event handler for see all clicked
        /// </summary>
        /// <param name="sender">See all button</param>
        /// <param name="e">RoutedEventArgs</param>
        private void OnSeeAllClicked(object sender, RoutedEventArgs e)
        {
            if (sender is not Button button)
            {
                return;
            }

            var selectedSection = button.Tag as AppCatalogSection;
            if (selectedSection is not null)
            {
                // Builds a Category from the section, holding its name and the AppId of each of
                // its entitlements; a section with three entitlements gives a Category with three
                // appIds, so the category view shows just those apps.
                this.ViewModel.CategoryItemClicked(new Category { name = selectedSection.AppSectionName, appIds = selectedSection.Entitlements.Select(x => x.AppId).ToList() });
            }
        }

        public void scroller_ViewChanging(object sender, ScrollViewerViewChangingEventArgs e)
        {
            // FinalView is the target of the scroll, so the arrows change as soon as scrolling
            // starts. An offset of exactly 1 meets neither test and leaves the back arrow as it
            // was.
            if (e.FinalView.HorizontalOffset < 1)
            {
                ScrollBackBtn.Visibility = Visibility.Collapsed;
            }
            else if (e.FinalView.HorizontalOffset > 1)
            {
                ScrollBackBtn.Visibility = Visibility.Visible;
            }

            // The 1 px margin hides the forward arrow near the end; with ScrollableWidth 500 a
            // target of 499.5 is above 499 and collapses it, and a target of exactly 499 changes
            // nothing.
            if (e.FinalView.HorizontalOffset > scroller.ScrollableWidth - 1)
            {
                ScrollForwardBtn.Visibility = Visibility.Collapsed;
            }
            else if (e.FinalView.HorizontalOffset < scroller.ScrollableWidth - 1)
            {
                ScrollForwardBtn.Visibility = Visibility.Visible;
            }
        }

        public void ScrollBackBtn_Click(object sender, RoutedEventArgs e)
        {
            // Pages left by one viewport width; from offset 900 with a width of 600 the target is
            // 300.
            scroller.ChangeView(
                    scroller.HorizontalOffset - scroller.ViewportWidth,
                    null, null
                );
            // Focus moves to the opposite arrow, which stays visible after this scroll while the
            // pressed arrow may collapse at the edge.
            this.ScrollForwardBtn.Focus(FocusState.Programmatic);
        }

        public void ScrollForwardBtn_Click(object sender, RoutedEventArgs e)
        {
            scroller.ChangeView(
                    scroller.HorizontalOffset + scroller.ViewportWidth,
                    null, null
                );
            this.ScrollBackBtn.Focus(FocusState.Programmatic);
        }

        public void scroller_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A size change can make content fit or stop fitting, so the forward arrow is checked
            // again.
            UpdateScrollButtonsVisibility();
        }

        public void UpdateScrollButtonsVisibility()
        {
            // Only the forward arrow is set here; the back arrow is left as ViewChanging last set
            // it.
            if (scroller.ScrollableWidth > 0)
            {
                ScrollForwardBtn.Visibility = Visibility.Visible;
            }
            else
            {
                ScrollForwardBtn.Visibility = Visibility.Collapsed;
            }
        }

        private void CustomizationsListContainer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double listViewWidth = AppsCustomizationsList.ActualWidth;
            double gridWidth = CustomizationsListContainer.ActualWidth;
            // At a list width above 668 the scroller gets the grid width less 240 and its content
            // column 48 less than that; a 1000 px grid gives a 760 px scroller and a 712 px
            // column. Otherwise the scroller matches the list width and the column takes the
            // remaining space.
            if (listViewWidth > 668)
            {
                double scrollerWidth = gridWidth - 240;
                CustomizationScrollerContainer.Width = scrollerWidth;

                double listWidth = scrollerWidth - 48;
                CustomizationScrollViewerContent.Width = new GridLength(listWidth);
            }
            else
            {
                CustomizationScrollerContainer.Width = listViewWidth;
                CustomizationScrollViewerContent.Width = new GridLength(1, GridUnitType.Star);
            }
        }   

        public void PromotionScroller_ViewChanging(object sender, ScrollViewerViewChangingEventArgs e)
        {
            // Same offset and 1 px margin rules as scroller_ViewChanging, applied to the promotion
            // strip and its two arrows.
            if (e.FinalView.HorizontalOffset < 1)
            {
                PromotionScrollBackBtn.Visibility = Visibility.Collapsed;
            }
            else if (e.FinalView.HorizontalOffset > 1)
            {
                PromotionScrollBackBtn.Visibility = Visibility.Visible;
            }

            if (e.FinalView.HorizontalOffset > PromotionScroller.ScrollableWidth - 1)
            {
                PromotionScrollForwardBtn.Visibility = Visibility.Collapsed;
            }
            else if (e.FinalView.HorizontalOffset < PromotionScroller.ScrollableWidth - 1)
            {
                PromotionScrollForwardBtn.Visibility = Visibility.Visible;
            }
        }

        public void PromotionScrollBackBtn_Click(object sender, RoutedEventArgs e)
        {
            // The null check covers only the scroll; the focus move below runs either way.
            if(PromotionScroller != null)
            {
                PromotionScroller.ChangeView(
                        PromotionScroller.HorizontalOffset - PromotionScroller.ViewportWidth,
                        null, null
                    );
            }
            // Focus goes to the forward arrow, which stays visible after scrolling back.
            this.PromotionScrollForwardBtn.Focus(FocusState.Programmatic);
        }

        public void PromotionScrollForwardBtn_Click(object sender, RoutedEventArgs e)
        {
            if (PromotionScroller != null)
            {
                PromotionScroller.ChangeView(
                        PromotionScroller.HorizontalOffset + PromotionScroller.ViewportWidth,
                        null, null
                    );
            }
            // Focus goes to the back arrow, which stays visible after scrolling forward.
            this.PromotionScrollBackBtn.Focus(FocusState.Programmatic);
        }

        public void PromotionScroller_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdatePromotionScrollButtonsVisibility();
        }

        public void UpdatePromotionScrollButtonsVisibility()
        {
            // Like UpdateScrollButtonsVisibility, this sets only the forward arrow, shown when the
            // promotion content is wider than its viewport.
            if (PromotionScroller.ScrollableWidth > 0)
            {
                PromotionScrollForwardBtn.Visibility = Visibility.Visible;
            }
            else
            {
                PromotionScrollForwardBtn.Visibility = Visibility.Collapsed;
            }
        }

        private void AppTileItem_RequestClicked(object sender, EntitlementTile e)
        {
            // The returned task is not awaited, so this handler returns before the request
            // completes.
            this.ViewModel.OnRequestClickedAsync(e);
        }

        private void AppDisplayOrderChanged(object sender, AppDisplayOrderChangedEventArgs e)
        {
            // A request for the order already in use changes nothing and leaves SelectedAppsOrder
            // in the args untouched.
            if (e.RequestedOrder == this.ViewModel.AppDisplayOrder)
            {
                return;
            }

            // The current order is copied into the args before SetAppDisplayOrder runs, so the
            // sender gets the order that was in place before the change.
            e.SelectedAppsOrder = this.ViewModel.AppDisplayOrder;
            this.ViewModel.SetAppDisplayOrder(e.RequestedOrder);
        }

        private void AppCategorySortingDropdownButton_SortOptionChanged(object sender, EventArgs e)
        {
            // Nothing is read from sender or args; SortEntitlements takes no argument and works
            // from state the view model already holds.
            this.ViewModel.SortEntitlements();
        }
    }
}

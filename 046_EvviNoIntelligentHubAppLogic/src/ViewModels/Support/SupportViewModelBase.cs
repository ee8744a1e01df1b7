using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Support
{

    /// <summary>
    /// View model base for supporting view model for IH.
    /// Handle Responsiveness of tab and header for resizing of window.
    /// </summary>
    public class SupportViewModelBase : ObservableObject
    {
        /// <summary>
        /// constructor to initial base class variable
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="uiDispatcher"></param>
        /// <param name="resourceLoader"></param>
        protected SupportViewModelBase(ILogger<SupportViewModelBase> logger, IUIDispatcher uiDispatcher,
                                        IResourceLoader resourceLoader)
        {
            this.logger = logger;
            this.UiDispatcher = uiDispatcher;
            this.ResourceLoader = resourceLoader;
        }

        /// <summary>
        /// Getter for uiDispatcher variable
        /// </summary>
        protected IUIDispatcher UiDispatcher { get; }

        /// <summary>
        /// Getter for ResourceLoader variable
        /// </summary>
        protected IResourceLoader ResourceLoader { get; }

        /// <summary>
        /// Getter and setter for logger variable
        /// </summary>
        protected ILogger<SupportViewModelBase> logger;

        /// <summary>
        /// This will set the tile width for each tile in gridview
        /// </summary>
        /// <param name="gridView"></param>
        [ExcludeFromCodeCoverage]
        public void OnGridViewSizeChanged(GridView gridView)
        {
            // Size changes can arrive before the items are laid out, so any failure here is
            // swallowed.
            try
            {
                foreach (var item in gridView.Items)
                {
                    // Items without a realized container, such as virtualized ones, are skipped
                    // and keep their old width.
                    var gridViewItem = gridView.ContainerFromItem(item) as GridViewItem;
                    if (gridViewItem is null)
                    {
                        continue;
                    }

                    if (gridViewItem.ContentTemplateRoot is not FrameworkElement rightSideAppTile)
                    {
                        continue;
                    }

                    // Calculate the tile width based on grid view width
                    double tileWidth = CalculateTileWidth(rightSideAppTile, gridViewItem, gridView);

                    // Update tile and container size
                    rightSideAppTile.Width = tileWidth;
                    // The container gets the same width as the tile, so that no gaps appear next
                    // to stretched tiles.
                    gridViewItem.Width = tileWidth;
                }
            }
            catch
            {
                //Can be ignored before UI application loading.
            }
        }
        /// <summary>
        /// Based on grid view current width, Compute current tile width
        /// </summary>
        /// <param name="tile"></param>
        /// <param name="gridViewItem"></param>
        /// <param name="gridView"></param>
        /// <returns></returns>
        [ExcludeFromCodeCoverage]
        private double CalculateTileWidth(FrameworkElement tile, FrameworkElement gridViewItem, GridView gridView)
        {
            try
            {
                // Maintain spacing between tiles in case there are multiple per row
                double spacing = tile.Margin.Left + tile.Margin.Right + gridViewItem.Margin.Left + gridViewItem.Margin.Right;
                // One tile's width is its minimum width plus the horizontal margins of both the
                // tile and its container.
                double oneTileWidth = gridViewItem.MinWidth + spacing;

                // The cast truncates toward zero. For example, 1000 / 320 gives 3 columns.
                var columnsPerRow = (int)(gridView.ActualWidth / oneTileWidth);

                // Ensure we have at least one column to avoid division by zero
                columnsPerRow = Math.Max(1, columnsPerRow);

                // Calculate the largest possible width for a tile based on number of items in a row
                double tileWidth = (int)(gridView.ActualWidth / columnsPerRow) - spacing;

                // Return the larger of the just calculated width and the user specified width to ensure that minimum width is honored
                return Math.Max(tileWidth, gridViewItem.MinWidth);
            }
            catch
            {
                // Use user defined size if we could not calculate
                return gridViewItem.MinWidth;
            }
        }
    }
}

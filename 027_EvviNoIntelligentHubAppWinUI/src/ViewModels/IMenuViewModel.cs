using System.Collections.ObjectModel;
using EvviNo.IntelligentHub.App.Logic.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.WinUI.ViewModels
{
    /// <summary>
    /// Interface for menu view model.
    /// </summary>
    public interface IMenuViewModel
    {
        /// <summary>
        /// Gets menus to be displayed in the menu.
        /// </summary>
        ObservableCollection<NavigationMenuUiModel> MenusSource { get; }

        /// <summary>
        /// Gets footer menu to be displayed in the menu.
        /// </summary>
        ObservableCollection<NavigationMenuUiModel> MenusSourceFooter { get; }

        /// <summary>
        /// Gets or sets 
        /// The currently selected menu item.
        /// </summary>
        NavigationMenuUiModel SelectedItem { get; set; }

        /// <summary>
        /// Update the user name in menu
        /// </summary>
        void UpdateUserName();

        /// <summary>
        /// Update the menu
        /// </summary>
        /// <param name="featureCustomizations">feature customizations</param>
        void UpdateMenu(FeatureCustomizationResponse featureCustomizations);

        /// <summary>
        /// Show the menu.
        /// </summary>
        /// <param name="isVisible">flag for menu visibility</param>
        void ShowMenu(bool isVisible);

        /// <summary>
        /// Navigate to the landing page
        /// </summary>
        void NavigateToLandingPage();

        /// <summary>
        /// Decides where to navigate based on the expName - the display name string.
        /// </summary>
        /// <param name="expName">the experience name for the intended destination</param>
        void NavigatePageHandler(object expName);
    }
}

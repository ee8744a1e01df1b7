/*
 * Holds one named section of the app catalog, made of its tiles and a display order. Replacing
 * either one raises a property change through SetProperty, so bound views refresh, while
 * AppSectionName raises none.
 */
using System.Collections.ObjectModel;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    public class AppCatalogSection : ObservableObject
    {
        public string AppSectionName { get; set; }

        private ObservableCollection<EntitlementTile> entitlements;
        public ObservableCollection<EntitlementTile> Entitlements
        {
            get { return entitlements; }
            // Only replacing the whole collection notifies here; tiles added or removed are
            // reported by the collection itself.
            set { SetProperty(ref entitlements, value); }
        }

        /// <summary>
        /// Starts at None until a caller sets another order.
        /// </summary>
        private AppDisplayOrder _appDisplayOrder = AppDisplayOrder.None;
        public AppDisplayOrder AppDisplayOrder
        {
            get { return _appDisplayOrder; }
            set { SetProperty(ref _appDisplayOrder, value); }
        }
    }
}

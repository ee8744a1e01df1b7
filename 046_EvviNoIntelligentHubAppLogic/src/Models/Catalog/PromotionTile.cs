/*
 * Pairs a promotional description with an EntitlementTile. Replacing either one notifies, while
 * changes inside the tile are raised by the tile itself.
 */
using Microsoft.Toolkit.Mvvm.ComponentModel;

namespace EvviNo.IntelligentHub.App.Logic.Models.Catalog
{
    public class PromotionTile : ObservableObject
    {
        string _description;

        EntitlementTile _entitlement;

        public string Description
        {
            get => _description;

            set => SetProperty(ref _description, value);
        }

        public EntitlementTile Entitlement
        {
            get => _entitlement;

            set => SetProperty(ref _entitlement, value);
        }
    }
}

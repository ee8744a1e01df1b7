/*
 * Event data carrying an EntitlementTile together with a free-form LaunchType string.
 */
using System;

namespace EvviNo.IntelligentHub.App.Logic.Models.Catalog
{
    public class HorizonLaunchEventArgs : EventArgs
    {
        public EntitlementTile Entitlement { get; set; }

        public string LaunchType { get; set; }

    }
}

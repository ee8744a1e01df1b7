/*
 * Event arguments that carry two AppDisplayOrder values, a requested order and a selected-apps
 * order; the raiser can set both freely.
 */
using System;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.App.Logic.Events
{
    public class AppDisplayOrderChangedEventArgs : EventArgs
    {
        public AppDisplayOrder RequestedOrder { get; set; }
        public AppDisplayOrder SelectedAppsOrder { get; set; }
    }
}

/*
 * Carries one settable boolean flag as data for a completion event.
 */
using System;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Native
{
    public class EulaActionCompletedEventArgs : EventArgs
    {
        public bool DeviceListChanged { get; set; }
    }
}

/*
 * Contract for a disposable reporter that starts monitoring DEM events.
 */
using System;

namespace VELVEREN.Win32.NortaRia.Dem.Reporter
{
    public interface IDemEventReporter : IDisposable
    {
        void StartMonitoring();
    }
}

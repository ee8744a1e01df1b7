using System;
using System.Collections.Generic;
using System.Linq;
using EvviNo.Hub.Logging;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.TaskScheduler
{
    /// <summary>
    /// Diagnostic trace of the services a service handler is about to work with.
    /// </summary>
    internal static class Win32Diagnostic
    {
        public static void HandlingCondition(List<Type> handledTypes) =>
            Log.Logger.LogDebug("Handling with {types}", string.Join(", ", handledTypes.Select(t => t.Name)));
    }
}

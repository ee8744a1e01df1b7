using System;
using System.Collections.Generic;

namespace Intel.Ccs.ClientCollector.Interfaces
{
    internal interface ICppVersionInstallationProvider
    {
        /// <summary>
        /// Get the cpp repackage installed versions
        /// </summary>
        /// <returns>The installed redistributable version</returns>
        HashSet<Version> GetCppInstalledVersions();
    }
}

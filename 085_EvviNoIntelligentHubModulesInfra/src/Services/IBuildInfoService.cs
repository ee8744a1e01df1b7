/*
 * Exposes a read-only BuildVersion; callers cannot assign it, only read it.
 */
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    public interface IBuildInfoService
    {
        /// <summary>
        /// Gets Xapp BuildVersion
        /// </summary>
        BuildVersion Version { get; }
    }
}

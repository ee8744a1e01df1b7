/*
 * Adds no members; it gives the privacy navigation service its own interface type.
 */
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.GDPR.Services
{
    public interface IGdprNavigationService : IHubNavigationService
    {
    }
}

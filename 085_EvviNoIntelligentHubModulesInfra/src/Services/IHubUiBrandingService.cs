/*
 * Single-method contract for applying branding to the Hub user interface.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    public interface IHubUiBrandingService
    {
        void ApplyBranding();
    }
}

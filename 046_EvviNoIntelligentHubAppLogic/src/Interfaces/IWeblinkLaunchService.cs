/*
 * Declares one asynchronous call that launches a web link URL.
 */
using System.Threading.Tasks;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IWeblinkLaunchService
    {
        Task LaunchWeblinkAsync(string weblinkUrl);
    }
}

/*
 * Declares an asynchronous lookup that returns the AppDetails data for one app id.
 */
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;

namespace EvviNo.IntelligentHub.App.Logic.Interfaces
{
    public interface IAppDetailsService
    {
        Task<AppDetails> GetAppDetailsAsync(string appId);
    }
}

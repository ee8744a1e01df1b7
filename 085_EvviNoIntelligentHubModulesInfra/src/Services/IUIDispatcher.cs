using System;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Services
{
    /// <summary>
    /// Interface for dispatch actions on UI
    /// </summary>
    public interface IUIDispatcher : IDisposable
    {
        /// <summary>
        /// Executes a chunk of code in a manner that is guaranteed to avoid cross-thread access
        /// problems in UWP.
        /// </summary>
        /// <param name="action"></param>
        void SafeAction(Action action);

        /// <summary>
        /// Executes a chunk of code in a manner that is guaranteed to avoid cross-thread access
        /// problems in UWP.
        /// </summary>
        /// <param name="action"></param>
        void SafeAction(Action action, DispatcherPriority priority);

        /// <summary>
        /// Executes a chunk of code in a manner that is guaranteed to avoid cross-thread access
        /// problems in UWP. Returns a Task that can be awaited on
        /// </summary>
        /// <param name="action"></param>
        Task SafeActionAsync(Action action);

        /// <summary>
        /// Executes a chunk of code in a manner that is guaranteed to avoid cross-thread access
        /// problems in UWP. Returns a Task that can be awaited on
        /// </summary>
        /// <param name="action"></param>
        Task SafeActionAsync(Action action, DispatcherPriority priority);

        /// <summary>
        /// Executes a chunk of code in a manner that is guaranteed to avoid cross-thread access
        /// problems in UWP. Returns a Task that can be awaited on
        /// </summary>
        /// <param name="func"></param>
        Task<T> SafeFuncAsync<T>(Func<T> func);

        /// <summary>
        /// Executes a chunk of code in a manner that is guaranteed to avoid cross-thread access
        /// problems in UWP. Returns a Task that can be awaited on
        /// </summary>
        /// <param name="func"></param>
        Task<T> SafeFuncAsync<T>(Func<T> func, DispatcherPriority priority);
    }
}

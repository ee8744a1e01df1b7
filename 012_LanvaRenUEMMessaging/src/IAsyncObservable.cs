using System;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Provides a mechanism for receiving push-based notification of <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">
    /// Type of value being observed.
    /// </typeparam>
    public interface IAsyncObservable<out T>
    {
        /// <summary>
        /// Subscribes observer for receiving <typeparamref name="T"/>.
        /// </summary>
        /// <param name="observer"><see cref="IObserver{T}"/> implementation.</param>
        /// <returns>An instance of <see cref="IDisposable"/> allowing to unsubscribe.</returns>
        IDisposable Subscribe(IAsyncObserver<T> observer);
    }
}

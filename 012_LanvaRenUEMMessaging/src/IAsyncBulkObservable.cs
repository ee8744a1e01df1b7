using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.Messaging
{
    /// <summary>
    /// Provides a mechanism for receiving push-based notification of a list of <typeparamref name="T"/>.
    /// </summary>
    /// <typeparam name="T">
    /// Type of value being observed.
    /// </typeparam>
    public interface IAsyncBulkObservable<out T>
    {
        /// <summary>
        /// Subscribes observer for receiving a bulk (bunch) of <typeparamref name="T"/>.
        /// Callback to observer method can be arbitrary between <paramref name="interval" /> and <paramref name="limit" />.
        /// </summary>
        /// <param name="observer"><see cref="IObserver{T}"/> implementation.</param>
        /// <param name="interval">A TimeSpan representing the maximum interval to wait to receive a bunch of values.</param>
        /// <param name="limit">An integer representing maximum number of values to include in one bunch.</param>
        /// <returns>An instance of <see cref="IDisposable"/> allowing to unsubscribe.</returns>
        IDisposable Subscribe(IAsyncObserver<IReadOnlyList<T>> observer, TimeSpan? interval = default, int? limit = default);
    }
}

/*
 * Implements the state watcher with subscriptions that do nothing. Both Subscribe overloads ignore
 * their arguments and return a new disposable whose disposal has no effect.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace EvviNo.Hub.DeviceState
{
    [ExcludeFromCodeCoverage]
    public class StateWatcher : IStateWatcher
    {
        public IDisposable Subscribe(string qualifiedName, IObserver<IStateInfo> observer)
        {
            return new Unsubscriber();
        }

        public IDisposable Subscribe(IObserver<IStateInfo> observer)
        {
            return new Unsubscriber();
        }

        private class Unsubscriber : IDisposable
        {
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            /// <summary>
            /// This is the standard dispose pattern with nothing to release.
            /// </summary>
            protected virtual void Dispose(bool disposing)
            {
            }
        }
    }
}

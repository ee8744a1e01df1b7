/*
 * An observable of state info that can also be subscribed to with a qualified name.
 */
using System;

namespace EvviNo.Hub.DeviceState
{
    public interface IStateWatcher : IObservable<IStateInfo>
    {
        IDisposable Subscribe(string qualifiedName, IObserver<IStateInfo> observer);
    }
}

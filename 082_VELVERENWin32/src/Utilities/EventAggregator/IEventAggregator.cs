/*
 * Generic publish/subscribe: Publish takes a TEvent value, and GetEvent exposes an IObservable of
 * the same type.
 */
using System;

namespace VELVEREN.Win32.Utilities.EventAggregator
{
	public interface IEventAggregator
	{
		IObservable<TEvent> GetEvent<TEvent>();

		void Publish<TEvent>(TEvent sampleEvent);
	}
}

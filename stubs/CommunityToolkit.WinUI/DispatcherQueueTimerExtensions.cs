// Stand-in for CommunityToolkit.WinUI's DispatcherQueueTimer extensions (not served): Debounce runs
// the action once the interval has passed without another call on the same timer.
using System;
using System.Runtime.CompilerServices;
using Microsoft.UI.Dispatching;
using Windows.Foundation;

namespace CommunityToolkit.WinUI.UI
{
    public static class DispatcherQueueTimerExtensions
    {
        private static readonly ConditionalWeakTable<DispatcherQueueTimer, TypedEventHandler<DispatcherQueueTimer, object>> Handlers = new();

        public static void Debounce(this DispatcherQueueTimer timer, Action action, TimeSpan interval)
        {
            timer.Stop();
            if (Handlers.TryGetValue(timer, out var previous))
            {
                timer.Tick -= previous;
                Handlers.Remove(timer);
            }

            TypedEventHandler<DispatcherQueueTimer, object> handler = (sender, args) =>
            {
                sender.Stop();
                action();
            };
            Handlers.Add(timer, handler);
            timer.Tick += handler;
            timer.Interval = interval;
            timer.Start();
        }
    }
}

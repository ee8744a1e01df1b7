/*
 * Commits a subscriber's offset without letting any failure escape. For Subscriber this failure is
 * the SubscribeException from Commit, and it is reported through the given error subject instead.
 */
namespace LanvaRen.UEM.Messaging.DbPersistentQueue
{
    using System;
    using System.Reactive.Subjects;

    internal static class SubscriberExtensions
    {
        internal static void SafeCommit<TMessage>(this ISubscriber<TMessage> subscriber, Subject<Exception> errorSubject)
            where TMessage : IMessageBase
        {
            try
            {
                subscriber.Commit();
            }
            catch (Exception ex)
            {
                errorSubject.OnNext(ex);
            }
        }
    }
}

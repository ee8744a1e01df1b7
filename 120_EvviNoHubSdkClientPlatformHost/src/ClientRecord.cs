/*
 * Holds the host's per-client state: identity, protocol, admin flag, registrations and their
 * semaphore, request and subscription buffers, handler and cancellation source. Disposal cancels
 * the token, then disposes and clears each owned disposable and marks the record disposed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks.Dataflow;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.Sdk.ClientPlatform.Host
{
    internal class ClientRecord : DisposableBase
    {
        public string             Id                    { get; set; }
        public string             Location              { get; set; }
        public IpcProtocol        Protocol              { get; set; }
        public bool?              IsAdmin               { get; set; }
        public SemaphoreSlim      RegistrationsSync     { get; set; }
        public List<RegistrationItem> Registrations     { get; set; }
        public BufferBlock<HubMessage> RequestBuffer    { get; set; }
        public BufferBlock<Subscription> SubscriptionBuffer { get; set; }
        public IProtocolHandler   Handler               { get; set; }
        public CancellationTokenSource Cancellation     { get; set; }
        public DateTime           DisconnectedTimestamp { get; set; }
        public ManualResetEvent   IsAdminBusyEvent      { get; set; }    

        public PendingConnectionRecord PendingConnection { get; set; }

        /// <summary>
        /// True only while DisconnectedTimestamp equals DateTime.MaxValue; any other value,
        /// including the default DateTime.MinValue, counts as disconnected.
        /// </summary>
        public bool Connected => DisconnectedTimestamp == DateTime.MaxValue;

        /// <summary>
        /// Set once the record is disposed.
        /// </summary>
        public bool Disposed { get; private set; }


        protected override void OnDispose()
        {
            Disposed = true;

            // Cancellation is signalled before the source is disposed, since Cancel on a disposed
            // CancellationTokenSource throws.
            Cancellation?.Cancel();

            RegistrationsSync?.Dispose();
            // Each member is set to null after disposal, so a repeated teardown skips it through
            // the null-conditional call.
            RegistrationsSync = null;

            Handler?.Dispose();
            Handler = null;

            Cancellation?.Dispose();
            Cancellation = null;

            IsAdminBusyEvent?.Dispose();
            IsAdminBusyEvent = null;
        }
    }
}

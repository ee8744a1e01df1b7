/*
 * Tracks whether a branding logo should be shown, driven entirely by ApplyBrandingEvent messages.
 * The constructor validates its dependencies and subscribes, each message's Value is written to
 * IsBrandingLogoAvailable through the UI dispatcher, and Dispose removes the subscription.
 */
using System;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.Logic.ViewModels
{
    public class HubImageControlViewModel : ObservableObject, IHubImageControlViewModel, IDisposable
    {
        private bool isBrandingLogoAvailable;
        private bool disposedValue;

        public HubImageControlViewModel(IUIDispatcher uiDispatcher, IMessenger messenger)
        {
            Validator.ValidateObject(uiDispatcher, nameof(uiDispatcher));
            Validator.ValidateObject(messenger, nameof(messenger));

            this.UiDispatcher = uiDispatcher;
            this.Messenger = messenger;

            // Runs after Messenger is assigned, because Subscribe registers through that property.
            Subscribe();
        }

        /// <summary>
        /// Subscribe to the events.
        /// </summary>
        private void Subscribe()
        {
            this.Messenger.Register<HubImageControlViewModel, ApplyBrandingEvent>(this, (obj, @event) =>
            {
                this.IsBrandingLogoAvailable = @event.Value;
            });
        }

        private IUIDispatcher UiDispatcher { get; }

        private IMessenger Messenger { get; }

        public bool IsBrandingLogoAvailable
        {
            get => this.isBrandingLogoAvailable;
            // Only code in this assembly can set the value; the write and its change notification
            // run inside UiDispatcher.SafeAction.
            internal set => this.UiDispatcher.SafeAction(() => this.SetProperty(ref this.isBrandingLogoAvailable, value));
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Unregister the messenger.
                    this.Messenger.Unregister<ApplyBrandingEvent>(this);
                }

                this.disposedValue = true;
            }
        }

        /// <summary>
        /// The finalizer passes false, so it only marks the instance disposed and never touches the
        /// messenger; unregistering needs an explicit Dispose call.
        /// </summary>
        ~HubImageControlViewModel()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            // After the explicit cleanup the finalizer has nothing left to do, so it is
            // suppressed.
            GC.SuppressFinalize(this);
        }
    }
}

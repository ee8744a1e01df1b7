using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to notify Hub view when a tenant's customization changes.
    /// </summary>
    public class TenantCustomizationsChangedEvent : ValueChangedMessage<TenantCustomizationChangeStatus>
    {
        /// <summary>
        /// Initializes an instance of <see cref="TenantCustomizationsChangedEvent"/>
        /// </summary>
        /// <param name="value">Tenant customization change status.</param>
        public TenantCustomizationsChangedEvent(TenantCustomizationChangeStatus value) : base(value)
        {
        }
    }
}

using System.Collections.Generic;
using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Events.Catalog;

/// <summary>
/// Entitlements Changed Event.
/// </summary>
public class EntitlementsChangedEvent : ValueChangedMessage<IEnumerable<Entitlement>>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="EntitlementsChangedEvent"/> class.
    /// </summary>
    /// <param name="value">Value is <see cref="IEnumerable{T}"/>.</param>
    public EntitlementsChangedEvent(IEnumerable<Entitlement> value)
        : base(value)
    {
    }
}

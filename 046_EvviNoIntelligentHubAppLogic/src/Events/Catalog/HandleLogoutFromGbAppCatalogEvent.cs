using System.Collections.Generic;
using Microsoft.Toolkit.Mvvm.Messaging.Messages;

namespace EvviNo.IntelligentHub.App.Logic.Events.Catalog;

/// <summary>
/// Logout from GB AppCatalog Event.
/// </summary>
public class HandleLogoutFromGbAppCatalogEvent : ValueChangedMessage<Dictionary<string, string>>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="HandleLogoutFromGbAppCatalogEvent"/> class.
    /// </summary>
    /// <param name="value">Value is key value pair dictionary.</param>
    public HandleLogoutFromGbAppCatalogEvent(Dictionary<string, string> value)
        : base(value)
    {
    }
}

/*
 * Checks an EventLog and returns failure with a message for a null event or for an id that is
 * empty or unreadable, since GetUuidSafe maps both of those to Guid.Empty. Any other event gets
 * success with an empty message.
 */
using LanvaRen.UEM.EventLog.Client.Extension;
using LanvaRen.UEM.SchemaRegistry.V1.Uem;
using System;

namespace LanvaRen.UEM.EventLog.Client;

using EventLog = LanvaRen.UEM.SchemaRegistry.V1.Uem.EventLog;

public interface IValidator
{
    (bool Success, string ErrorMessage) Validate(EventLog message);
}

internal class Validator : IValidator
{
    public (bool Success, string ErrorMessage) Validate(EventLog message)
    {
        var errorMessage = string.Empty;

        if (message == default)
        {
            errorMessage = "Null or empty request.";
            return (false, errorMessage);
        }

        if (message.GetUuidSafe() == Guid.Empty)
        {
            errorMessage = "Null or empty Event ID is not allowed.";
            return (false, errorMessage);
        }

        return (true, errorMessage);
    }
}

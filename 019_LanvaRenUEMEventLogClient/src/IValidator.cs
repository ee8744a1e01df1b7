/*
 * Checks an event log record and returns whether it is valid, with a reason.
 */
using LanvaRen.UEM.SchemaRegistry.V1.Uem;

namespace LanvaRen.UEM.EventLog.Client
{
    public interface IValidator
    {
        (bool isValid, string reason) Validate(SchemaRegistry.V1.Uem.EventLog message);
    }
}

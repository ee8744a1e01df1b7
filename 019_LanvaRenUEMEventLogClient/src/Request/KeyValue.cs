/*
 * One term match that pairs an event log field with a value and its SearchCriteria.
 */
namespace LanvaRen.UEM.EventLog.Client.Request;

public class KeyValue
{
    public EventLogField Key { get; set; }
    public string Value { get; set; }
    public SearchCriteria SearchCriteria { get; set; }
}

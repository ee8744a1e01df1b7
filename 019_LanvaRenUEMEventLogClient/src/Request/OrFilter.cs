/*
 * Member-less Filter subtype; the base constructor sets its FilterType to "OrFilter".
 */
namespace LanvaRen.UEM.EventLog.Client.Request;

public class OrFilter: Filter
{
}

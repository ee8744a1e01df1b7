/*
 * Member-less Filter subtype; the base constructor sets its FilterType to "AndFilter".
 */
namespace LanvaRen.UEM.EventLog.Client.Request;

public class AndFilter : Filter
{
}

/*
 * Filter tree node: FilterType gets the runtime subclass name, such as "OrFilter", and Filters
 * holds nested child filters.
 */
using System.Collections.Generic;

namespace LanvaRen.UEM.EventLog.Client.Request;

public abstract class Filter
{
    public Filter()
    {
        FilterType = GetType().Name;
    }

    public string FilterType { get; set; }

    public List<Filter> Filters { get; set; }

    public List<KeyValue> TermMatch { get; set; }
}

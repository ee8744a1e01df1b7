/*
 * Provides extension methods that build an EventLogQuery and its nested filter tree in place. Init
 * creates the query, and the sort and date methods set its fields. And/Or append a new AndFilter
 * or OrFilter, then let a caller-supplied function fill it. The same And/Or pattern on Filter
 * nests groups inside groups, and Add appends term matches to a filter. Each method changes and
 * returns the object it was given, so Build just returns the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.EventLog.Client.Request;

namespace LanvaRen.UEM.EventLog.Client.Builder
{
    public static class EventLogQueryBuilder
    {
        public static EventLogQuery Init()
        {
            return new EventLogQuery();
        }

        public static EventLogQuery SortBy(this EventLogQuery query,
            Request.EventLogField sortCriteria,
            Request.SortOrder sortOrder)
        {
            if (query.SortBy == null)
            {
                query.SortBy = new Dictionary<Request.EventLogField, Request.SortOrder>();
            }

            // Assigning through the indexer means that sorting by the same field again overwrites
            // its earlier order instead of adding a second entry.
            query.SortBy[sortCriteria] = sortOrder;
            return query;
        }

        public static EventLogQuery SetStartDate(this EventLogQuery query,
            DateTimeOffset startDate)
        {
            query.StartDate = startDate;
            return query;
        }

        public static EventLogQuery SetEndDate(this EventLogQuery query,
            DateTimeOffset endDate)
        {
            query.EndDate = endDate;
            return query;
        }

        /// <summary>
        /// Example: query.And(f =&gt; f.Add(EventLogField.DeviceUUID, "d").Or(o =&gt;
        /// o.Add(EventLogField.EventAction, "x"))) leaves Filters holding one AndFilter. That
        /// AndFilter has TermMatch [DeviceUUID = "d"] and Filters [OrFilter with TermMatch
        /// [EventAction = "x"]].
        /// </summary>
        public static EventLogQuery And(this EventLogQuery query, Func<Filter, Filter> andFunc)
        {
            query.AddFilter<AndFilter>(andFunc);
            return query;
        }

        public static EventLogQuery Or(this EventLogQuery query, Func<Filter, Filter> orFunc)
        {
            query.AddFilter<OrFilter>(orFunc);
            return query;
        }

        /// <summary>
        /// The new filter is added to the list before the function runs, and the function's return
        /// value is ignored, so only changes made to the passed filter count.
        /// </summary>
        private static void AddFilter<T>(this EventLogQuery query, Func<Filter, Filter> func)
            where T : Filter, new()
        {
            if (query.Filters == null)
            {
                query.Filters = new List<Filter>();
            }

            var filter = new T();
            query.Filters.Add(filter);
            func.Invoke(filter);
        }

        public static Filter Add(this Filter filter,
            params KeyValue[] keyValues)
        {
            // An empty call returns before creating TermMatch, so the list stays null if nothing
            // was ever added.
            if (keyValues.Length == 0)
            {
                return filter;
            }

            if (filter.TermMatch == null)
            {
                filter.TermMatch = new List<KeyValue>();
            }

            filter.TermMatch.AddRange(keyValues.ToList());
            return filter;
        }

        /// <summary>
        /// Matches exactly by default. Each call appends one term, so repeating a key produces
        /// several terms for it.
        /// </summary>
        public static Filter Add(this Filter filter,
            EventLogField key,
            string value,
            SearchCriteria searchCriteria = SearchCriteria.Equals)
        {
            if (filter.TermMatch == null)
            {
                filter.TermMatch = new List<KeyValue>();
            }

            filter.TermMatch.Add(new KeyValue
            {
                Key = key,
                Value = value,
                SearchCriteria = searchCriteria
            });
            return filter;
        }

        public static Filter And(this Filter filter, Func<Filter, Filter> andFunc)
        {
            filter.AddFilter<AndFilter>(andFunc);
            return filter;
        }

        public static Filter Or(this Filter filter, Func<Filter, Filter> orFunc)
        {
            filter.AddFilter<OrFilter>(orFunc);
            return filter;
        }

        /// <summary>
        /// Works like the query-level AddFilter but nests the new group inside this filter's own
        /// Filters list.
        /// </summary>
        private static void AddFilter<T>(this Filter filter, Func<Filter, Filter> func)
            where T : Filter, new()
        {
            if (filter.Filters == null)
            {
                filter.Filters = new List<Filter>();
            }

            var innerFilter = new T();
            filter.Filters.Add(innerFilter);
            func.Invoke(innerFilter);
        }

        public static EventLogQuery Build(this EventLogQuery query)
        {
            return query;
        }
    }
}

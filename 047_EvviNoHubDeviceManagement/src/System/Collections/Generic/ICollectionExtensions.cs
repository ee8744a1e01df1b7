/*
 * Joins the console reports of a collection of models into one string. Items whose report is null
 * or empty are skipped, and the separator goes only between kept reports.
 */
using System.Text;

using EvviNo.Hub.Device.Management.Models;

namespace System.Collections.Generic
{
    public static class ICollectionExtensions
    {
        public static string Stringify<T>(this ICollection<T> collection, char separator) where T : IReportToConsole
        {
            var result = new StringBuilder();
            foreach (var item in collection)
            {
                var itemReport = item.ReportToConsole();
                if (!string.IsNullOrEmpty(itemReport))
                {
                    // Checking the builder's length instead of a loop index keeps a skipped first
                    // item from leaving a leading separator: reports "A", "", "B" with ',' give
                    // "A,B".
                    if (result.Length > 0)
                    {
                        result.Append(separator);
                    }
                    result.Append(itemReport);
                }
            }
            return result.ToString();
        }
    }
}

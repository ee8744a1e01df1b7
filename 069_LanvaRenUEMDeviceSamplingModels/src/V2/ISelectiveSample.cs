/*
 * Declares two settable lists of string-to-string dictionaries, named for replacing and for
 * deleting entries by identifier.
 */
using System.Collections.Generic;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    public interface ISelectiveSample
    {
        List<Dictionary<string, string>> ReplaceByIdentifiers { get; set; }
        List<Dictionary<string, string>> DeleteByIdentifiers { get; set; }
    }
}

/*
 * Contract for one cached BIOS attribute; DcimCache uses its raw and described current values,
 * read-only flag and TryGetValue lookup to skip or rewrite writes.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Bios
{
    public interface IBiosAttribute
    {
        bool TryGetValue(string inValue, out string realValue);
        bool IsReadOnly { get; set; }
        string AttributeName { get; set; }
        string CurrentValue { get; set; }
        string CurrentValueDescription { get; set; }
        IList<(string Description, string Value)> PossibleValues { get; set; }
    }
}

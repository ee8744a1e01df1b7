/*
 * Pairs an update Id with an integer hash of its system entry.
 */
using System;

namespace Core.Model
{
     public class WindowsUpdateModel
    {
        public Guid Id { get; set; }

        public int SystemEntryHash { get; set; }
    }
}

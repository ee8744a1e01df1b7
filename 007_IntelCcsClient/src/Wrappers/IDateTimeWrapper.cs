/*
 * Supplies the current UTC time through a method that can be replaced.
 */
using System;

namespace Intel.Ccs.Client.Wrappers
{
    internal interface IDateTimeWrapper
    {
        DateTime UtcNow();
    }
}

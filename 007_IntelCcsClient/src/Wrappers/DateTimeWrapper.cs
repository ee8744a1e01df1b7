/*
 * Gives the access token cache the current UTC time through an interface.
 */
namespace Intel.Ccs.Client.Wrappers
{
    using System;

    internal class DateTimeWrapper : IDateTimeWrapper
    {
        public DateTime UtcNow()
        {
            return DateTime.UtcNow;
        }
    }
}

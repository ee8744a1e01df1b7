/*
 * Shared email and phone validation patterns plus a timeout.
 */
using System;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants
{
    public static class RegexPatterns
    {
        public const string EmailRegexPattern = @"^[^@\s]+@[^@\s]+\.[^@\s]+$";

        /// <summary>
        /// Needs a plus then 5 to 17 digits, e.g. +15551234567.
        /// </summary>
        public const string PhoneRegexPattern = @"^\+[0-9]{1,3}[0-9]{4,14}(?:x.+)?$";
        public const Int32 TimeOut = 1000;
    }
}

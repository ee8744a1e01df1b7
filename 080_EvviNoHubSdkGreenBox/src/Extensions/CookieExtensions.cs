/*
 * Parses one Set-Cookie style string. GetCookieNameValue splits it at the first ';' into a
 * name=value pair and an attribute remainder, and ParseCookie turns that result into a
 * System.Net.Cookie. ParseCookie reads only the Domain, Expires, HttpOnly and Path attributes.
 * Input without a non-blank name and value yields null instead of a cookie.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json;

namespace EvviNo.Hub.Sdk.GreenBox.Extensions
{
    /// <summary>
    /// Object for Cookie Parsing
    /// </summary>
    public static class CookieExtensions
    {
        /// <summary>
        /// Parses Cookie Name and Value
        /// </summary>
        /// <param name="cookieString">The raw cookie string.</param>
        /// <returns>Tuple Name, Value and Parts</returns>
        public static (string Name, string Value, string the3rdPart) GetCookieNameValue(this string cookieString)
        {
            string name = string.Empty;
            string value = string.Empty;
            string the3rdPart = string.Empty;

            // Any exception, including the one a null string causes, is swallowed, so the caller
            // then gets three empty strings.
            try
            {
                int index = cookieString.IndexOf(';');
                // With no ';', the whole string is the name=value part and the remainder stays
                // empty.
                if (index == -1) index = cookieString.Length;

                string the1stPart = cookieString.Substring(0, index).Trim();
                if (cookieString.Length > index)
                    the3rdPart = cookieString.Substring(index + 1).Trim();

                index = the1stPart.IndexOf('=');
                // The split is at the first '=' only, so a value may itself contain '='. With no
                // '=', name and value stay empty. For example, "SID=abc; Path=/" gives name "SID",
                // value "abc" and remainder "Path=/".
                if (index > -1)
                {
                    name = the1stPart.Substring(0, index).Trim();
                    value = the1stPart.Substring(index + 1).Trim();
                }
            }
            catch
            {
                // Ignore
            }

            return (name, value, the3rdPart);
        }

        /// <summary>
        /// Parses a cookie string into a class object.
        /// </summary>
        /// <param name="cookieString">The raw cookie string.</param>
        /// <returns>A cookie object or null.</returns>
        public static Cookie ParseCookie(this string cookieString)
        {
            var (name, value, the3rdPart) = GetCookieNameValue(cookieString);

            // Both name and value must be non-blank, otherwise null is returned.
            if (!string.IsNullOrWhiteSpace(name) && !string.IsNullOrWhiteSpace(value))
            {
                var cookie = new Cookie
                {
                    Name = name,
                    Value = value,
                };

                string[] subparts = the3rdPart.Split(';');
                // Each attribute is split on every '='. Keys are trimmed and lower-cased,
                // unrecognised attributes such as Secure are ignored, and an empty remainder gives
                // a single empty key that matches nothing.
                foreach (string[] subparts1 in subparts.Cast<string>().Select(part => part.Split('=')).Select(subparts => subparts))
                {
                    switch (subparts1[0].Trim().ToLowerInvariant())
                    {
                        case "domain":
                            cookie.Domain = subparts1[1];
                            break;
                        case "expires":
                            // A date that does not parse leaves Expires at its default value.
                            if (DateTime.TryParse(subparts1[1], out DateTime result))
                            {
                                cookie.Expires = result;
                                break;
                            }

                            break;
                        case "httponly":
                            cookie.HttpOnly = true;
                            break;
                        case "path":
                            cookie.Path = subparts1[1];
                            break;
                    }
                }

                return cookie;
            }

            return null;
        }
    }
}

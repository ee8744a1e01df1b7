/*
 * Turns a cookie header string such as "sid=abc; Path=/; HttpOnly" into a System.Net.Cookie.
 * GetCookieNameValue cuts the text at the first ';' into a name=value part and an attribute tail,
 * then splits the first part at its first '='. ParseCookie builds the Cookie from those pieces and
 * reads the domain, expires, httponly and path attributes from the tail. It returns null when the
 * name or value comes out blank.
 */
using System;
using System.Net;

namespace EvviNo.IntelligentHub.App.WinUI.Extensions
{
    public static class CookieExtensions
    {
        /// <summary>
        /// Gets cookie name value
        /// </summary>
        /// <param name="cookieString">Cookie value</param>
        /// <returns>Returns cookie name value</returns>
        public static (string name, string value, string attributes) GetCookieNameValue(this string cookieString)
        {
            string name = string.Empty, value = string.Empty, attributes = string.Empty;
            try
            {
                // With no ';' the whole string is the name=value part. For "sid=abc; Path=/" the
                // cut lands at index 7, leaving "sid=abc".
                var extractEndIndex = cookieString.IndexOf(';');

                if (extractEndIndex == -1)
                {
                    extractEndIndex = cookieString.Length;
                }

                string namevalue = cookieString.Substring(0, extractEndIndex).Trim();

                // This is only true when a ';' was found, because otherwise the index equals the
                // length and attributes stays empty.
                if (cookieString.Length > extractEndIndex)
                {
                    attributes = cookieString.Substring(extractEndIndex + 1).Trim();
                }

                // Only the first '=' splits, so "a=b=c" gives name "a" and value "b=c". Text
                // without '=' leaves both empty.
                extractEndIndex = namevalue.IndexOf('=');

                if (extractEndIndex > -1)
                {
                    name = namevalue.Substring(0, extractEndIndex).Trim();
                    value = namevalue.Substring(extractEndIndex + 1).Trim();
                }
            }
            catch
            {
            }
            return (name, value, attributes);
        }

        /// <summary>
        /// Parses cookie string
        /// </summary>
        /// <param name="cookieString">cookie header</param>
        /// <returns>Returns cookie model</returns>
        public static Cookie ParseCookie(this string cookieString)
        {
            var (name, value, attributes) = cookieString.GetCookieNameValue();

            if (!(string.IsNullOrWhiteSpace(name) || string.IsNullOrWhiteSpace(value)))
            {
                Cookie responseCookie = new()
                {
                    Name = name,
                    Value = value
                };

                // An empty tail splits into one empty entry, which matches no case below.
                var attributesArray = attributes.Split(';');

                foreach (var attributeValue in attributesArray)
                {
                    // A value holding a further '=' is cut at it, and the parts are not trimmed
                    // before assignment.
                    var attributeName = attributeValue.Split('=');

                    // Attribute names are matched case-insensitively, so "Path" or "HttpOnly"
                    // are handled the same as their lower-case forms.
                    switch (attributeName[0].Trim().ToLowerInvariant())
                    {
                        case "domain":
                            responseCookie.Domain = attributeName[1];
                            break;
                        case "expires":
                            // An expiry that DateTime cannot parse leaves Expires at its default.
                            if (DateTime.TryParse(attributeName[1], out DateTime dt))
                            {
                                responseCookie.Expires = dt;
                            }
                            break;
                        case "httponly":
                            // The flag is set by the attribute's presence alone. Attributes not
                            // listed here, such as Secure or Max-Age, are dropped.
                            responseCookie.HttpOnly = true;
                            break;
                        case "path":
                            responseCookie.Path = attributeName[1];
                            break;
                    }
                }
                return responseCookie;
            }
            return null;
        }
    }
}

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Models
{
    /// <summary>
    /// A collection of key/value pairs that represent parameters to include on a navigation request.
    /// </summary>
    public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>
        /// Identify a request's target by the Page or View's name
        /// </summary>
        public const string PageToNavigate = "pageName";
        public const string Parameter = "param";
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationParameters"/> class.
        /// </summary>
        public NavigationParameters()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NavigationParameters"/> class.
        /// </summary>
        /// <param name="query">Query string.</param>
        public NavigationParameters(string query)
        {
            // This is a port of the logic from Uri for parsing query strings into key/value pairs.
            if (string.IsNullOrWhiteSpace(query))
            {
                // Null, empty or whitespace input leaves the collection empty.
                return;
            }

            int queryLength = query.Length;
            int equalIndex = -1;
            // A leading '?' is skipped so "?a=1&b=2" and "a=1&b=2" parse to the same two entries.
            int startIndex = (query.Length > 0 && query[0] == '?') ? 1 : 0;
            int i = startIndex;

            for (; i < queryLength; ++i)
            {
                char ch = query[i];

                // Only the first '=' in a segment splits key from value, so "a=b=c" gives key "a"
                // and value "b=c".
                if ((ch == '=') && (equalIndex < 0))
                {
                    equalIndex = i;
                }
                else if (ch == '&')
                {
                    this.ProcessKeyValue(query, startIndex, equalIndex, i);
                    startIndex = i + 1;
                    equalIndex = -1;
                }
            }

            // The text after the last '&' is never followed by a separator, so it is processed
            // here; a trailing '&' yields an empty segment that is dropped.
            this.ProcessKeyValue(query, startIndex, equalIndex, queryLength);
        }

        /// <summary>
        /// Takes the segment from startIndex to endIndex; equalIndex is the index of its first '=', or
        /// negative when it has none.
        /// </summary>
        private void ProcessKeyValue(string query, int startIndex, int equalIndex, int endIndex)
        {
            string key = null;
            string value;
            if (equalIndex >= 0)
            {
                key = query.Substring(startIndex, equalIndex - startIndex);
                value = query.Substring(equalIndex + 1, (endIndex - equalIndex) - 1);
            }
            else
            {
                value = query.Substring(startIndex, endIndex - startIndex);
            }

            // Segments without '=' such as "flag" in "flag&a=1" are dropped, and values are always
            // added as strings.
            if (key != null)
            {
                this.Add(Uri.UnescapeDataString(key), Uri.UnescapeDataString(value));
            }
        }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        public int Count
        {
            get
            {
                return this._entries.Count;
            }
        }

        /// <summary>
        /// Gets the keys.
        /// </summary>
        /// <value>
        /// The keys.
        /// </value>
        public IEnumerable<string> Keys
        {
            get
            {
                return this._entries.Select(x => x.Key);
            }
        }

        /// <summary>
        /// Gets the <see cref="object"/> with the specified key.
        /// </summary>
        /// <value>
        /// The <see cref="object"/>.
        /// </value>
        /// <param name="key">The key.</param>
        /// <returns>The value for the parameter.</returns>
        public object this[string key]
        {
            // Returns null both for a missing key and for a key stored with a null value.
            get
            {
                foreach (var entry in this._entries)
                {
                    int compareResult = string.Compare(entry.Key, key, StringComparison.Ordinal);
                    if (compareResult == 0)
                    {
                        return entry.Value;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns><see cref="T:System.Collections.Generic.IEnumerator`1"/> that can be used to iterate through the collection.</returns>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return this._entries.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator"/> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Adds the specified key and value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void Add(string key, object value)
        {
            this._entries.Add(new KeyValuePair<string, object>(key, value));
        }

        /// <summary>
        /// Determines whether the specified key contains key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>
        /// <c>true</c> if the specified key contains key; otherwise, <c>false</c>.
        /// </returns>
        public bool ContainsKey(string key)
        {
            foreach (var entry in this._entries)
            {
                int compareResult = string.Compare(entry.Key, key, StringComparison.Ordinal);
                if (compareResult == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <typeparam name="T">Value type to return</typeparam>
        /// <param name="key">The key.</param>
        /// <returns>The value for the key parameter if found, or default of T.</returns>
        public T GetValue<T>(string key)
        {
            foreach (var entry in this._entries)
            {
                int compareResult = string.Compare(entry.Key, key, StringComparison.Ordinal);
                if (compareResult == 0)
                {
                    if (entry.Value == null)
                    {
                        return default(T);
                    }

                    // Exact type and assignable type are cast directly; anything else goes through
                    // Convert.ChangeType, which throws when no conversion exists, e.g. "abc" as
                    // int.
                    if (entry.Value.GetType() == typeof(T))
                    {
                        return (T)entry.Value;
                    }

                    if (typeof(T).GetTypeInfo().IsAssignableFrom(entry.Value.GetType().GetTypeInfo()))
                    {
                        return (T)entry.Value;
                    }

                    return (T)Convert.ChangeType(entry.Value, typeof(T));
                }
            }

            return default(T);
        }

        /// <summary>
        /// Tries the value.
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns><see langword="true" /> if the parameter was found and converted, otherwise <see langword="false" />.</returns>
        public bool TryGetValue<T>(string key, out T value)
        {
            // Returns true once the key is found even if its value is null, so true does not imply
            // a non-default value; a failed conversion throws instead of returning false.
            foreach (var entry in this._entries)
            {
                int compareResult = string.Compare(entry.Key, key, StringComparison.Ordinal);
                if (compareResult == 0)
                {
                    if (entry.Value == null)
                    {
                        value = default(T);
                    }
                    else if (entry.Value.GetType() == typeof(T))
                    {
                        value = (T)entry.Value;
                    }
                    else if (typeof(T).GetTypeInfo().IsAssignableFrom(entry.Value.GetType().GetTypeInfo()))
                    {
                        value = (T)entry.Value;
                    }
                    else
                    {
                        value = (T)Convert.ChangeType(entry.Value, typeof(T));
                    }

                    return true;
                }
            }

            value = default(T);
            return false;
        }

        /// <summary>
        /// Gets the list of the values matching the supplied key
        /// </summary>
        /// <typeparam name="T">The value type.</typeparam>
        /// <param name="key">The key.</param>
        /// <returns>List of values matching the supplied key</returns>
        public IEnumerable<T> GetValues<T>(string key)
        {
            List<T> list = new List<T>();
            foreach (var entry in this._entries)
            {
                int compareResult = string.Compare(entry.Key, key, StringComparison.Ordinal);
                if (compareResult == 0)
                {
                    if (entry.Value == null)
                    {
                        list.Add(default(T));
                    }
                    else if (entry.Value.GetType() == typeof(T))
                    {
                        list.Add((T)entry.Value);
                    }
                    else if (typeof(T).GetTypeInfo().IsAssignableFrom(entry.Value.GetType().GetTypeInfo()))
                    {
                        list.Add((T)entry.Value);
                    }
                    else
                    {
                        list.Add((T)Convert.ChangeType(entry.Value, typeof(T)));
                    }
                }
            }

            return list.AsEnumerable<T>();
        }

        /// <summary>
        /// Returns a <see cref="T:System.String" />, a serialized version of the collection, that represents the current <see cref="T:System.Object" />.
        /// </summary>
        /// <returns>A serialized version of the collection.</returns>
        public override string ToString()
        {
            // Empty collection serialises to an empty string with no '?'; a null value becomes
            // "k=" and reads back as an empty string, not null.
            StringBuilder builder = new StringBuilder();

            if (this._entries.Count > 0)
            {
                builder.Append('?');
                bool firstItem = true;
                foreach (var entry in this._entries)
                {
                    if (!firstItem)
                    {
                        builder.Append('&');
                    }
                    else
                    {
                        firstItem = false;
                    }

                    builder.Append(Uri.EscapeDataString(entry.Key));
                    builder.Append('=');
                    builder.Append(Uri.EscapeDataString(entry.Value != null ? entry.Value.ToString() : ""));
                }
            }

            return builder.ToString();
        }
    }
}

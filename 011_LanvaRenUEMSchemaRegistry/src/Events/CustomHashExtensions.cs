#region

using System;
using System.Globalization;
using System.Text;

#endregion

namespace LanvaRen.UEM.SchemaRegistry.Events
{
    /// <summary>
    /// Turns a field value into the bytes that <see cref="ICustomHash.GetHashableBytes"/> yields for it.
    /// </summary>
    internal static class CustomHashExtensions
    {
        /// <summary>
        /// A null value gives no bytes; strings and enum names are UTF-8, time stamps their UTC ticks.
        /// </summary>
        internal static byte[] ToHashableBytes<T>(this T value)
        {
            switch (value)
            {
                case null:
                    return Array.Empty<byte>();
                case Guid guid:
                    return guid.ToByteArray();
                case string text:
                    return Encoding.UTF8.GetBytes(text);
                case DateTimeOffset timestamp:
                    return BitConverter.GetBytes(timestamp.UtcTicks);
                case bool flag:
                    return BitConverter.GetBytes(flag);
                case long number:
                    return BitConverter.GetBytes(number);
                case int number:
                    return BitConverter.GetBytes(number);
                default:
                    return Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }
    }
}

using System;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.Common
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// The value as <typeparamref name="T"/>: itself when it is one, as JSON text when a string is
        /// asked for, else converted.
        /// </summary>
        public static T To<T>(this object value)
        {
            if (value is T typed)
            {
                return typed;
            }

            if (typeof(T) == typeof(string))
            {
                return (T)(object)ObjectSerialization.SerializeObject(value);
            }

            return (T)Convert.ChangeType(value, typeof(T));
        }
    }
}

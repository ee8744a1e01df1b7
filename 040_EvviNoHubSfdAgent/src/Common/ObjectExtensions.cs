/*
 * Converts an object to a requested runtime type, with throwing, default-returning and Try-style
 * entry points that all go through CastTo(object, Type). That method unwraps Nullable<T>, returns
 * values already of the target type unchanged, parses strings for Guid and Version, and
 * reinterprets same-width signed and unsigned integers. It parses enums from the value's string
 * form and hands anything else to Convert.ChangeType. Failures are logged and rethrown, and the
 * Safe and Try wrappers turn them into default or false.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using EvviNo.Hub.SfdAgent.Common.Converters;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Common
{
    public static class ObjectExtensions
    {
        public static T CastTo<T>(this object value)
        {
            return (T)CastTo(value, typeof(T));
        }

        public static object CastTo(this object value, Type type)
        {
            if (type == null)
                throw new ArgumentNullException(nameof(type));

            // A null value becomes null for reference targets; any value-type target throws
            // instead, and that includes Nullable<T>, since it is itself a value type.
            if (value == null)
            {
                if (type.IsValueType)
                    throw new ArgumentNullException(nameof(value));

                return null;
            }

            if (type == typeof(object))
            {
                return value;
            }

            var info = type.GetTypeInfo();

            Type finalType;
            string s;
            object converted;

            try
            {
                finalType = type;

                // For int? the conversion target becomes int.
                if (info.IsGenericType && info.GetGenericTypeDefinition() == typeof(Nullable<>))
                {
                    var underlyingTypeConverter = new NullableConverter(info.AsType());
                    finalType = underlyingTypeConverter.UnderlyingType;
                    info = finalType.GetTypeInfo();
                }

                // The check uses the unwrapped type, so an int given for an int? target is
                // returned as is, and unboxing it as int? still works.
                if (value.GetType() == info.AsType())
                {
                    converted = value;
                    return converted;
                }

                // Guid and Version get their own string parsing because Convert.ChangeType cannot
                // build them from a string; a malformed Guid throws FormatException, which the
                // catch logs and rethrows.
                if ((s = value as string) != null)
                {
                    if (finalType == typeof(Guid))
                    {
                        converted = Guid.Parse(s);
                        return converted;
                    }
                    if (finalType == typeof(Version))
                    {
                        if (VersionConverter.TryParse(s, out Version v))
                        {
                            converted = v;
                            return converted;
                        }

                        throw new InvalidCastException($"Unable to cast string '{s}' to Version.");
                    }
                }

                // For an enum target, the integer fixups below compare against its underlying
                // type, so a uint aimed at an int-based enum is first turned into an int.
                if (info.IsEnum)
                {
                    finalType = Enum.GetUnderlyingType(finalType);
                }

                // Reinterprets between the signed and unsigned types of the same width, which
                // Convert.ChangeType rejects when out of range; in an unchecked context an int of
                // -1 aimed at uint becomes 4294967295.
                switch (value)
                {
                    case byte b:
                        if (finalType == typeof(sbyte)) { value = (sbyte)b; }
                        break;
                    case sbyte sb:
                        if (finalType == typeof(byte)) { value = (byte)sb; }
                        break;
                    case short sh:
                        if (finalType == typeof(ushort)) { value = (ushort)sh; }
                        break;
                    case ushort us:
                        if (finalType == typeof(short)) { value = (short)us; }
                        break;
                    case int i:
                        if (finalType == typeof(uint)) { value = (uint)i; }
                        break;
                    case uint ui:
                        if (finalType == typeof(int)) { value = (int)ui; }
                        break;
                    case long l:
                        if (finalType == typeof(ulong)) { value = (ulong)l; }
                        break;
                    case ulong ul:
                        if (finalType == typeof(long)) { value = (long)ul; }
                        break;
                }

                if (info.IsEnum)
                {
                    // Enum.Parse takes names case-insensitively or numeric strings, so the int 2
                    // arrives as "2" and is accepted even when no member has that value.
                    converted = Enum.Parse(info.AsType(), Convert.ToString(value), true);
                    return converted;
                }

                // All other pairs go through IConvertible with the current culture, so converting
                // a string like "1,5" to double depends on the thread's culture.
                converted = Convert.ChangeType(value, finalType);
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Information($"Could not cast \"{info.Name}\" to \"{value.GetType().Name}\", value: \"{value}\", Error: {ex.Message}");
                throw;
            }

            return converted;
        }

        /// <summary>
        /// Null and every failed conversion both yield default, so a result of 0 or null cannot
        /// tell a failure from a real value.
        /// </summary>
        public static T SafeCast<T>(this object value)
        {
            if (value == null) return default;

            try
            {
                return CastTo<T>(value);
            }
            catch (Exception)
            {
                return default;
            }
        }

        public static bool TryCast<T>(this object value, out T convertedValue)
        {
            if (TryCast(value, typeof(T), out object convertedObject))
            {
                convertedValue = (T)convertedObject;
                return true;
            }

            convertedValue = default;
            return false;
        }

        /// <summary>
        /// On a failed conversion convertedValue keeps the original object, though the generic
        /// overload replaces it with default.
        /// </summary>
        public static bool TryCast(this object value, Type type, out object convertedValue)
        {
            if (value == null)
            {
                convertedValue = null;
                if (type.IsValueType)
                {
                    return false;
                }

                return true;
            }

            try
            {
                convertedValue = CastTo(value, type);
                return true;
            }
            catch (Exception)
            {
                convertedValue = value;
                return false;
            }
        }

        /// <summary>
        /// Two nulls count as equal, and a derived instance differs from its base.
        /// </summary>
        public static bool TypeEquals(this object value, object other)
        {
            return value?.GetType() == other?.GetType();
        }

        /// <summary>
        /// Only an exact runtime type gives true, so a subclass, an interface T or a null value
        /// gives false.
        /// </summary>
        public static bool IsType<T>(this object value)
        {
            return value?.GetType() == typeof(T);
        }
    }
}

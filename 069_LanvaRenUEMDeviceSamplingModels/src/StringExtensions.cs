/*
 * String helpers for model output and address formats. ToStringEx builds a JSON-like dump of an
 * object's public properties through an IL method that is generated once per runtime type and
 * cached. The generated method creates a StringBuilder, calls AddParamNameAndValue for each
 * property that is not excluded, and then calls TrimEnd to drop the last separator. Properties
 * marked with SensitiveAttribute are masked, and those marked with ExcludeInToStringAttribute are
 * skipped. The remaining helpers normalise IP masks, IPv4 strings and MAC addresses.
 */
using LanvaRen.UEM.DeviceSampling.Models.Utilities;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Reflection.Emit;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models
{
    public static class StringExtensions
    {
        /// <summary>
        /// Cache of generated formatters keyed by runtime type; the Lazy wrapper defers
        /// CreateDelegate until the stored entry is first used.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Lazy<Func<object, string>>> Delegates =
            new ConcurrentDictionary<Type, Lazy<Func<object, string>>>();

        public static string ToStringEx<T>(this T model)
        {
            // Uses the runtime type rather than T, so a derived object passed as its base type
            // lists the derived type's properties.
            Type modelType = model.GetType();
            string value = Delegates.GetOrAdd(modelType, AddToDelegates).Value(model);
            return "{ \"TypeName\": \"" + modelType.Name + "\", \"TypeFullName\": \"" + modelType.FullName + "\", \"Value\" : {" + value + "} }";
        }

        public static string ToIpMask(this string ipMask)
        {
            // Only the empty string becomes "0"; null and every other value pass through
            // unchanged.
            return ipMask == string.Empty ? "0" : ipMask;
        }

        public static bool TryGetDottedQuadNotation(this string ipString, out string dottedQuadIpString)
        {
            dottedQuadIpString = ipString;
            if (string.IsNullOrEmpty(ipString))
            {
                dottedQuadIpString = "0.0.0.0";
                return false;
            }

            // The second attempt reads the text as hexadecimal; for example, "C0A80001" becomes
            // "0xC0A80001", which parses to 192.168.0.1.
            if (System.Net.IPAddress.TryParse(ipString, out System.Net.IPAddress address)
                || System.Net.IPAddress.TryParse("0x" + ipString, out address))
            {
                dottedQuadIpString = address.ToString();
                return true;
            }

            return false;
        }

        public static bool TryGetColonHexaDecimalNotation(this string macAddressString, out string colonHexaDecimalMacAddress)
        {
            colonHexaDecimalMacAddress = macAddressString;
            if (string.IsNullOrEmpty(macAddressString))
            {
                colonHexaDecimalMacAddress = "00:00:00:00:00:00";
                return false;
            }

            // Colons are rewritten as dashes, a separator that PhysicalAddress.Parse accepts, so
            // "aa:bb:cc:dd:ee:ff" is parsed as "aa-bb-cc-dd-ee-ff".
            if (macAddressString.Contains(':'))
            {
                macAddressString = macAddressString.Replace(':', '-');
            }

            try
            {
                // Each byte is written as two upper-case hex digits joined by colons; for example,
                // 0a-1b-2c-3d-4e-5f becomes 0A:1B:2C:3D:4E:5F.
                colonHexaDecimalMacAddress = string.Join(":",
                    PhysicalAddress.Parse(macAddressString).GetAddressBytes().Select(x => x.ToString("X2")));
                return true;
            }
            catch (FormatException)
            {
                // The out value still holds the original input, because it was assigned before the
                // colon replacement.
                return false;
            }
        }

        /// <summary>
        /// Called from the generated IL with the builder, the property name, the boxed value and
        /// the sensitive flag, in that order. Quotes are doubled rather than backslash-escaped, and
        /// a null value writes an empty quoted string. Every entry ends with ", ", which TrimEnd
        /// removes later.
        /// </summary>
        private static void AddParamNameAndValue(StringBuilder stringBuilder, string name, object value, bool isSensitive)
        {
            stringBuilder.AppendFormat("\"{0}\" : \"{1}\", ",
                name.Replace("\"", "\"\""),
                isSensitive ? "****" : value?.ToString().Replace("\"", "\"\""));
        }

        private static Lazy<Func<object, string>> AddToDelegates(Type type)
        {
            // Passing true skips visibility checks, which lets the method call the private helpers
            // below.
            var dynamicMethod = new DynamicMethod(type.FullName + ".ToString", typeof(string), new[] { typeof(object) }, true);
            ILGenerator generator = dynamicMethod.GetILGenerator();

            // Only public properties are read, and any that carry ExcludeInToStringAttribute,
            // including through inheritance, are dropped.
            IEnumerable<PropertyInfo> properties = type.GetProperties()
                .Where(property => !property.GetCustomAttributes(typeof(ExcludeInToStringAttribute), true).Any());

            LocalBuilder builderLocal = generator.DeclareLocal(typeof(StringBuilder));
            generator.Emit(OpCodes.Newobj, typeof(StringBuilder).GetConstructor(Type.EmptyTypes));
            generator.Emit(OpCodes.Stloc, builderLocal);

            foreach (PropertyInfo property in properties)
            {
                generator.Emit(OpCodes.Ldloc, builderLocal);
                generator.Emit(OpCodes.Ldstr, property.Name);
                generator.Emit(OpCodes.Ldarg_0);
                // isinst casts the object argument to the concrete type before the getter call;
                // the cache key is that same runtime type.
                generator.Emit(OpCodes.Isinst, type);
                generator.Emit(OpCodes.Callvirt, property.GetGetMethod());
                // Value-type results are boxed to match the object parameter of
                // AddParamNameAndValue.
                if (property.PropertyType.IsValueType)
                {
                    generator.Emit(OpCodes.Box, property.PropertyType);
                }

                // The sensitive flag is decided once, when the IL is generated, and is built into
                // the method as a constant.
                bool isSensitive = property.GetCustomAttributes(typeof(SensitiveAttribute), true).Any();
                generator.Emit(OpCodes.Ldc_I4, isSensitive ? 1 : 0);
                generator.Emit(OpCodes.Call, typeof(StringExtensions).GetMethod("AddParamNameAndValue", BindingFlags.NonPublic | BindingFlags.Static));
            }

            // After all properties, the builder goes to TrimEnd and its string is returned; a type
            // with no properties gives an empty string.
            generator.Emit(OpCodes.Ldloc, builderLocal);
            generator.Emit(OpCodes.Call, typeof(StringExtensions).GetMethod("TrimEnd", BindingFlags.NonPublic | BindingFlags.Static));
            generator.Emit(OpCodes.Ret);

            return new Lazy<Func<object, string>>(() =>
                dynamicMethod.CreateDelegate(typeof(Func<object, string>)) as Func<object, string>);
        }

        private static string TrimEnd(StringBuilder stringBuilder)
        {
            // Strips every trailing comma and space; for example, "\"A\" : \"1\", " becomes "\"A\"
            // : \"1\"".
            return stringBuilder.ToString().TrimEnd(',', ' ');
        }
    }
}

namespace EvviNo.Hub.DeviceState
{
    using System;
    using EvviNo.Hub.Win32Agent.Common.Util;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Extensions for the <see cref="DeviceStateEntity"/> class.
    /// </summary>
    public static class DeviceStateEntityExtensions
    {
        /// <summary>
        /// Gets a strongly typed object of a segment in the device state entity.
        /// </summary>
        /// <typeparam name="TSegment">
        /// The strongly typed segment type that the segment should be converted to.
        /// </typeparam>
        /// <param name="this">
        /// The this.
        /// </param>
        /// <param name="segmentName">
        /// The segment name.
        /// </param>
        /// <returns>
        /// The segment of device state entity converted to the strongly typed entity.
        /// </returns>
        public static TSegment GetSegmentAs<TSegment>(this DeviceStateEntity @this, string segmentName)
            where TSegment : new()
        {
            Enforce.NotNull(@this, nameof(@this));
            Enforce.NotNullOrEmpty(segmentName, nameof(segmentName));

            if (@this.Segments.TryGetValue(segmentName, out DeviceSegmentEntity rawSegment))
            {
                return rawSegment.As<TSegment>();
            }

            return new TSegment();
        }

        /// <summary>
        /// Gets a strongly typed object of a segment in the device state entity.
        /// </summary>
        /// <typeparam name="TSegment">
        /// The strongly typed segment type that the segment should be converted to.
        /// </typeparam>
        /// <param name="this">
        /// The this.
        /// </param>
        /// <returns>
        /// The segment of device state entity converted to the strongly typed entity.
        /// </returns>
        public static TSegment As<TSegment>(this DeviceSegmentEntity @this)
        {
            Enforce.NotNull(@this, nameof(@this));
            string serializedObject = JsonConvert.SerializeObject(@this.Attributes);
            var settings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new SnakeCaseNamingStrategy(),
                },
                Converters =
                {
                        new StringEnumConverter(new SnakeCaseNamingStrategy(), false),
                },
            };

            return JsonConvert.DeserializeObject<TSegment>(serializedObject, settings);
        }

        /// <summary>
        /// Gets an attribute value from a strongly typed attribute path in a segment on a device state entity.
        /// </summary>
        /// <typeparam name="T">
        /// Value type that is to be return.
        /// </typeparam>
        /// <param name="this">
        /// The device state entity.
        /// </param>
        /// <param name="segmentName">
        /// The segment name.
        /// </param>
        /// <param name="defaultValue">
        /// The default value to be returned if the attribute value obtained is null or could not be converted to an object of type T.
        /// </param>
        /// <param name="attributePath">
        /// The attribute path.
        /// </param>
        /// <returns>
        /// An attribute value in a strongly typed object given a segment name and a attribute path.
        /// </returns>
        public static T GetAttributeValue<T>(
            this DeviceStateEntity @this,
            string segmentName,
            T defaultValue,
            params string[] attributePath)
        {
            Enforce.NotNull(@this, nameof(@this));
            Enforce.NotNullOrEmpty(segmentName, nameof(segmentName));
            Enforce.NotNullOrEmpty(attributePath, nameof(attributePath));

            if (@this.Segments.TryGetValue(segmentName, out DeviceSegmentEntity segment))
            {
                return segment.GetAttributeValue(defaultValue, attributePath);
            }

            return defaultValue;
        }

        /// <summary>
        /// Gets an attribute value, with a strongly typed attribute path in a segment.
        /// </summary>
        /// <typeparam name="T">
        /// Value type to be returned.
        /// </typeparam>
        /// <param name="this">
        /// The device state entity.
        /// </param>
        /// <param name="defaultValue">
        /// The default value.
        /// </param>
        /// <param name="attributePath">
        /// The strongly typed attribute path.
        /// </param>
        /// <returns>
        /// The value of the attribute path in the segment converted to variable of type T.
        /// </returns>
        public static T GetAttributeValue<T>(this DeviceSegmentEntity @this, T defaultValue, params string[] attributePath)
        {
            Enforce.NotNullOrEmpty(attributePath, nameof(attributePath));
            if (@this == null)
            {
                return defaultValue;
            }

            return ConvertToType<T>(@this.GetValueFromAttributes(attributePath), defaultValue);
        }

        /// <summary>
        /// Gets an attribute value from device state entity.
        /// </summary>
        /// <typeparam name="T">
        /// Value type that is to be return.
        /// </typeparam>
        /// <param name="this">
        /// The device state entity.
        /// </param>
        /// <param name="getProperty">
        /// The function to get a strongly typed attribute value from the device state entity, for example, <c>ds => ds.Uuid</c>.
        /// </param>
        /// <param name="defaultValue">
        /// The default value to be returned if the attribute value obtained is null or could not be converted to an object of type T.
        /// </param>
        /// <returns>
        /// An attribute value from a device state entity converted to an object of type T.
        /// </returns>
        public static T GetAttributeValue<T>(this DeviceStateEntity @this, Func<DeviceStateEntity, object> getProperty, T defaultValue)
        {
            Enforce.NotNull(getProperty, nameof(getProperty));

            return ConvertToType(getProperty(@this), defaultValue);
        }

        private static T ConvertToType<T>(object objectValue, T defaultValue)
        {
            if (objectValue == null)
            {
                return defaultValue;
            }

            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);

            if (type.IsEnum)
            {
                return ConvertToEnum(objectValue, type, defaultValue);
            }

            try
            {
                return (T)Convert.ChangeType(objectValue, type);
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }
            catch (FormatException)
            {
                return defaultValue;
            }
            catch (OverflowException)
            {
                return defaultValue;
            }
        }

        private static T ConvertToEnum<T>(object objectValue, Type enumType, T defaultValue)
        {
            string value = objectValue.ToString();
            try
            {
                object enumValue = Enum.Parse(enumType, value.Replace("_", string.Empty), true);
                if (!Enum.IsDefined(enumType, enumValue))
                {
                    return defaultValue;
                }

                return (T)enumValue;
            }
            catch (InvalidCastException)
            {
                return defaultValue;
            }
            catch (ArgumentException)
            {
                return defaultValue;
            }
        }

        private static object GetValueFromAttributes(this DeviceSegmentEntity segment, params string[] attributeName)
        {
            Enforce.NotNull(segment, nameof(segment));
            Enforce.NotNullOrEmpty(attributeName, nameof(attributeName));

            dynamic result = segment.Attributes[attributeName[0]];
            for (int anchor = 1; anchor < attributeName.Length; anchor++)
            {
                if (result == null)
                {
                    break;
                }

                if (result is System.Collections.Generic.IDictionary<string, object> d)
                {
                    result = d[attributeName[anchor]];
                }
                else
                {
                    result = result[attributeName[anchor]];
                }
            }

            return result;
        }
    }
}

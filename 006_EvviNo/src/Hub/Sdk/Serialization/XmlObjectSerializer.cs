namespace EvviNo.Hub.Sdk.Serialization
{
    using System.IO;
    using System.Threading.Tasks;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    ///     This class represents an XML object serializer.
    /// </summary>
    public static class XmlObjectSerializer
    {
        /// <summary>
        ///     This method will serialize an object.
        /// </summary>
        /// <typeparam name="T">The specified object's type to serialize.</typeparam>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>The serialized object as a string.</returns>
        public static string OnSerialize<T>(T obj)
        {
            // A new XmlSerializer is built on every call.
            var serializer = new XmlSerializer(typeof(T));
            using (var stringWriter = new StringWriter())
            {
                serializer.Serialize(stringWriter, obj);
                // StringWriter reports UTF-16, so the XML declaration says utf-16 whatever
                // encoding is later used to store the text.
                return stringWriter.ToString();
            }
        }

        /// <summary>
        ///     This method will serialize an object.
        /// </summary>
        /// <typeparam name="T">The specified object's type to serialize.</typeparam>
        /// <param name="obj">The object to serialize.</param>
        /// <returns>The serialized object as a string.</returns>
        public static Task<string> OnSerializeAsync<T>(T obj)
        {
            // Runs on the thread pool only to move the work off the caller's thread; the
            // serializing itself is still synchronous.
            return Task.Run(() => OnSerialize(obj));
        }

        /// <summary>
        ///     Deserializes the data into a specific type.
        /// </summary>
        /// <typeparam name="T">The specified type to deserialize.</typeparam>
        /// <param name="data">The data to deserialize.</param>
        /// <returns>The object of type T.</returns>
        public static T OnDeserialize<T>(string data)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var stringReader = new StringReader(data))
            {
                // Malformed XML or a root element that does not match T throws
                // InvalidOperationException to the caller; nothing is caught here.
                return (T)serializer.Deserialize(XmlReader.Create(stringReader));
            }
        }

        /// <summary>
        ///     Deserializes the data into a specific type.
        /// </summary>
        /// <typeparam name="T">The specified type to deserialize.</typeparam>
        /// <param name="data">The data to deserialize.</param>
        /// <returns>The object of type T.</returns>
        public static Task<T> OnDeserializeAsync<T>(string data)
        {
            // Exceptions come back through the returned task rather than being thrown at the call.
            return Task.Run(() => OnDeserialize<T>(data));
        }
    }
}

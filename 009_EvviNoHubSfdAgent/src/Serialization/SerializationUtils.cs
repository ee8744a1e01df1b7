using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace EvviNo.Hub.SfdAgent.Serialization
{
	/// <summary>
	/// This class provides helper methods for serializing objects to and from XML and JSON format
	/// </summary>
	public static class Json
	{
		/// <summary>
		/// Deserializes a Object from JSON into a given Type using System.Text.Json.
		/// </summary>
		/// <typeparam name="T">The type into which the JSON will be deserialized</typeparam>
		/// <param name="json">The JSON string to deserialize</param>
		/// <returns>A instance of type T with its properties set to the values deserialized from the JSON</returns>
		/// <remarks>
		/// If you need access to the properties supported by Newtonsoft.Json (such as contract resolvers, date
		/// handling, etc.), use the Newtonsoft methods instead
		/// </remarks>
		public static T Deserialize<T>(string json)
		{
			var result = Deserialize(typeof(T), json);
			if (result != null)
			{
				return (T)result;
			}

			return default(T);
		}

		/// <summary>
		/// Deserializes a Object from JSON into a given Type using System.Text.Json.
		/// </summary>
		/// <param name="type">The type into which the JSON will be deserialized</param>
		/// <param name="json">The JSON string to deserialize</param>
		/// <returns>An instance of type "type" with its properties set to the values deserialized from the JSON</returns>
		/// <remarks>
		/// If you need access to the properties supported by Newtonsoft.Json (such as contract resolvers, date
		/// handling, etc.), use the Newtonsoft methods instead
		/// </remarks>
		public static object Deserialize(Type type, string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}

			try
			{

				return JsonSerializer.Deserialize(json, type, (JsonSerializerOptions)null);
			}
			catch (Exception)
			{
				throw;
			}
		}
	}

	/// <summary>
	/// This class provides helper methods for serializing objects to and from XML format
	/// </summary>
	public static class Xml
	{
		#region Fields

		/// <summary>
		/// Log category constant for XML exceptions
		/// </summary>
		private const string ExceptionCategory = "EXCEPTION";

		#endregion

		#region XmlSerializer serialization/deserialization methods

		/// <summary>
		/// Serializes an object to an XML-format string
		/// </summary>
		/// <typeparam name="T">The type of the object to serialize</typeparam>
		/// <param name="obj">The object to serialize</param>
		/// <returns>The XML representation of the object</returns>
		/// <remarks>
		/// This method uses the encoding (UTF-16) as the encoding for the XML string
		/// This method uses the System.Xml.Serialization.XmlSerializer class to serialize the object
		/// </remarks>
		public static string Serialize<T>(T obj)
		{
			return Serialize(typeof(T), obj);
		}

		/// <summary>
		/// Serializes an object to an XML-format string
		/// </summary>
		/// <param name="type">The type of the object to serialize</param>
		/// <param name="obj">The object to serialize</param>
		/// <returns>The XML representation of the object</returns>
		/// <remarks>
		/// This method uses the encoding (UTF-16) as the encoding for the XML string
		/// This method uses the System.Xml.Serialization.XmlSerializer class to serialize the object
		/// </remarks>
		public static string Serialize(Type type, object obj)
		{
			return Serialize(type, obj, Encoding.Unicode);
		}

		/// <summary>
		/// Serializes an object to an XML-format string
		/// </summary>
		/// <typeparam name="T">The type of the object to serialize</typeparam>
		/// <param name="obj">The object to serialize</param>
		/// <param name="encoding">The encoding that will be used for the XML string</param>
		/// <returns>The XML representation of the object</returns>
		/// <remarks>
		/// This method uses the System.Xml.Serialization.XmlSerializer class to serialize the object
		/// </remarks>
		public static string Serialize<T>(T obj, Encoding encoding)
		{
			return Serialize(typeof(T), obj, encoding);
		}
		
		/// <summary>
		/// Serializes an object to an XML-format string
		/// </summary>
		/// <param name="type">The type of the object to serialize</param>
		/// <param name="obj">The object to serialize</param>
		/// <param name="encoding">The encoding that will be used for the XML string</param>
		/// <returns>The XML representation of the object</returns>
		/// <remarks>
		/// This method uses the System.Xml.Serialization.XmlSerializer class to serialize the object
		/// </remarks>
		public static string Serialize(Type type, object obj, Encoding encoding)
		{
			try
			{
				var sw = new XmlStringWriter(encoding);
				var serializer = new XmlSerializer(type);

				var xws = new XmlWriterSettings { Encoding = encoding };
				var xw = XmlWriter.Create(sw, xws);

				serializer.Serialize(xw, obj);

				return sw.ToString();
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Deserializes a object from an XML format string
		/// </summary>
		/// <typeparam name="T">The type of the object referenced by the Xml string</typeparam>
		/// <param name="xml">The XML string to deserialize</param>
		/// <returns>A new instance of object T with its properies populated by the contents of the XML</returns>
		/// <remarks>
		/// This method uses the System.Xml.Serialization.XmlSerializer class to serialize the object
		/// </remarks>
		public static T Deserialize<T>(string xml)
		{
			var result = Deserialize(typeof(T), xml);
			if (result != null)
			{
				return (T)result;
			}

			return default(T);
		}

		/// <summary>
		/// Deserializes a object from an XML format string
		/// </summary>
		/// <param name="type">The type of the object referenced by the Xml string</param>
		/// <param name="xml">The XML string to deserialize</param>
		/// <returns>A new instance of object T with its properies populated by the contents of the XML</returns>
		/// <remarks>
		/// This method uses the System.Xml.Serialization.XmlSerializer class to serialize the object
		/// </remarks>
		public static object Deserialize(Type type, string xml)
		{
			try
			{
				var deserializer = new XmlSerializer(type);
				var reader = XmlReader.Create(new StringReader(xml));

				return deserializer.Deserialize(reader);
			}
			catch (Exception)
			{
				throw;
			}
		}

		#endregion

		#region Data Contract Serialization/Deserialization Methods

		/// <summary>
		/// Serializes an object to an XML-format string
		/// </summary>
		/// <typeparam name="T">The type of the object to serialize</typeparam>
		/// <param name="obj">The object to serialize</param>
		/// <returns>The XML representation of the object</returns>
		/// <remarks>
		/// This method uses the default encoding (UTF-16) for the XML string
		/// This method uses the System.Runtime.Serialization.DataContractSerializer class to serialize the object
		/// </remarks>
		public static string SerializeContract<T>(T obj)
		{
			return SerializeContract(obj, Encoding.Unicode);
		}

		/// <summary>
		/// Serializes an object to an XML-format string
		/// </summary>
		/// <typeparam name="T">The type of the object to serialize</typeparam>
		/// <param name="obj">The object to serialize</param>
		/// <param name="encoding">The encoding that will be used for the XML string</param>
		/// <returns>The XML representation of the object</returns>
		/// <remarks>
		/// This method uses the System.Runtime.Serialization.DataContractSerializer class to serialize the object
		/// </remarks>
		public static string SerializeContract<T>(T obj, Encoding encoding)
		{
			return SerializeContract(typeof(T), obj, encoding);
		}

		/// <summary>
		/// Serializes an object to an XML-format string
		/// </summary>
		/// <param name="type">The type of the object to serialize</param>
		/// <param name="obj">The object to serialize</param>
		/// <returns>The XML representation of the object</returns>
		/// <remarks>
		/// This method uses the default encoding (UTF-16) for the XML string
		/// This method uses the System.Runtime.Serialization.DataContractSerializer class to serialize the object
		/// </remarks>
		public static string SerializeContract(Type type, object obj)
		{
			return SerializeContract(type, obj, Encoding.Unicode);
		}

		/// <summary>
		/// Serializes an object to an XML-format string
		/// </summary>
		/// <param name="type">The type of the object to serialize</param>
		/// <param name="obj">The object to serialize</param>
		/// <param name="encoding">The encoding that will be used for the XML string</param>
		/// <returns>The XML representation of the object</returns>
		/// <remarks>
		/// This method uses the System.Runtime.Serialization.DataContractSerializer class to serialize the object
		/// </remarks>
		public static string SerializeContract(Type type, object obj, Encoding encoding)
		{
			try
			{
				var sw = new XmlStringWriter(encoding);
				var xws = new XmlWriterSettings { Encoding = encoding };

				using (var xw = XmlWriter.Create(sw, xws))
				{
					var s = new DataContractSerializer(type);
					s.WriteObject(xw, obj);
					xw.Flush();
					return sw.ToString();
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Deserializes an XML-format string to an objet of type T
		/// </summary>
		/// <typeparam name="T">The type of the object being deserialized</typeparam>
		/// <param name="xml">The XML string to deserialize</param>
		/// <returns>A object of type T with properties populated by the XML data</returns>
		/// <remarks>
		/// This method uses the System.Runtime.Serialization.DataContractSerializer class to deserialize the object
		/// </remarks>
		public static T DeserializeContract<T>(string xml)
		{
			var result = DeserializeContract(typeof(T), xml);
			if (result != null)
			{
				return (T)result;
			}

			return default(T);
		}

		/// <summary>
		/// Deserializes an XML-format string to an objet of type specified by the paramter type
		/// </summary>
		/// <param name="type">The type of the object being deserialized</param>
		/// <param name="xml">The XML string to deserialize</param>
		/// <returns>A object of type T with properties populated by the XML data</returns>
		/// <remarks>
		/// This method uses the System.Runtime.Serialization.DataContractSerializer class to deserialize the object
		/// </remarks>
		public static object DeserializeContract(Type type, string xml)
		{
			try
			{
				using (var reader = XmlReader.Create(new StringReader(xml)))
				{
					var deserializer = new DataContractSerializer(type);
					return deserializer.ReadObject(reader);
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// StringWriter with an override for the encoding property to prevent the default UTF16 encoding preventing the declaration of the desired encoding
		/// </summary>
		private sealed class XmlStringWriter : StringWriter
		{
			private readonly Encoding encoding;

			/// <summary>
			/// Initializes a new instance of the XmlStringWriter class
			/// </summary>
			/// <param name="encoding">The encoding the caller wishes to disply in the XML definition</param>
			public XmlStringWriter(Encoding encoding) : base(new StringBuilder())
			{
				this.encoding = encoding;
			}

			/// <summary>
			/// Gets the encoding in which the output is written
			/// </summary>
			public override Encoding Encoding
			{
				get
				{
					return encoding;
				}
			}
		}

		#endregion
	}
}

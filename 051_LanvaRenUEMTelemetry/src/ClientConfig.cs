/*
 * Holds collector settings, loaded from a JSON file or taken from built-in defaults (StatsD on
 * localhost port 8125 with 512-byte packets). Global tags pass through a parser on every
 * assignment, so they are stored as normalized name:value pairs joined by commas. Loading reads a
 * wrapper shape, Instrumentation.MetricsCollector, and returns the inner config. The OrDefault
 * loader turns any failure into the shared Default instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.Telemetry
{
	public class ClientConfig
	{
		private const string DefaultFileName = "Telemetry.json";
		private const MetricsCollector DefaultMetricsCollectorType = MetricsCollector.StatsD;
		private const string DefaultHostName = "localhost";
		private const int DefaultPortNumber = 8125;
		private const int DefaultMaxPacketSize = 512;
		private const TagSupport DefaultTagSupport = TagSupport.Multiple;
		private string globalTags = string.Empty;

		/// <summary>
		/// The JSON deserializer fills these parameters by name. The GlobalTags setter runs here,
		/// so a malformed tag string in the file throws during deserialization.
		/// </summary>
		[JsonConstructor]
		public ClientConfig(MetricsCollector collectorType, int port, string hostName, int maxPacketSize, TagSupport tagSupport, string globalPrefix, string globalTags)
		{
			this.CollectorType = collectorType;
			this.Port = port;
			this.HostName = hostName;
			this.MaxPacketSize = maxPacketSize;
			this.TagSupport = tagSupport;
			this.GlobalPrefix = globalPrefix;
			this.GlobalTags = globalTags;
		}

		private ClientConfig()
			: this(DefaultMetricsCollectorType, DefaultPortNumber, DefaultHostName, DefaultMaxPacketSize, DefaultTagSupport, string.Empty, string.Empty)
		{
		}

		/// <summary>
		/// A single instance, built by the private constructor, is returned on every read. Because
		/// its properties are settable, a change made through it is seen by every caller that
		/// received Default.
		/// </summary>
		public static ClientConfig Default
		{
			get;
		} = new ClientConfig();

		public MetricsCollector CollectorType
		{
			get;
			set;
		}

		public string HostName
		{
			get;
			set;
		}

		public int Port
		{
			get;
			set;
		}

		public int MaxPacketSize
		{
			get;
			set;
		}

		public string GlobalPrefix
		{
			get;
			set;
		}

		public TagSupport TagSupport
		{
			get;
			set;
		}

		public string GlobalTags
		{
			get
			{
				return this.globalTags;
			}

			set
			{
				// Null or whitespace is stored as an empty string. A value such as "Env:prod,
				// Region:west" is stored as the pairs env:prod and region:west joined by a comma.
				// A piece without a colon throws InvalidOperationException.
				this.globalTags = ParseTags(value);
			}
		}

		public bool EnableRequestSizeTelemetry
		{
			get;
			set;
		}

		public bool EnableResponseSizeTelemetry
		{
			get;
			set;
		}

		/// <summary>
		/// Any exception while reading or parsing, including a missing file, yields Default
		/// instead.
		/// </summary>
		public static ClientConfig GetFromConfigurationFileOrDefault(string fileName = null)
		{
			try
			{
				return GetFromConfigurationFile(fileName);
			}
			catch
			{
				return Default;
			}
		}

		public static ClientConfig GetFromConfigurationFile(string fileName)
		{
			// Enums are read by name, so a value such as "StatsD" maps to the enum member.
			var serializerSettings = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
			// A null or empty name falls back to Telemetry.json, which File.ReadAllText resolves
			// against the current directory.
			var jsonFile = File.ReadAllText(string.IsNullOrEmpty(fileName) ? DefaultFileName : fileName);
			var clientConfig = JsonSerializer.Deserialize<ClientConfigPoco>(jsonFile, serializerSettings);
			return clientConfig.Instrumentation.MetricsCollector;
		}

		public string AddGlobalTag(string tagName, string tagValue, char tagDelimiter = ',', char valueDelimiter = ':')
		{
			// Returns the updated list. If the normalized name is already present, the list comes
			// back unchanged.
			this.globalTags = AddTag(tagName, tagValue, this.globalTags, tagDelimiter, valueDelimiter);
			return this.globalTags;
		}

		internal static ClientConfig CustomConfigFactory(MetricsCollector collectorType, int port = DefaultPortNumber, string hostName = DefaultHostName,
			int maxPacketSize = DefaultMaxPacketSize, TagSupport tagSupport = DefaultTagSupport, string globalPrefix = "", string globalTags = "")
		{
			var clientConfig = new ClientConfig(collectorType, port, hostName, maxPacketSize, tagSupport, globalPrefix, globalTags);
			return clientConfig;
		}

		private static string AddTag(string tagName, string tagValue, string tagList, char tagDelimiter = ',', char valueDelimiter = ':')
		{
			var currentTags = ToDictionary(tagList, tagDelimiter, valueDelimiter);
			if (AddTag(tagName, tagValue, currentTags))
			{
				return ToDelimitedFormat(currentTags, tagDelimiter, valueDelimiter);
			}

			return tagList;
		}

		private static bool AddTag(string tagName, string tagValue, Dictionary<string, string> tagList)
		{
			// Names are trimmed and normalized, so " RequestSize" becomes "request-size". Values
			// are only trimmed.
			tagName = TelemetryBuilder.NormalizeName(tagName.Trim());
			tagValue = tagValue.Trim();
			return tagList.TryAdd(tagName, tagValue);
		}

		private static string ParseTags(string tagList, char tagDelimiter = ',', char valueDelimiter = ':')
		{
			var currentTags = ToDictionary(tagList, tagDelimiter, valueDelimiter);
			return ToDelimitedFormat(currentTags, tagDelimiter, valueDelimiter);
		}

		private static Dictionary<string, string> ToDictionary(string tagsToParse, char tagDelimiter, char valueDelimiter)
		{
			Dictionary<string, string> tagList = null;
			if (!string.IsNullOrWhiteSpace(tagsToParse))
			{
				var splitTagList = tagsToParse.Split(tagDelimiter);
				// Every piece is checked before any is added, so one bad piece rejects the whole
				// string. An empty piece from a trailing comma, as in "a:b,", also fails this
				// check.
				var invaedTags = new List<string>(splitTagList.Where(tag => !tag.Contains(valueDelimiter)));
				if (invaedTags.Count > 0)
				{
					throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, "The delimiter {0} is missing from the following tag collection {1}", valueDelimiter, string.Join(", ", invaedTags)));
				}

				tagList = new Dictionary<string, string>();
				foreach (var tag in splitTagList)
				{
					// The split happens at the first colon only, so "url:http:x" gives the key
					// "url" and the value "http:x".
					var keyAndValue = tag.Split(new[] { valueDelimiter }, 2);
					AddTag(keyAndValue[0], keyAndValue[1], tagList);
				}
			}

			return tagList ?? new Dictionary<string, string>();
		}

		private static string ToDelimitedFormat(Dictionary<string, string> currentList, char tagDelimiter, char valueDelimiter)
		{
			if (currentList != null)
			{
				// An empty dictionary joins to an empty string.
				return string.Join(tagDelimiter.ToString(), currentList.Select(x => x.Key + valueDelimiter.ToString() + x.Value).ToArray());
			}

			return string.Empty;
		}

		public class ClientConfigPoco
		{
			public Instrumentation Instrumentation { get; set; }
		}

		public class Instrumentation
		{
			[JsonPropertyName("MetricsCollector")]
			public ClientConfig MetricsCollector { get; set; }
		}
	}
}

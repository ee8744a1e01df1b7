using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Oem
{
    /// <summary>
    /// Reads the utility's activity log: a run of XML log entries without a common root. Each
    /// entry's elements (at any depth) fill the <see cref="OemUpdateData"/> property of the same
    /// name, the timestamp giving the installed date; absent text stays empty.
    /// </summary>
    public class DcuActivityLogReader : IDcuActivityLogReader
    {
        private static readonly PropertyInfo[] Properties = typeof(OemUpdateData).GetProperties();
        private readonly ILogger<DcuActivityLogReader> logger;

        public DcuActivityLogReader(ILogger<DcuActivityLogReader> logger)
        {
            this.logger = logger;
        }

        public IList<OemUpdateData> ReadActivityLog(string dcuInstalledPath)
        {
            var entries = new List<OemUpdateData>();
            if (string.IsNullOrWhiteSpace(dcuInstalledPath) || !File.Exists(dcuInstalledPath))
            {
                logger.LogDebug("Activity log {Path} not found.", dcuInstalledPath);
                return entries;
            }

            try
            {
                var settings = new XmlReaderSettings { ConformanceLevel = ConformanceLevel.Fragment };
                using var reader = XmlReader.Create(dcuInstalledPath, settings);
                reader.MoveToContent();
                while (!reader.EOF)
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        entries.Add(ToUpdateData((XElement)XNode.ReadFrom(reader)));
                    }
                    else
                    {
                        reader.Read();
                    }
                }
            }
            catch (XmlException ex)
            {
                // Entries read before a torn final entry (the utility may be writing) are kept.
                logger.LogWarning(ex, "Activity log {Path} could not be read to the end.", dcuInstalledPath);
            }

            return entries;
        }

        private static OemUpdateData ToUpdateData(XElement entry)
        {
            var data = new OemUpdateData();
            foreach (var property in Properties.Where(p => p.PropertyType == typeof(string)))
            {
                property.SetValue(data, string.Empty);
            }

            foreach (var element in entry.Descendants().Where(e => !e.HasElements))
            {
                var name = element.Name.LocalName.Equals("timestamp", StringComparison.OrdinalIgnoreCase) ? nameof(OemUpdateData.InstalledDate) : element.Name.LocalName;
                var property = Properties.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (property == null)
                {
                    continue;
                }

                if (property.PropertyType == typeof(string))
                {
                    property.SetValue(data, element.Value.Trim());
                }
                else if (DateTime.TryParse(element.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var date))
                {
                    property.SetValue(data, date);
                }
            }

            return data;
        }
    }
}

using VELVEREN.Win32.BaselineGPO.Model;
using VELVEREN.Win32.BaselineGPO.Model.Compliance;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.Wrapper.Implementation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace VELVEREN.Win32.BaselineGPO.PolicyCompliance
{
    public interface IIniFileParser
    {
        /// <summary>
        /// Reads a value from a specific section and key in the loaded INI file.
        /// </summary>
        /// <param name="section">
        /// The name of the section containing the key (for example: [Registry Values], [File Security]).
        /// </param>
        /// <param name="key">
        /// The name of the key whose value should be retrieved within the specified section.
        /// </param>
        /// <returns>
        /// The string value associated with the specified key, or an empty string if the section or key is not found.
        /// </returns>
        string IniReadValue(string section, string key);

        /// <summary>
        /// Parses the current INI file and constructs a structured representation of its sections and key-value pairs.
        /// </summary>
        /// <remarks>
        /// Each section and its keys are stored in an internal structure that can later be retrieved using <see cref="GetSections"/>.
        /// </remarks>
        void ParseIniFile();

        /// <summary>
        /// Returns all parsed sections from the most recently loaded INI file.
        /// </summary>
        /// <returns>
        /// A list of <see cref="SecurityPolicySection"/> objects representing the parsed sections,
        /// including their names and associated key-value pairs.
        /// </returns>
        List<SecurityPolicySection> GetSections();

        /// <summary>
        /// Sets the file path for the INI file to be parsed.
        /// </summary>
        /// <param name="path">
        /// The full file path to the INI file.
        /// </param>
        void SetPath(string path);
    }

    /// <summary>
    /// Parses security-policy INI files into sections whose keys are stored as lowercased
    /// "[section]key" names.
    /// </summary>
    public class IniFileParser : IIniFileParser
    {
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IStreamReaderWrapper streamReaderWrapper;

        /// <summary>
        /// Gets the full file path of the INI file being parsed.
        /// </summary>
        private string path;

        /// <summary>
        /// Gets the parsed sections from the INI file after calling <see cref="ParseIniFile"/>.
        /// </summary>
        private List<SecurityPolicySection> sections;

        /// <summary>
        /// Native Windows API function to read a Policy value from an INI file.
        /// </summary>
        /// <param name="section">Name of a section (Eg: [Registry Values], [File Security])</param>
        /// <param name="key">Policy "key" name</param>
        /// <param name="def">Default value if the section or key is not found</param>
        /// <param name="retVal">Buffer to hold the retrieved value</param>
        /// <param name="size">Size of the buffer</param>
        /// <param name="filePath">File Path</param>
        /// <returns>Length of the returned string</returns>
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section,
            string key, string def, System.Text.StringBuilder retVal,
            int size, string filePath);

        public IniFileParser(IFileSystemWrapper fileSystemWrapper, IStreamReaderWrapper streamReaderWrapper)
        {
            path = string.Empty;
            this.fileSystemWrapper = fileSystemWrapper;
            this.streamReaderWrapper = streamReaderWrapper;
        }

        public IniFileParser() : this(new FileSystemWrapper(), new StreamReaderWrapper()) { }

        public List<SecurityPolicySection> GetSections()
        {
            return sections;
        }

        public void SetPath(string path)
        {
            this.path = path;
        }

        public string IniReadValue(string section, string key)
        {
            // Values longer than the 255-character buffer are truncated. A missing section or key
            // returns the empty default.
            var temp = new System.Text.StringBuilder(255);
            GetPrivateProfileString(section, key, string.Empty, temp, 255, path);
            return temp.ToString();
        }

        public void ParseIniFile()
        {
            if (!fileSystemWrapper.IsFileExists(path))
                throw new FileNotFoundException($"File does not exist {path}");

            using (StreamReader sr = streamReaderWrapper.CreateStreamReaderWrapper(path))
            {
                string line;
                string currentSection = string.Empty;
                string comment = ";";
                sections = new List<SecurityPolicySection>();
                SecurityPolicySection currentSectionObject = null;
                while ((line = sr.ReadLine()) != null)
                {
                    // Trim whitespace and skip empty lines or comments
                    line = line.Trim();
                    // Lines starting with ";" are comments. The check runs after trimming, so
                    // indented comments are skipped too.
                    if (line.Length == 0 || line.StartsWith(comment))
                        continue;

                    // Check for section
                    if (line.StartsWith("[") && line.Contains("]"))
                    {
                        int endIndex = line.IndexOf(']');
                        // The section name is the text between "[" and the first "]"; anything
                        // after the "]" is ignored.
                        currentSection = line.Substring(1, endIndex - 1).Trim();
                        // A section is added to the list only when the next section starts or the
                        // file ends, so the last section needs the add after the loop.
                        if (currentSectionObject != null)
                            this.sections.Add(currentSectionObject);
                        currentSectionObject = new SecurityPolicySection { Name = currentSection.Trim() };
                        currentSectionObject.Keys = new Dictionary<string, IniValue>();
                    }
                    // Check for key-value pair
                    else if (line.Contains("="))
                    {
                        int equalSignIndex = line.IndexOf('=');
                        string key = line.Substring(0, equalSignIndex).Trim();
                        string value = line.Substring(equalSignIndex + 1).Trim();
                        // Keys are stored lowercased and qualified by their section, e.g. "Foo =
                        // 1" under [Bar] becomes "[bar]foo".
                        string keyName = $"[{currentSection}]{key}".ToLowerInvariant();

                        // Remove quotes around values
                        if (value.StartsWith("\"") && value.EndsWith("\""))
                            value = value.Substring(1, value.Length - 2);

                        // Repeated keys are kept instead of overwritten: the second gets "~2", the
                        // third "~3", and so on, because the suffix starts at 1 and is incremented
                        // before it is used.
                        if (currentSectionObject != null && currentSectionObject.Keys?.ContainsKey(keyName) == true)
                        {
                            // Duplicate key handling: append a unique suffix like "~2", "~3", ...
                            int suffix = 1;
                            string uniqueKey;

                            // Ensure the new key name is unique
                            do
                            {
                                uniqueKey = $"{keyName}~{(++suffix)}";
                            }
                            while (currentSectionObject.Keys.ContainsKey(uniqueKey));
                            var expectedValue = value.Split(',');
                            var baselineValue = new IniValue
                            {
                                ExpectedValue = expectedValue.ToList()
                            };
                            // Add the key-value pair to the appropriate section
                            currentSectionObject.Keys.Add(uniqueKey, baselineValue);
                        }
                        else
                        {
                            var expectedValue = value.Split(',');
                            var baselineValue = new IniValue
                            {
                                ExpectedValue = expectedValue.ToList()
                            };
                            // Add the key-value pair to the appropriate section
                            currentSectionObject?.Keys?.Add(keyName, baselineValue);
                        }
                    }
                }
                if (currentSectionObject != null)
                    this.sections.Add(currentSectionObject);
            }
        }
    }
}

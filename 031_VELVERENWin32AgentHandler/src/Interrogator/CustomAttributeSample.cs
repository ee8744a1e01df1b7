using System.Diagnostics.CodeAnalysis;
using System.Text;
using VELVEREN.Win32.AgentHandler.Common;
using VELVEREN.Win32.AgentHandler.Interrogator;
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.Utilities.DeviceCapability;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.RegistryManager;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Device.Management.Models;
using EvviNo.Hub.Device.Management.Providers;
using EvviNo.Hub.HubApi;
using CustomAttribute = VELVEREN.Win32.AgentHandler.Interrogator.CustomAttribute;

namespace VELVEREN.Win32.AgentHandler.Interrogator;

public class CustomAttributeSample : ICustomAttributeSample
{
    private readonly IHelper helper;
    private readonly IBios bios;
    private readonly IComputerSystem computerSystem;
    private readonly IFileSystemWrapper fileSystemWrapper;
    private readonly IRegistryHelper registryHelper;
    private readonly ILogger<CustomAttributeSample> logger;
    private readonly IXmlReaderWrapper xmlReaderWrapper;

    public CustomAttributeSample(
        IHelper helper,
        IDeviceManagementProvider deviceManagementProvider,
        IFileSystemWrapper fileSystemWrapper,
        IRegistryHelper registryHelper,
        ILogger<CustomAttributeSample> logger,
        IXmlReaderWrapper xmlReaderWrapper)
    {
        this.helper = helper;
        // The provider is asked for these objects once, here; each PrepareSamplesAsync call reads
        // Model and SerialNumber from the stored objects.
        this.bios = deviceManagementProvider.GetBios();
        this.computerSystem = deviceManagementProvider.GetComputerSystem();
        this.fileSystemWrapper = fileSystemWrapper;
        this.registryHelper = registryHelper;
        this.logger = logger;
        this.xmlReaderWrapper = xmlReaderWrapper;
    }

    public object SampleObject { get; set; }

    /// <summary>
    /// Prepares the Samples Async.
    /// </summary>
    /// <returns></returns>
    public Task<SampleMessageEntity> PrepareSamplesAsync()
    {
        SampleMessageEntity sampleMessage = new SampleMessageEntity();
        try
        {
            List<byte> bytes = new List<byte>();
            // The saved list must be read before CreateCustomAttributeOutputFile overwrites it
            // below; reversing the order would compare the current values with themselves, and no
            // change would ever be reported.
            List<CustomAttribute> customAttributeStoredValues = GetCustomAttributesListFromOutputFile();
            List<CustomAttribute> customAttributeCurrentValues = GetCustomAttributesFromRegistry();

            string model = computerSystem.Model;
            string serialNumber = bios.SerialNumber;

            // Model and serial number join the current list under fixed names, so a hardware
            // change is detected like any registry change. An empty or null value is left out, and
            // if it was present last time, GetChangedValues reports it as removed.
            if (!string.IsNullOrEmpty(model))
            {
                CustomAttribute attribute = new CustomAttribute
                    { Name = "Device Model", Value = model };
                customAttributeCurrentValues.Add(attribute);
            }

            if (!string.IsNullOrEmpty(serialNumber))
            {
                CustomAttribute attribute = new CustomAttribute
                    { Name = "Serial Number", Value = serialNumber };
                customAttributeCurrentValues.Add(attribute);
            }

            // Removed attributes count as changes here, even though only the current list is
            // encoded below; the result only decides whether a sample is sent.
            List<CustomAttribute> customAttributeToBeAddedToSample =
                GetChangedValues(customAttributeStoredValues, customAttributeCurrentValues);

            // The file is rewritten on every call, including when nothing changed, so the next
            // call compares against this call's values.
            CreateCustomAttributeOutputFile(customAttributeCurrentValues);

            short dataLength;

            byte[] byteName;
            byte[] bytesLength;
            byte[] byteCustomAttributeCount;

            // No change means nothing to send: the body is an empty array rather than a header
            // with zero attributes.
            if (customAttributeToBeAddedToSample.Count == 0)
            {
                sampleMessage.SampleMessage = Array.Empty<byte>();
                return Task.FromResult(sampleMessage);
            }

            // Fixed prefix: a 2-byte length, the ASCII name, then a 2-byte count of the current
            // attributes. "services.exe" has 12 characters, so the body starts with the short 12
            // in the machine's byte order, followed by 12 name bytes.
            dataLength = (short)"services.exe".Length;
            byteName = Encoding.ASCII.GetBytes("services.exe");
            bytesLength = BitConverter.GetBytes(dataLength);
            byteCustomAttributeCount = BitConverter.GetBytes((short)customAttributeCurrentValues.Count);

            //Adding Length, Name and Attribute Count bytes
            bytes.AddRange(bytesLength);
            bytes.AddRange(byteName);
            bytes.AddRange(byteCustomAttributeCount);
            // for dynamic attrubute
            foreach (CustomAttribute item in customAttributeCurrentValues)
            {
                // Each attribute is written as a 2-byte name length, the name, a 2-byte value
                // length and the value. For Name "Serial Number" and Value "ABC" that is 2 + 13 +
                // 2 + 3 = 20 bytes. Characters outside ASCII become '?' under this encoding.
                byte[] byteAttributeName = Encoding.ASCII.GetBytes(item.Name);
                byte[] bytesAttributeNameLength = BitConverter.GetBytes((short)byteAttributeName.Length);

                byte[] AttributeValue = Encoding.ASCII.GetBytes(item.Value);
                byte[] bytesAttributeValueLength = BitConverter.GetBytes((short)AttributeValue.Length);
                bytes.AddRange(bytesAttributeNameLength);
                bytes.AddRange(byteAttributeName);
                bytes.AddRange(bytesAttributeValueLength);
                bytes.AddRange(AttributeValue);
            }

            sampleMessage.SampleMessage =
                Utility.AddHeaderToSample(bytes, InterrogatorEnumerations.CustomAttributeSample);
        }
        catch (Exception e)
        {
            // Any exception that escapes the helpers ends here and yields an empty body, so a
            // partially built byte list is never sent.
            logger.LogError(e, "Error occurred during creating Custom Attribute Sample.");

            sampleMessage.SampleMessage = Array.Empty<byte>();
        }

        return Task.FromResult(sampleMessage);
    }

    /// <summary>
    /// Gets Changed Values
    /// </summary>
    /// <param name="customAttributeStoredValues"></param>
    /// <param name="customAttributeCurrentValues"></param>
    /// <returns></returns>
    private List<CustomAttribute> GetChangedValues(List<CustomAttribute> customAttributeStoredValues,
        List<CustomAttribute> customAttributeCurrentValues)
    {
        // Returns every current attribute that is new or whose value differs from the saved one,
        // then every saved attribute whose name no longer appears. Example: saved {A=1, B=2, D=5}
        // and current {A=1, B=3, C=4} give {B=3, C=4, D=5}. Names are compared exactly
        // (case-sensitive) here, and only the first saved entry with a matching name is
        // considered.
        logger.LogDebug("Getting Changed Values.");
        List<CustomAttribute> customAttributeToBeAddedToSample = new List<CustomAttribute>();

        foreach (CustomAttribute registryAttribute in customAttributeCurrentValues)
        {
            bool isFound = false;
            foreach (CustomAttribute outputFileItem in customAttributeStoredValues)
            {
                if (outputFileItem.Name != registryAttribute.Name)
                {
                    continue;
                }

                isFound = true;

                // Null and empty are treated as the same value; without this check, a saved null
                // against a current empty string would be reported as a change.
                if (string.IsNullOrEmpty(outputFileItem.Value) && string.IsNullOrEmpty(registryAttribute.Value))
                {
                    break;
                }

                if (outputFileItem.Value != registryAttribute.Value)
                {
                    customAttributeToBeAddedToSample.Add(registryAttribute);
                }

                break;
            }

            if (!isFound)
            {
                customAttributeToBeAddedToSample.Add(registryAttribute);
            }
        }

        // Second pass catches deletions: an attribute saved last time but absent now is included
        // with its old value.
        foreach (CustomAttribute outputFileItem in customAttributeStoredValues)
        {
            if (!customAttributeCurrentValues.Exists(x => x.Name == outputFileItem.Name))
            {
                customAttributeToBeAddedToSample.Add(outputFileItem);
            }
        }

        return customAttributeToBeAddedToSample;
    }

    /// <summary>
    /// Create Custom Attribute Output File
    /// </summary>
    /// <param name="currentCustomAttributes"></param>
    private void CreateCustomAttributeOutputFile(List<CustomAttribute> currentCustomAttributes)
    {
        try
        {
            // Writes an attributes root with one attribute element per item, carrying name and
            // value attributes, and overwrites services.exe.xml. This is the format
            // GetCustomAttributesListFromOutputFile reads back. An empty list still produces a
            // file with an empty root.
            logger.LogDebug("Creating Custom Attribute Output File.");
            var doc = new System.Xml.XmlDocument();
            System.Xml.XmlNode docNode = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
            doc.AppendChild(docNode);

            System.Xml.XmlNode productsNode = doc.CreateElement("attributes");
            doc.AppendChild(productsNode);
            foreach (CustomAttribute item in currentCustomAttributes)
            {
                System.Xml.XmlElement productNode = doc.CreateElement("attribute");
                System.Xml.XmlAttribute name = doc.CreateAttribute("name");
                name.Value = item.Name;
                System.Xml.XmlAttribute value = doc.CreateAttribute("value");
                value.Value = item.Value;
                productNode.Attributes.Append(name);
                productNode.Attributes.Append(value);
                productsNode.AppendChild(productNode);
            }

            doc.Save(Path.Combine(helper.CacheFolderPath, "services.exe.xml"));
        }
        catch (Exception e)
        {
            // Errors are only logged, so a failed save leaves the previous file in place, and the
            // next call compares against those older values.
            logger.LogError(e, "CreateCustomAttributeOutputFile");
        }
    }

    /// <summary>
    /// Get Custom Attributes from registry
    /// </summary>
    private List<CustomAttribute> GetCustomAttributesFromRegistry()
    {
        // Each XML profile in the Profiles folder under the cache folder may name registry values
        // to report. Every attribute found is read from the registry and tagged with its profile
        // file's last write time, and duplicates are then reduced to one entry per name. A missing
        // folder yields an empty list.
        logger.LogDebug("Fetching Custom Attributes from Registry.");
        List<CustomAttribute> customAttributes = new List<CustomAttribute>();
        string customAttributeFolder = Path.Combine(helper.CacheFolderPath, "Profiles");
        try
        {
            if (fileSystemWrapper.IsDirectoryExists(customAttributeFolder))
            {
                foreach (string key in fileSystemWrapper.GetFiles(customAttributeFolder, "*.xml"))
                {
                    System.Xml.XmlReader characteristicsReader = null;

                    try
                    {
                        characteristicsReader = xmlReaderWrapper.Create(key);
                        bool foundFlag = false;
                        // MinValue remains when the write time cannot be read, so attributes from
                        // that file lose to any dated duplicate in the merge below.
                        DateTime csLastModifiedTime = DateTime.MinValue;
                        try
                        {
                            csLastModifiedTime = fileSystemWrapper.GetLastWriteTime(key);
                        }
                        catch (Exception exception)
                        {
                            logger.LogError("Unable to fetch the last modified datetime of the file {file}. Reason : {message}",key,exception.Message);
                        }
                        // Reads forward to the first characteristic element whose type attribute
                        // matches the managed registry-info type; a file without one contributes
                        // nothing.
                        while (characteristicsReader.Read())
                        {
                            if (characteristicsReader.Name.Equals("characteristic") &&
                                characteristicsReader.NodeType == System.Xml.XmlNodeType.Element && characteristicsReader.GetAttribute("type") == "com.windowspc.getregistryinfo.managed")
                            {
                                foundFlag = true;
                                break;
                            }
                        }

                        if (foundFlag)
                        {
                            // From that point, every reg_value element up to the end of the
                            // document is taken, not only those inside the characteristic. Non-XML
                            // errors on one element are logged, and reading continues with the
                            // next node.
                            while (true)
                            {
                                try
                                {
                                    if (!characteristicsReader.Read())
                                    {
                                        break;
                                    }

                                    if (characteristicsReader.Name.Equals("reg_value") && characteristicsReader.NodeType == System.Xml.XmlNodeType.Element)
                                    {
                                        string? customAttribute = characteristicsReader.GetAttribute("custom_attribute_name");
                                        string? keyName = characteristicsReader.GetAttribute("key_name");
                                        string? valueName = characteristicsReader.GetAttribute("value_name");

                                        // A missing or empty registry value is stored as an empty
                                        // string, so the attribute still appears in the list and
                                        // still takes part in change detection.
                                        string? attributeValue = registryHelper.GetValueFromRegistry(keyName, valueName);
                                        if (customAttribute == null)
                                        {
                                            continue;
                                        }

                                        CustomAttribute csattr = new CustomAttribute
                                        {
                                            Name = customAttribute,
                                            Value = string.IsNullOrEmpty(attributeValue)
                                                ? string.Empty
                                                : attributeValue,
                                            LastModifiedDate = csLastModifiedTime
                                        };
                                        customAttributes.Add(csattr);
                                    }
                                }
                                catch (System.Xml.XmlException eofXmlException)
                                {
                                    logger.LogError(eofXmlException, nameof(GetCustomAttributesFromRegistry));
                                    // After a malformed XML part, the entry being read is recorded
                                    // as "XML-error". Reading of this file then stops, and later
                                    // profile files and the duplicate merge below still run.
                                    if (characteristicsReader.Name.Equals("reg_value"))
                                    {
                                        CustomAttribute csattr = new CustomAttribute
                                        {
                                            Name = characteristicsReader.GetAttribute("custom_attribute_name"),
                                            Value = "XML-error",
                                            LastModifiedDate = csLastModifiedTime
                                        };
                                        customAttributes.Add(csattr);
                                    }
                                    
                                    characteristicsReader.Close();
                                    break;
                                    //Keep the valid custom attributes read before the XML failure. This repeats every time the sample is fetch and can be fixed by fixing the .xml file
                                }
                                catch (Exception e)
                                {
                                    logger.LogError(e, nameof(GetCustomAttributesFromRegistry));
                                }
                            }
                        }
                    }
                    catch (System.Xml.XmlException eofXmlException)
                    {
                        // An XmlException outside the reg_value loop, such as during the
                        // characteristic search, is recorded under the file name without extension
                        // (e.g. "Profile1" for Profile1.xml), with value "XML-error" and no
                        // last-modified time.
                        CustomAttribute customAttribute = new CustomAttribute()
                            { Name = Path.GetFileNameWithoutExtension(key), Value = "XML-error" };
                        customAttributes.Add(customAttribute);
                        logger.LogError(eofXmlException, nameof(GetCustomAttributesFromRegistry));
                    }
                    catch (Exception e)
                    {
                        logger.LogError(e, nameof(GetCustomAttributesFromRegistry));
                    }
                    finally
                    {
                        // Closes the reader on every path; the inner XML handler may already have
                        // closed it.
                        if (characteristicsReader != null)
                        {
                            characteristicsReader.Close();
                        }
                    }
                }

                // Merge step: names are compared ignoring case. For each name that occurs more
                // than once, only the entry with the latest LastModifiedDate is kept, placed where
                // its first occurrence was. Ties go to the later entry because of >=. Example:
                // "Owner" from a file written at 10:00 and "owner" from one written at 11:00 leave
                // only the 11:00 entry.
                List<CustomAttribute> customAttributes1 = new List<CustomAttribute>();
                if (customAttributes.Count > 0)
                {
                    foreach (CustomAttribute customAttribute in customAttributes)
                    {
                        {
                            List<CustomAttribute> tempList = customAttributes.FindAll(x =>
                                x.Name.Equals(customAttribute.Name, StringComparison.OrdinalIgnoreCase));
                            if (tempList.Count > 1)
                            {
                                // The Find check adds a duplicated name once, when its first
                                // occurrence is visited; later occurrences of that name are
                                // skipped.
                                if (customAttributes1.Find(x =>
                                        x.Name.Equals(tempList.ElementAt(0).Name,
                                            StringComparison.OrdinalIgnoreCase)) == null)
                                {
                                    CustomAttribute latestAttribute = tempList.ElementAt(0);
                                    foreach (CustomAttribute attribute in tempList)
                                    {
                                        if (attribute.LastModifiedDate >= latestAttribute.LastModifiedDate)
                                        {
                                            latestAttribute = attribute;
                                        }
                                    }

                                    customAttributes1.Add(latestAttribute);
                                }
                            }
                            else
                            {
                                customAttributes1.Add(customAttribute);
                            }
                        }
                    }

                    // The merged list is returned only when something was collected; otherwise the
                    // empty original list falls through to the final return.
                    return customAttributes1;
                }
            }
            else
            {
                logger.LogDebug("Directory {customAttributeFolder} Not Found", customAttributeFolder);
            }
        }
        catch (DirectoryNotFoundException directoryNotFoundException)
        {
            logger.LogError(directoryNotFoundException, "Directory Not Found.");
        }

        return customAttributes;
    }

    /// <summary>
    /// Get Custom Attributes from Output File.
    /// </summary>
    private List<CustomAttribute> GetCustomAttributesListFromOutputFile()
    {
        // Reads back each attribute element written by CreateCustomAttributeOutputFile; a missing
        // name or value attribute gives null for that field. A missing file leaves the list empty,
        // and a read error leaves only the entries read before it. Every current attribute not in
        // the list is then treated as new by GetChangedValues.
        logger.LogDebug("GFetching Custom Attributes list from Output File.");
        List<CustomAttribute> customAttributes = new List<CustomAttribute>();
        string filePath = Path.Combine(helper.CacheFolderPath, "services.exe.xml");
        try
        {
            using (var reader = xmlReaderWrapper.Create(filePath))
            {
                while (reader.Read())
                {
                    if (reader.Name.Equals("attribute") &&
                        reader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        CustomAttribute attr = new CustomAttribute
                            { Name = reader.GetAttribute("name"), Value = reader.GetAttribute("value") };
                        customAttributes.Add(attr);
                    }
                }
            }
        }
        catch (DirectoryNotFoundException)
        {
            // When the cache folder path does not exist, a nested CustomAttributes folder is
            // created under it, and an empty list is returned.
            fileSystemWrapper.CreateDirectory(Path.Combine(helper.CacheFolderPath, "CustomAttributes",
                "CustomAttributes"));
        }
        catch (FileNotFoundException)
        {
            logger.LogError("Custom attribute file not found.");
        }
        catch (Exception e)
        {
            logger.LogError(e, "Error during fetching the custom attributes from the xml.");
        }

        return customAttributes;
    }
}

/// <summary>
/// LastModifiedDate is set only for registry-derived entries; entries from the saved file and the
/// hardware values keep DateTime.MinValue, which matters only in the registry merge.
/// </summary>
[ExcludeFromCodeCoverage]
internal class CustomAttribute
{
    public string Name { get; set; }
    public string Value { get; set; }
    public DateTime LastModifiedDate { get; set; }

    public CustomAttribute()
    {
    }
}

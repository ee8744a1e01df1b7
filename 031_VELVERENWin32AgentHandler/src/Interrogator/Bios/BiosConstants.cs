namespace VELVEREN.Win32.AgentHandler.Interrogator.Bios
{
    /// <summary>
    /// Class to store bios constants.
    /// </summary>
    public static class BiosConstants
    {
        /// <summary>
        /// The Bios Enumeration text.
        /// </summary>
        public const string DCIM_BIOSEnumeration = "DCIM_BIOSEnumeration";

        /// <summary>
        /// Name of the class holding warranty data.
        /// </summary>
        public const string DCIM_AssetWarrantyInformation = "DCIM_AssetWarrantyInformation";

        /// <summary>
        /// Warranty refresh.
        /// </summary>
        public const string RefreshWarranty = nameof(RefreshWarranty);

        /// <summary>
        /// The Dell bios attributes text.
        /// </summary>
        public const string BIOS_ATTRIBUTES = "BiosAttributes";

        /// <summary>
        /// The DCIM sys man management scope path.
        /// </summary>
        public const string DCIM_SYSMAN_PATH = @"\\localhost\ROOT\dcim\sysman";

        /// <summary>
        /// The WMI root path.
        /// </summary>
        public const string WMI_ROOT = @"\\localhost\ROOT\wmi";

        /// <summary>
        /// Query for battery static data and getting designed capacity.
        /// </summary>
        public const string BatteryStaticDataQuery = "SELECT DesignedCapacity FROM BatteryStaticData";

        /// <summary>
        /// Key to designed battery capacity.
        /// </summary>
        public const string BatteryDesignedCapacity = "DesignedCapacity";

        /// <summary>
        /// Query for battery charged capacity.
        /// </summary>
        public const string BatteryFullChargeQuery = "SELECT FullChargedCapacity FROM BatteryFullChargedCapacity";

        /// <summary>
        /// Key to full charged capacity.
        /// </summary>
        public const string BatteryFullChargedCapacity = "FullChargedCapacity";

        /// <summary>
        /// The AttributeName key from DCIM_BIOSEnumeration class.
        /// </summary>
        public const string ATTRIBUTE_NAME = "AttributeName";

        /// <summary>
        /// The IsReadOnly key from DCIM_BIOSEnumeration class.
        /// </summary>
        public const string IS_READONLY = "IsReadOnly";

        /// <summary>
        /// The CurrentValue key from DCIM_BIOSEnumeration class.
        /// </summary>
        public const string CURRENT_VALUE = "CurrentValue";

        /// <summary>
        /// The DefaultValue key from DCIM_BIOSEnumeration class.
        /// </summary>
        public const string DEFAULT_VALUE = "DefaultValue";

        /// <summary>
        /// The PossibleValues key from DCIM_BIOSEnumeration class.
        /// </summary>
        public const string POSSIBLE_VALUES = "PossibleValues";

        /// <summary>
        /// The PossibleValuesDescription key from DCIM_BIOSEnumeration class.
        /// </summary>
        public const string POSSIBLE_VALUES_DESCRIPTION = "PossibleValuesDescription";

        /// <summary>
        /// Query selecting the DCIM classes.
        /// </summary>
        public const string SELECT_DCIM_CLASSES = @"SELECT * FROM meta_class WHERE __Class LIKE ""%DCIM%"" AND NOT __Class LIKE ""[_][_]%"" AND NOT __Class LIKE ""CIM[_]%"" AND NOT __Class LIKE ""Win32_Perf%"" AND NOT __Class LIKE ""MSFT[_]%""";

        /// <summary>
        /// System properties.
        /// </summary>
        public const string SystemProperties = nameof(SystemProperties);

        /// <summary>
        /// Bios attributes.
        /// </summary>
        public const string BiosAttributes = nameof(BiosAttributes);

        /// <summary>
        /// Configuration package file name.
        /// </summary>
        public const string ConfigurationPackageFileName = nameof(ConfigurationPackageFileName);

        /// <summary>
        /// Select all query keyword.
        /// </summary>
        public const string SELECT_ALL = "SELECT * FROM";

        /// <summary>
        /// Select all from DCIM_BIOSEnumeration.
        /// </summary>
        public const string SELECT_DCIM_BIOSEnumeration = SELECT_ALL + " " + DCIM_BIOSEnumeration;

        /// <summary>
        /// The major version number of Windows 10.
        /// </summary>
        public const int Win10MajorVersion = 10;

        /// <summary>
        /// DCIM_BIOSService class name
        /// </summary>
        public const string DCIM_BIOSService = nameof(DCIM_BIOSService);

        /// <summary>
        /// DCIM_BIOSPassword class name
        /// </summary>
        public const string DCIM_BIOSPassword = nameof(DCIM_BIOSPassword);

        /// <summary>
        /// SetBIOSAttributes method name
        /// </summary>
        public const string SetBIOSAttributes = nameof(SetBIOSAttributes);

        /// <summary>
        /// AttributeValue parameter name
        /// </summary>
        public const string AttributeValue = nameof(AttributeValue);

        /// <summary>
        /// AuthorizationToken parameter name
        /// </summary>
        public const string AuthorizationToken = nameof(AuthorizationToken);

        /// <summary>
        /// SetResult key name
        /// </summary>
        public const string SetResult = nameof(SetResult);

        /// <summary>
        /// Password Status
        /// </summary>
        public const string AdminPwd = nameof(AdminPwd);

        /// <summary>
        /// Is password set
        /// </summary>
        public const string IsSet = nameof(IsSet);

        /// <summary>
        /// This is what set from the device in case of no warranty data.
        /// </summary>
        public const long DCMDefaultDate = 621355968000000000;

        /// <summary>
        /// Used to remove the any junk characters from the given bios value.
        /// </summary>
        public static readonly char[] TRIM_CHARS = new char[] { ' ', ';', '\"' };

        /// <summary>
        /// Utility method to clean the raw bios value.
        /// </summary>
        /// <param name="value">The raw bios value.</param>
        /// <returns>The stripped string.</returns>
        public static string Trim(string value)
        {
            // Only braces, double quotes, backslashes and tabs are removed, anywhere in the
            // string; spaces and semicolons are kept. For "{\"On\"}" the result is "On". A null
            // value throws.
            return value
                           .Replace("{", string.Empty)
                           .Replace("}", string.Empty)
                           .Replace("\"", string.Empty)
                           .Replace("\\", string.Empty)
                           .Replace("\t", string.Empty);
        }
    }
}

/*
 * Keeps an in-memory copy of the BIOS attributes returned by the WMI class DCIM_BIOSEnumeration in
 * root\dcim\sysman, keyed by attribute name, and uses it both to report values and to decide which
 * writes to make through the SetBIOSAttributes method of DCIM_BIOSService. BuildDcimCache has to
 * run first, because the reporting, validation, charge-limit and peak-shift methods read Cache
 * without a null check. The charge-limit and peak-shift setters compare cached current values with
 * the requested ones and call SetBIOSAttributeAsync only for fields that differ. Reporting methods
 * add "[key, value]" row strings to a caller-owned table keyed by class name.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.WMI;

namespace VELVEREN.Win32.AgentHandler.Interrogator.Bios
{
    public class DcimCache : IDcimCache
    {
        /// <summary>
        /// The cached current value of this attribute is read as "start,stop", two integers
        /// separated by a comma.
        /// </summary>
        private const string PrimaryChargeCustomLimit = "Primary Battery Custom Charge Limit";

        private readonly IWmiHelper wmiHelper;
        private readonly ILogger<DcimCache> logger;

        public DcimCache(ILogger<DcimCache> logger, IWmiHelper wmiHelper)
        {
            this.logger = logger;
            this.wmiHelper = wmiHelper;
        }

        /// <summary>
        /// Null until BuildDcimCache runs; names are matched with the dictionary's default
        /// case-sensitive comparer.
        /// </summary>
        public IDictionary<string, IBiosAttribute> Cache { get; set; }

        /// <summary>
        /// Returns true whenever the query yields at least one object, even if every object was
        /// skipped for an empty or repeated name; returns false for zero objects or any exception,
        /// leaving the cache emptied or partly filled.
        /// </summary>
        public bool BuildDcimCache()
        {
            try
            {
                // An existing dictionary is cleared rather than replaced, so any holder of the
                // same instance sees the rebuilt contents.
                if (Cache == null)
                {
                    Cache = new Dictionary<string, IBiosAttribute>();
                }
                else if (Cache.Count != 0)
                {
                    Cache.Clear();
                }

                var rCollection = this.wmiHelper.GetManagementObjectList(@"\\localhost\ROOT\dcim\sysman", "DCIM_BIOSEnumeration");
                if (rCollection.Count > 0)
                {
                    foreach (ManagementBaseObject result in rCollection)
                    {
                        var attribute = new BiosAttribute(result);
                        if (!string.IsNullOrEmpty(attribute.AttributeName))
                        {
                            // The first object with a given name wins; later ones are logged with
                            // their MOF text and dropped.
                            if (Cache.ContainsKey(attribute.AttributeName))
                            {
                                this.logger.LogWarning("Dell command monitor is behaving unexpectedly, profile install may not succeed.");
                                this.logger.LogDebug("Bios Enumeration returned duplicated attributes {p0} RAW: {p1}", attribute.AttributeName, result.GetText(TextFormat.Mof));
                                continue;
                            }

                            Cache.Add(attribute.AttributeName, attribute);
                        }
                    }

                    return true;
                }

                this.logger.LogError("Failed to build bios cache, dell command monitor not installed or not functioning");
                return false;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to build bios cache, dell command monitor not installed or not functioning");
                return false;
            }
        }

        /// <summary>
        /// Adds a row under the fixed class name "BiosAttributes" using the attribute's description
        /// rather than its raw value; a name not in the cache adds nothing.
        /// </summary>
        public void GetBiosAttributeValues(IDictionary<string, List<string>> classTable, string attrName)
        {
            IBiosAttribute biosAttribute;
            if (Cache.TryGetValue(attrName, out biosAttribute))
            {
                AddClassKeyValuePair(classTable, "BiosAttributes", attrName, biosAttribute.CurrentValueDescription);
            }
        }

        /// <summary>
        /// Adds one row per returned object that has the property; when the query returns more than
        /// one object, keys get a running suffix counted over the objects that had it, so three
        /// objects give "Name (0)", "Name (1)", "Name (2)". A failure is logged and swallowed, and
        /// rows added before it stay.
        /// </summary>
        public void GetSystemProperties(IDictionary<string, List<string>> classTable, string className, string propName)
        {
            int count = 0;

            try
            {
                var rCollection = this.wmiHelper.GetManagementObjectList(@"\\localhost\ROOT\dcim\sysman", className);
                foreach (ManagementBaseObject result in rCollection)
                {
                    var currentProp = result.Properties.Cast<PropertyData>().Where(p => p.Name.Equals(propName)).FirstOrDefault();
                    if (currentProp != null)
                    {
                        // A property whose value is null is still reported, with an empty string.
                        string currentPropValue = string.Empty;
                        if (currentProp.Value != null)
                        {
                            currentPropValue = GetPropertyString(currentProp);
                        }

                        var key = rCollection.Count > 1 ? $"{propName} ({count++})" : propName;
                        AddClassKeyValuePair(classTable, className, key, currentPropValue);
                    }
                }
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Unable able to retrieve system property: {propName}", propName);
            }
        }

        /// <summary>
        /// Returns true on a zero result, when WMI returns no result object, or when validation
        /// decides no write is needed; returns false after three non-zero results or on a
        /// ManagementException. With knownValue set, the cache is not consulted and the value is
        /// sent as given.
        /// </summary>
        public async Task<bool> SetBIOSAttributeAsync(string attributeName, string attributeValue, string password, bool knownValue)
        {
            bool retVal = false;
            try
            {
                var inParams = new Dictionary<string, object>
                {
                    { "AttributeName", new string[] { attributeName } },
                    { "AttributeValue", new string[] { attributeValue } },
                    { "AuthorizationToken", password }
                };

                // Validation runs before the first invoke because, when it approves, it replaces
                // the AttributeValue entry with the value the attribute maps the request to.
                if (knownValue || IsAttributeValid(attributeName, attributeValue, inParams))
                {
                    // Each non-zero result is followed by a one-second wait, the third included,
                    // so a value that never takes costs about three seconds before false is
                    // returned.
                    for (var x = 0; x < 3; x++)
                    {
                        object outParams = null;
                        try
                        {
                            wmiHelper.Invoke(@"\\localhost\ROOT\dcim\sysman", "DCIM_BIOSService", null, "SetBIOSAttributes",
                                inParams, "SetResult", out outParams);
                            // A missing result object is logged, treated as success and ends the
                            // retries.
                            if (outParams is null)
                            {
                                this.logger.LogWarning("Bios attribute not available : {attributeName}", attributeName);
                                retVal = true;//Ignore if its not available
                                break;
                            }

                            // Only the first element is checked, zero meaning success; a result of
                            // another type throws InvalidCastException, which the
                            // ManagementException handler does not catch, so it reaches the
                            // caller.
                            uint[] okSetResult = (uint[])outParams;
                            if (okSetResult[0] == 0)
                            {
                                this.logger.LogDebug("{attributeName} {attributeValue}, okSetResult = {TrueString}, okSetResultValue = {okSetResult}.", attributeName, attributeValue, bool.TrueString, BiosUtils.PropertyToString(okSetResult));
                                retVal = true;
                                break;
                            }
                            else
                            {
                                this.logger.LogDebug("{attributeName} {attributeValue}, okSetResult = {FalseString}, okSetResultValue = {okSetResult}.", attributeName, attributeValue, bool.FalseString, BiosUtils.PropertyToString(okSetResult));
                                await Task.Delay(1000).ConfigureAwait(false);
                            }
                            if (x == 2)
                            {
                                this.logger.LogError("{attributeName} {attributeValue}, okSetResult = {FalseString}, okSetResultValue = {okSetResult}.", attributeName, attributeValue, bool.FalseString, BiosUtils.PropertyToString(okSetResult));
                                retVal = false;
                            }
                        }
                        catch (ManagementException mex)
                        {
                            // A WMI error ends the retries at once, without waiting.
                            this.logger.LogError(mex, "Unable to set BIOS attribute; Attribute Name = {attributeName}", attributeName);
                            retVal = false;
                            break;
                        }
                    }
                }
                else
                {
                    // A skipped write counts as success: the value already matches, the attribute
                    // is read-only, or it is not cached.
                    retVal = true;
                }
            }
            catch (Exception)
            {
                throw;
            }

            return retVal;
        }

        /// <summary>
        /// chargeLimits needs at least two entries, the start attribute name and limit first and
        /// the stop ones second, or VerifyChargeLimitsAsync throws IndexOutOfRangeException. A
        /// missing attribute or a cached value that is not two integers is logged and reported as
        /// success.
        /// </summary>
        public async Task<bool> SetCustomChargeLimitsAsync((string primaryStart, int? startLimit)[] chargeLimits, string password)
        {
            if (Cache.TryGetValue(PrimaryChargeCustomLimit, out var attribute))
            {
                string[] biosLimits = attribute.CurrentValue.Split(',');
                // For example, a cached "50,80" gives a current start of 50 and a current stop of
                // 80.
                if (biosLimits.Length == 2 && int.TryParse(biosLimits[0], out var biosStart) && int.TryParse(biosLimits[1], out var biosStop))
                {
                    return await VerifyChargeLimitsAsync(biosStart, biosStop, chargeLimits, password).ConfigureAwait(false);
                }
            }

            this.logger.LogWarning("Bios attribute not available : {p0}", PrimaryChargeCustomLimit);
            return true;//Ignore if its not available
        }

        public async Task<bool> SetPeakShiftScheduleAsync(Dictionary<string, int[]> peakShiftSchedule, string password)
        {
            // Starts true and is AND-ed with each day, so every day is still processed after a
            // failure and an empty schedule returns true.
            bool isOk = true;
            foreach (var schedule in peakShiftSchedule)
            {
                bool result = true;
                if (Cache.TryGetValue(schedule.Key, out var attribute))
                {
                    var currentValue = attribute.CurrentValue.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // A day's cached value must split into exactly six non-empty entries; anything
                    // else is logged and counts as success.
                    if (currentValue.Length == 6)
                    {
                        result = await SetPeakShiftValuesAsync(currentValue, schedule, password).ConfigureAwait(false);
                    }
                    else
                    {
                        this.logger.LogWarning("Bios attribute not compatible : {Key}", schedule.Key);
                    }
                }
                else
                {
                    this.logger.LogWarning("Bios attribute not available : {Key}", schedule.Key);
                }
                isOk &= result;
            }
            return isOk;
        }

        /// <summary>
        /// Uses the "valuemap" and "values" qualifiers only when both exist, mapping each element
        /// of an array value and joining the results with commas; otherwise the raw value goes to
        /// BiosUtils.PropertyToString.
        /// </summary>
        private string GetPropertyString(PropertyData property)
        {
            string cPropVal = string.Empty;
            var propVal = property.Value;

            var valueQualifier = property.Qualifiers.Cast<QualifierData>().Where(q => q.Name.Equals("values", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
            var descQualifier = property.Qualifiers.Cast<QualifierData>().Where(q => q.Name.Equals("valuemap", StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();

            var descValueArray = descQualifier?.Value as string[];
            var valueString = valueQualifier?.Value as string[];

            if (descValueArray != null && valueString != null)
            {
                var type = propVal.GetType();
                if (type.IsArray)
                {
                    var array = propVal as Array;
                    StringBuilder sb = new StringBuilder();
                    foreach (var arrval in array)
                    {
                        // The value is matched against the valuemap entries and the text comes
                        // from the values entries; with valuemap ["1","2"] and values
                        // ["Off","On"], 2 becomes "On", and an element with no match adds an empty
                        // entry.
                        sb.Append(GetDescriptionValue(arrval, valueString, descValueArray) + ",");
                    }
                    // TrimEnd drops every trailing comma, so [1, 9] gives "Off" while [9, 1] gives
                    // ",Off".
                    cPropVal = sb.ToString().TrimEnd(',');
                }
                else
                {
                    cPropVal = GetDescriptionValue(propVal, valueString, descValueArray);
                }
            }
            else
            {
                cPropVal = BiosUtils.PropertyToString(propVal);
            }

            return cPropVal;
        }

        /// <summary>
        /// A null limit leaves that side unchanged; since a lifted comparison with null is false, a
        /// null limit also prevents the early return even when the other side already matches.
        /// </summary>
        private async Task<bool> VerifyChargeLimitsAsync(int currentStart, int currentStop, (string primaryStart, int? startLimit)[] chargeLimits, string password)
        {
            bool result = true;
            var (primaryStart, startLimit) = chargeLimits[0];
            var (primaryStop, stopLimit) = chargeLimits[1];

            if (currentStart == startLimit && currentStop == stopLimit)
            {
                this.logger.LogDebug("{p0} : Already set to {p1}-{p2} Skipping", PrimaryChargeCustomLimit, startLimit, stopLimit);
                return true;
            }

            // Writes pass knownValue true, so the number is sent as its decimal string without a
            // cache check; the stop side is still tried after the start side fails.
            if (startLimit.HasValue && currentStart != startLimit)
            {
                var r = result;
                r &= await SetBIOSAttributeAsync(primaryStart, startLimit.Value.ToString(), password, true).ConfigureAwait(false);
                result = r;
            }

            if (stopLimit.HasValue && currentStop != stopLimit)
            {
                var r = result;
                r &= await SetBIOSAttributeAsync(primaryStop, stopLimit.Value.ToString(), password, true).ConfigureAwait(false);
                result = r;
            }
            return result;
        }

        /// <summary>
        /// Walks the six fields in the order GetPeakShifIndexValue names them and writes only those
        /// whose requested value differs from the cached one; schedule.Value needs at least six
        /// entries or IndexOutOfRangeException follows.
        /// </summary>
        private async Task<bool> SetPeakShiftValuesAsync(string[] currentValues, KeyValuePair<string, int[]> schedule, string password)
        {
            bool result = true;
            for (int i = 0; i < 6; i++)
            {
                var attribute = GetPeakShifIndexValue(schedule.Key, i);
                // A cached entry that is not an integer skips that field with no write and no log
                // entry.
                if (int.TryParse(currentValues[i], out int state))
                {
                    if (schedule.Value[i] != state)
                    {
                        // result stays false once any write fails, so a later success cannot mask
                        // an earlier failed field.
                        result &= await SetBIOSAttributeAsync(attribute, schedule.Value[i].ToString(), password, true).ConfigureAwait(false);
                    }
                    else
                    {
                        this.logger.LogDebug("{scheduleDay} : Already set to {schedule} Skipping", attribute, schedule.Value[i]);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the trimmed desc entry at the position where an entry of values, trimmed and
        /// compared case-insensitively, equals item.ToString(); a match past the end of desc, or no
        /// match, gives an empty string.
        /// </summary>
        private string GetDescriptionValue(object item, string[] desc, string[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i].Trim().Equals(item.ToString(), StringComparison.InvariantCultureIgnoreCase))
                {
                    return desc.Length <= i ? string.Empty : desc[i].Trim();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Creates the list for a class on first use and skips a row identical to one already
        /// present, so repeated reports add no duplicates.
        /// </summary>
        private void AddClassKeyValuePair(IDictionary<string, List<string>> classTable, string className, string key, string value)
        {
            if (!classTable.Keys.Contains(className))
            {
                classTable[className] = new List<string>();
            }

            if (!classTable.TryGetValue(className, out var classBiosValues))
            {
                return;
            }

            var row = $"[\"{key}\", \"{value}\"]";
            if (!classBiosValues.Contains(row))
            {
                classBiosValues.Add(row);
            }
        }

        /// <summary>
        /// Returns false, meaning no write, when the request equals the cached description or raw
        /// value ignoring case, when the attribute is read-only, or when it is not cached;
        /// otherwise returns true after rewriting the request value.
        /// </summary>
        private bool IsAttributeValid(string attributeName, string attributeValue, Dictionary<string, object> inParams)
        {
            if (Cache.TryGetValue(attributeName, out var attribute))
            {
                if (attribute.CurrentValueDescription.Equals(attributeValue, StringComparison.OrdinalIgnoreCase) || attribute.CurrentValue.Equals(attributeValue, StringComparison.OrdinalIgnoreCase))
                {
                    this.logger.LogDebug("{p0} : Already set to {p1} Skipping", attributeName, attributeValue);
                    return false;
                }

                if (attribute.IsReadOnly)
                {
                    this.logger.LogDebug("{p0} : Is Read-Only Skipping", attributeName);
                    return false;
                }

                // Both branches send the out value of the attribute's TryGetValue, so that method
                // decides what is written when the given value has no specific match.
                if (attribute.TryGetValue(attributeValue, out var realValue))
                {
                    inParams["AttributeValue"] = new string[] { realValue };
                }
                else
                {
                    this.logger.LogDebug("{p0} : specific value not found returning value given {p1}", attributeName, realValue);
                    inParams["AttributeValue"] = new string[] { realValue };
                }
                return true;
            }

            this.logger.LogWarning("Bios attribute not available : {p0}", attributeName);
            return false;
        }

        /// <summary>
        /// Builds the attribute name for one peak-shift field, so ("Monday", 4) gives "Monday
        /// ChargeStartHour"; an index outside 0 to 5 gives an empty string.
        /// </summary>
        private string GetPeakShifIndexValue(string day, int index)
        {
            switch (index)
            {
                case 0:
                    return $"{day} StartHour";
                case 1:
                    return $"{day} StartMin";
                case 2:
                    return $"{day} EndHour";
                case 3:
                    return $"{day} EndMin";
                case 4:
                    return $"{day} ChargeStartHour";
                case 5:
                    return $"{day} ChargeStartMin";
            }

            return string.Empty;
        }
    }
}

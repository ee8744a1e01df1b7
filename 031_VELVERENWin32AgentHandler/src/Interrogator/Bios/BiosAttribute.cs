namespace VELVEREN.Win32.AgentHandler.Interrogator.Bios
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;

    /// <summary>
    /// Class to hold device bios attribute.
    /// </summary>
    public class BiosAttribute : IBiosAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BiosAttribute" /> class.
        /// </summary>
        public BiosAttribute()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BiosAttribute" /> class with Dell bios instance.
        /// </summary>
        /// <param name="obj">The managementBaseObject object.</param>
        public BiosAttribute(ManagementBaseObject obj)
        {
            // Any other input leaves every property at its default, including a null
            // PossibleValues list, so TryGetValue would throw on it.
            if (obj != null && obj.Properties.Count != 0)
            {
                // The two arrays are kept until every property has been read, because the pairing
                // below needs both and the property order is not relied on.
                string[] possibleValuesDescription = null;
                string[] possibleValues = null;
                this.PossibleValues = new List<(string, string)>();

                // A property name that matches no case is ignored.
                foreach (PropertyData data in obj.Properties)
                {
                    switch (data.Name)
                    {
                        case BiosConstants.ATTRIBUTE_NAME:
                            this.AttributeName = BiosUtils.PropertyToString(data.Value);
                            break;
                        case BiosConstants.IS_READONLY:
                            bool isReadOnly;
                            // A value that does not parse as a boolean leaves IsReadOnly at false
                            // instead of throwing.
                            if (bool.TryParse(BiosUtils.PropertyToString(data.Value), out isReadOnly))
                            {
                                this.IsReadOnly = isReadOnly;
                            }

                            break;
                        case BiosConstants.CURRENT_VALUE:
                            this.CurrentValue = BiosUtils.PropertyToString(data.Value);
                            break;
                        case BiosConstants.POSSIBLE_VALUES_DESCRIPTION:
                            // Empty entries are dropped, so "A,,B" gives two entries; this can
                            // shift the pairing with the values array.
                            possibleValuesDescription = BiosUtils.PropertyToString(data.Value).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            break;
                        case BiosConstants.POSSIBLE_VALUES:
                            possibleValues = BiosUtils.PropertyToString(data.Value).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                            break;
                    }
                }

                // Pairing is by position, so the lists are only used when they have the same
                // count; otherwise PossibleValues stays empty and CurrentValueDescription stays
                // unset.
                if (possibleValuesDescription != null && possibleValues != null && possibleValuesDescription.Length == possibleValues.Length)
                {
                    int index = 0;

                    foreach (string value in possibleValuesDescription)
                    {
                        // Trailing periods are removed from both sides, so "Enabled." is paired as
                        // "Enabled".
                        string desc = value.TrimEnd('.');
                        string val = possibleValues[index].TrimEnd('.');

                        this.PossibleValues.Add((desc, val));

                        // This throws if no CurrentValue property was read, because CurrentValue
                        // is then null. When several entries match, the last one wins.
                        if (this.CurrentValue.Equals(val, StringComparison.InvariantCultureIgnoreCase))
                        {
                            this.CurrentValueDescription = desc;
                        }

                        index++;
                    }

                    // When no value matches, the raw current value stands in as its description.
                    if (string.IsNullOrEmpty(this.CurrentValueDescription))
                    {
                        this.CurrentValueDescription = this.CurrentValue;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read only.
        /// </summary>
        /// <value><c>true</c> if this instance is read only; otherwise, <c>false</c>.</value>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets name of the bios setting that is being queried.
        /// </summary>
        public string AttributeName { get; set; }

        /// <summary>
        /// Gets or sets current value of the bios attribute queried
        /// </summary>
        public string CurrentValue { get; set; }

        /// <summary>
        /// Gets or sets current value in string format.
        /// </summary>
        public string CurrentValueDescription { get; set; }

        /// <summary>
        /// Gets or sets list of all possible Values that can be set for this attribute.
        /// </summary>
        public IList<(string Description, string Value)> PossibleValues { get; set; }

        /// <summary>
        /// Method to validate the given in value against the possible values.
        /// </summary>
        /// <param name="inValue">The input value string.</param>
        /// <param name="realValue">The valid string if found.</param>
        /// <returns>True if found.</returns>        
        public bool TryGetValue(string inValue, out string realValue)
        {
            (string Description, string Value) matchingVal = this.PossibleValues.FirstOrDefault(v => v.Description == inValue);
            bool isMatchingInVal = this.PossibleValues.Any(v => v.Value == inValue);

            // A match on description wins over a match on raw value, and the value paired with
            // that description is returned. For pairs ("Enabled","1"), the input "Enabled" gives
            // "1". Both comparisons are ordinal and case-sensitive, unlike the lookup in the
            // constructor.
            if (!string.IsNullOrEmpty(matchingVal.Value))
            {
                realValue = matchingVal.Value;
                return true;
            }
            else if (isMatchingInVal)
            {
                // The input is already one of the raw values, so it is returned unchanged.
                realValue = inValue;
                return true;
            }

            // On failure the input is still returned, so callers must check the result and not the
            // out value.
            realValue = inValue;
            return false;
        }
    }
}

/*
 * Models device restrictions as a global list of name, type and value entries plus per-profile
 * groups of the same entries, and builds hash text from them. GetSampleValueToComputeHash appends
 * the sample type, then every global entry, then each profile's key followed by its entries, all
 * in list order.
 */
namespace LanvaRen.UEM.DeviceSampling.Models.V2;

using System;
using System.Collections.Generic;
using System.Text;

[Serializable]
public class RestrictionEntry
{
    public String Name { get; set; }
    public String Type { get; set; }
    public String Value { get; set; }
}
[Serializable]
public class RestrictionsSample : InterrogatorTypedSample
{
    public List<RestrictionEntry> GlobalRestrictions { get; set; }
    public List<ProfileEntry> ProfileRestrictions { get; set; }

    public override SampleTypes SampleType => SampleTypes.Restrictions;

    public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
    {
        _ = stringBuilder.Append(SampleType);

        if (GlobalRestrictions != null)
        {
            foreach (var item in GlobalRestrictions)
            {
                _ = stringBuilder.Append(item.Name);

                _ = stringBuilder.Append(item.Type);

                _ = stringBuilder.Append(item.Value);
            }
        }

        // A profile with a null Restrictions list still contributes its Key, so its text differs
        // from that of a missing profile.
        if (ProfileRestrictions != null)
        {
            foreach (var item in ProfileRestrictions)
            {
                _ = stringBuilder.Append(item.Key);

                if (item.Restrictions != null)
                {
                    foreach (var element in item.Restrictions)
                    {
                        _ = stringBuilder.Append(element.Name);

                        _ = stringBuilder.Append(element.Type);

                        _ = stringBuilder.Append(element.Value);
                    }
                }
            }
        }

        return stringBuilder.ToString();
    }
}

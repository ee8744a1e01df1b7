/*
 * Holds a list of per-user entries and flattens it into one string: the sample type name, then,
 * for each entry in list order, its user name, sync flag, login flag, data quota and data used,
 * all appended with no separators.
 */
using System.Collections.Generic;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [System.Serializable]
    public class UserListSample : InterrogatorTypedSample
    {
        public List<UserList> UserLists { get; set; }

        public override SampleTypes SampleType => SampleTypes.UserList;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);

            // A null list adds nothing after the type name, so the same list in a different order
            // gives a different string, and each element must be non-null because it is
            // dereferenced.
            if (UserLists != null)
            {
                foreach (var value in UserLists)
                {
                    stringBuilder.Append(value.UserName);
                    stringBuilder.Append(value.HasDataToSync);
                    stringBuilder.Append(value.IsLoggedIn);
                    stringBuilder.Append(value.DataQuota);
                    stringBuilder.Append(value.DataUsed);
                }
            }

            return stringBuilder.ToString();
        }
    }
}

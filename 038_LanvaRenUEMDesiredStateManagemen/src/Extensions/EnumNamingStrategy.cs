/*
 * Naming policy that rewrites each name with the ToUpperSnakeCaseString extension; JsonUtility
 * attaches it to the enum converter for seeded resources.
 */
using System.Text.Json;
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    internal class EnumNamingStrategy : JsonNamingPolicy
    {
        public EnumNamingStrategy()
            : base()
        {
        }

        public override string ConvertName(string name)
        {
            return name.ToUpperSnakeCaseString();
        }
    }
}

/*
 * Scales a byte count to KB, MB or GB by dividing by 1024 per step until it falls below 1024, and
 * returns the value with the unit name.
 */
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions
{
    public static class SizeExtensions
    {
        public static Tuple<float, string> GetAppSize(this long size)
        {
            // Sizes under 1024 bytes, negative ones included, return 0 rather than the actual
            // count.
            if (size < 1024) return new Tuple<float, string>(0, AppSizeUnit.bytes.ToString());
            var convertedSize = size / 1024.0f;
            if (convertedSize < 1024)
                return new Tuple<float, string>(convertedSize, AppSizeUnit.KB.ToString());
            // For example, 5,242,880 bytes is 5120 KB at this point and becomes 5 MB.
            convertedSize = convertedSize / 1024;
            if (convertedSize < 1024)
                return new Tuple<float, string>(convertedSize, AppSizeUnit.MB.ToString());
            convertedSize = convertedSize / 1024;
            return new Tuple<float, string>(convertedSize, AppSizeUnit.GB.ToString());
        }
    }
}

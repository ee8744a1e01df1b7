using System;
using System.ComponentModel;
using System.Globalization;

namespace Core.Data.Contracts
{
    /// <summary>
    /// Converts an identifier given as a Guid or a number into the string form the models keep.
    /// </summary>
    public class IDCoverter : StringConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(Guid) || sourceType == typeof(int) || sourceType == typeof(long) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return value is Guid || value is int || value is long
                ? Convert.ToString(value, CultureInfo.InvariantCulture)
                : base.ConvertFrom(context, culture, value);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Text;

namespace VELVEREN.Win32.Utilities.Extensions
{
    /// <summary>
    /// Extensions for sample building
    /// </summary>
    public static class SampleExtensions
    {
        /// <summary>
        /// Adds bytes for int into sample
        /// </summary>
        public static void AddSampleRange(this List<byte> sample, int bytesToAdd)
        {
            sample.AddRange(BitConverter.GetBytes(bytesToAdd));
        }

        public static void AddSampleRange(this List<byte> sample, bool? bytesToAdd)
        {
            if (bytesToAdd.HasValue)
            {
                sample.AddRange(BitConverter.GetBytes(bytesToAdd.Value));
            }
        }

        /// <summary>
        /// Adds bytes for string into sample
        /// </summary>
        public static void AddSampleRange(this List<byte> sample, string value)
        {
            //UTF8 encoding will increase or decrease the size of bytes based on string characters
            if (!string.IsNullOrWhiteSpace(value))
            {
                byte[] bytesToAdd = Encoding.UTF8.GetBytes(value);
                //Explicitly setting these non nullable variables as byte[] can be null but compiler doesn't get it
                if (bytesToAdd != null)
                {
                    sample.AddRange(BitConverter.GetBytes((short)bytesToAdd.Length));
                    sample.AddRange(bytesToAdd);
                }
            }
            else
            {
                sample.AddRange(BitConverter.GetBytes(false));
            }
        }

        /// <summary>
        /// Adds bytes for string into sample
        /// </summary>
        public static void AddSampleRangeBytesFromString(this List<byte> sample, string value)
        {
            //UTF8 encoding will increase or decrease the size of bytes based on string characters
            if (value != null)
            {
                var bytesToAdd = Encoding.UTF8.GetBytes(value);
                var hasBytes = bytesToAdd != null;
                var hasBytesBit = BitConverter.GetBytes(hasBytes);
                sample.AddRange(hasBytesBit);

                if (hasBytes)
                {
                    sample.AddRange(BitConverter.GetBytes((short)bytesToAdd.Length));
                    sample.AddRange(bytesToAdd);
                }
            }
        }

        /// <summary>
        /// Adds bytes for int into sample, takes into consideration if the greeting actually has the int
        /// </summary>
        public static void AddSampleRangeHasValue(this List<byte> sample, int? bytesToAdd)
        {
            sample.AddRange(BitConverter.GetBytes(bytesToAdd.HasValue));
            if (bytesToAdd.HasValue)
            {
                sample.AddRange(BitConverter.GetBytes(bytesToAdd.Value));
            }
        }

        /// <summary>
        /// Adds bytes for bool into sample, takes into consideration if the greeting actually has the bool
        /// </summary>
        public static void AddSampleRangeHasValue(this List<byte> sample, bool? bytesToAdd)
        {
            sample.AddRange(BitConverter.GetBytes(bytesToAdd.HasValue));
            if (bytesToAdd.HasValue)
            {
                sample.AddRange(BitConverter.GetBytes(bytesToAdd.Value));
            }
        }
        public static void AddSampleRangeHasValue(this List<byte> sample, byte[] bytesToAdd, bool hasBytesFromString = false)
        {
            var hasBytes = bytesToAdd != null;
            var hasBytesBit = BitConverter.GetBytes(hasBytes);
            sample.AddRange(hasBytesBit);
            if (hasBytes)
            {
                if (hasBytesFromString)
                {
                    //Ensures the length of the byteArray is specified before adding the array to sample
                    sample.AddRange(BitConverter.GetBytes((short)bytesToAdd.Length));
                }
                sample.AddRange(bytesToAdd);
            }
        }

        /// <summary>
        /// Adds a DateTime to the greeting, takes into consideration nullable values.
        /// </summary>
        public static void AddSampleRangeHasValue(this List<byte> sample, DateTime? dateTime)
        {
            var primaryExecStartHasBytes = BitConverter.GetBytes(dateTime.HasValue);
            sample.AddRange(primaryExecStartHasBytes);
            if (dateTime.HasValue)
            {
                sample.AddRange(BitConverter.GetBytes(dateTime.Value.ToBinary()));
            }
        }

        /// <summary>
        /// Adds bytes for string into sample, takes into consideration if the greeting actually has the string
        /// </summary>
        public static void AddSampleRangeHasValue(this List<byte> sample, string value)
        {
            //UTF8 encoding will increase or decrease the size of bytes based on string characters
            if (!string.IsNullOrWhiteSpace(value))
            {
                var bytesToAdd = Encoding.UTF8.GetBytes(value);
                var hasBytes = bytesToAdd != null;
                var hasBytesBit = BitConverter.GetBytes(hasBytes);
                sample.AddRange(hasBytesBit);

                if (hasBytes)
                {
                    //Ensures the length of the byteArray is specified before adding the array to sample
                    sample.AddRange(BitConverter.GetBytes((short)bytesToAdd.Length));
                    sample.AddRange(bytesToAdd);
                }
            }
            else
            {
                sample.AddRange(BitConverter.GetBytes(false));
            }
        }
    }
}

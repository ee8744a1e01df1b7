/*
 * A sample that carries a Bluetooth MAC address, normalized when it is assigned; its hash input is
 * the sample type followed by that address.
 */
using System;
using System.Text;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class BluetoothInformationSample : InterrogatorTypedSample
    {
        private string macAddress;

        public string MACAddress
        {
            get => macAddress;
            // The setter stores whatever TryGetColonHexaDecimalNotation writes to the out field,
            // not the raw value.
            set => value.TryGetColonHexaDecimalNotation(out macAddress);
        }

        public override SampleTypes SampleType => SampleTypes.BlueToothInformation;

        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            stringBuilder.Append(SampleType);
            stringBuilder.Append(MACAddress);
            return stringBuilder.ToString();
        }
    }
}

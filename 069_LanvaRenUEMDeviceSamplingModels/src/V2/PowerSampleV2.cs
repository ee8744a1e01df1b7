using System;
using System.Runtime.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Class representing Power sample on windows.
    /// </summary>
    [Serializable]
    [DataContract]
    public class PowerSampleV2 : PowerSample
    {
    }
}

/*
 * Adds nothing to SystemSampleV2 and inherits its properties, hashing and sample type.
 */
using System;
using LanvaRen.UEM.Extensions.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class SystemSampleV3 : SystemSampleV2
    {

    }
}

/*
 * Adds nothing to SystemSampleV3; V5 through V8 all derive from it.
 */
using System;
using LanvaRen.UEM.Extensions.Json;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class SystemSampleV4 : SystemSampleV3
    {
    }
}

/*
 * Serializable key and value string pair, with no hashing or validation.
 */
using System;
namespace LanvaRen.UEM.DeviceSampling.Models.V2 
{
   [Serializable]
   public class ComplianceAttributeSample
   {
      public string AttributeKey { get; set; }
      public string AttributeValue { get; set; }
   }
}

/*
 * Pairs a string Key with a list of RestrictionEntry items. Nothing here sets or checks either
 * one.
 */
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    [Serializable]
    public class ProfileEntry
    {
        public string Key { get; set; }

        public List<RestrictionEntry> Restrictions { get; set; }
    }
}

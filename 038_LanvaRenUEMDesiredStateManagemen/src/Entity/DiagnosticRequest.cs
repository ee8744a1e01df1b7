/*
 * An evaluation context of name and object pairs, plus the UUID of the resource to diagnose.
 */
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class DiagnosticRequest
    {
        public Dictionary<string, object> EvaluationContext { get; set; } 
        public Guid ResourceUuid { get; set; }
    }
}

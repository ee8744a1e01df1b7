/*
 * One Parallel branch: a States map keyed by state name and entered at StartAt, with Uuid skipped
 * by JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public class Branch
    {
        [JsonIgnore]
        public Guid Uuid { get; set; }

        public string Comment { get; set; }

        public string StartAt { get; set; }

        public IDictionary<string, BaseState> States { get; set; }
    }
}

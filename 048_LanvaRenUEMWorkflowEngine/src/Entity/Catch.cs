/*
 * Pairs a list of error names with the name of the state to go to next.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using System.Collections.Generic;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public class Catch
    {
        public List<string> ErrorEquals { get; set; }

        public string Next { get; set; }
    }
}

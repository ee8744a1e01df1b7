/*
 * Workflow definition keyed by Uuid, with a version, name, type, comment, StartAt step name,
 * schema version and its collection of steps.
 */
using LiteDB;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Core.Model
{
    public class WorkflowModel
    {
        /// <summary>
        /// Starts WorkflowSteps as an empty HashSet so steps can be added without a null check.
        /// WorkflowStepModel does not override Equals, so only the same instance added twice is
        /// collapsed.
        /// </summary>
        public WorkflowModel()
        {
            WorkflowSteps = new HashSet<WorkflowStepModel>();
        }
        [BsonId]
        public string Uuid { get; set; }

        public string Version { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public string Comment { get; set; }

        public string StartAt { get; set; }

        public string SchemaVersion { get; set; }

        public ICollection<WorkflowStepModel> WorkflowSteps { get; set; }
    }
}

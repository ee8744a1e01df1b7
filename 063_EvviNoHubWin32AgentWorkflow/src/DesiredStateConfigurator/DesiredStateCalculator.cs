/*
 * Compares the workflows a device is entitled to with the workflows it has now, matching them by
 * ResourceId, and sorts them into new, changed and obsolete sets. CalculateDesiredState uses two
 * private predicates. DetectNew reports an item whose id is missing from the other list, and it is
 * reused with the lists swapped to find obsolete entries. DetectChange reports an item whose id is
 * present but whose version string differs.
 */
using EvviNo.Hub.Win32Agent.Workflow.Entities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EvviNo.Hub.Win32Agent.Workflow.DesiredStateConfigurator
{
    /// <summary>
    /// Desired state calculator
    /// </summary>
    public class DesiredStateCalculator : IDesiredStateCalculator
    {
        /// <summary>
        /// Calculates desired state based on entitled workflows versus the current workflow
        /// </summary>
        /// <param name="entitled">Entitled state</param>
        /// <param name="currentState">Current State</param>
        /// <returns>desired state</returns>
        public DesiredState CalculateDesiredState(IEnumerable<WorkflowResource> entitled, IEnumerable<WorkflowResource> currentState)
        {
            // NewWorkflow and Changed are lazy LINQ queries that run again each time they are
            // enumerated, while Obsolete is built into a list right here. For example, entitled {A
            // v1, B v2} against current {B v1, C v1} gives new A, changed B and obsolete C.
            return new DesiredState
            {
                NewWorkflow = entitled.Where(p => DetectNew(p, currentState)),
                Changed = entitled.Where(p => DetectChange(p, currentState)),
                Obsolete = currentState.Where(p => DetectNew(p, entitled)).ToList()
            };
        }

        private bool DetectChange(WorkflowResource entitledMetadata, IEnumerable<WorkflowResource> currentMetadata)
        {
            foreach (WorkflowResource workflow in currentMetadata)
            {
                // Versions are compared ordinally and case-sensitively, so "1.0" against "1.0.0"
                // counts as a change, while two null versions count as equal.
                if (workflow.ResourceId.Equals(entitledMetadata.ResourceId) && !string.Equals(entitledMetadata.Version, workflow.Version, StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        private bool DetectNew(WorkflowResource entitledMetadata, IEnumerable<WorkflowResource> currentMetadata)
        {
            // Each item triggers a full scan of the other list, so the total cost grows with the
            // product of the two list sizes.
            return !currentMetadata.Select(p => p.ResourceId).Contains(entitledMetadata.ResourceId);
        }
    }
}

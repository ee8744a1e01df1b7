/*
 * Pairs the desired resources grouped for drift calculation with a flat list for the DRL event;
 * the constructor stores both as given, and the public setters can replace either.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class DesiredResourceDetails
    {
        public DesiredResourceDetails(DesiredResources desiredResourcesForDriftCalculation, System.Collections.Generic.List<DesiredResource> desiredResourceListForDRLEvent)
        {
            DesiredResourcesForDriftCalculation = desiredResourcesForDriftCalculation;
            DesiredResourceListForDRLEvent = desiredResourceListForDRLEvent;
        }
        public DesiredResources DesiredResourcesForDriftCalculation { get; set; }
        public System.Collections.Generic.List<DesiredResource> DesiredResourceListForDRLEvent { get; set; }
    }
}

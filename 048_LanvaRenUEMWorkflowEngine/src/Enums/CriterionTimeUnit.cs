/*
 * Time units for a criterion, from Hours (0) up to Months (3).
 */
namespace LanvaRen.UEM.WorkflowEngine.Enums
{
    public enum CriterionTimeUnit
    {
        Hours,
        Days,
        Weeks,
        Months
    }
}

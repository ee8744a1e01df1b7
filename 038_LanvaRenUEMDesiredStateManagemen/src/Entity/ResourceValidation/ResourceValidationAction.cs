/*
 * Validation verdicts: UNKNOWN 0, NOT_ALLOWED 1, ALLOWED 2 by position.
 */
#pragma warning disable CS1591
namespace LanvaRen.UEM.DesiredStateManagement.Entity.ResourceValidation
{
    public enum ResourceValidationAction
    {
        UNKNOWN,
        NOT_ALLOWED,
        ALLOWED
    }
}

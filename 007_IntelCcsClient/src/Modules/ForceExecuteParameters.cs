/*
 * Adds no members and behaves exactly like ExecuteParameters, differing only by its type.
 */
namespace Intel.Ccs.Client.Modules
{
    public class ForceExecuteParameters : ExecuteParameters
    {
    }
}

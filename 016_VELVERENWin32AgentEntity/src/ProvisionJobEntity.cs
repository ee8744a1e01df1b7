/*
 * Declares an entity class with no members, so it carries no data.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob;

namespace VELVEREN.Win32.Agent.Entity
{
    public class ProvisionJobEntity
    {
    }
}

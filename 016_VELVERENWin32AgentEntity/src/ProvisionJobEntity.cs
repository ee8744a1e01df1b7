/*
 * Declares an entity class with no members, so it carries no data.
 */
using VELVEREN.Win32.Agent.Entity.ProvisionJob;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Applications;

namespace VELVEREN.Win32.Agent.Entity
{
    public class ProvisionJobEntity
    {
    }
}

/*
 * One registry action on a path, with a list of key value details.
 */
namespace VELVEREN.Win32.Agent.Entity.RegistryOperation
{
    using System.Collections.Generic;

    public class RegistryOperationDetails
    {
        public string RegistryPath { get; set; }

        public RegistryActionType Action { get; set; }

        public List<RegistryKeyDetails> Value { get; set; }
    }
}

using Intel.Ccs.Client.Abstractions;

namespace C2CClientModule.Interfaces
{
    /// <summary>
    /// Interface defining methods related to getting dynamic device information
    /// and checking its state. Includes the following:
    /// 1. Check of device control mode
    /// 2. Return AMT UUID number associated with the device
    /// 3. Return device hostname
    /// 4. Return DNS suffix for the device
    /// 5. Return ECS Id associated with the device
    /// 6. Return a string command that will be sent to the device
    /// based on specific module arguments
    /// 7. Update the last time of an execution attempt for a specific device
    /// 8. Check if the device is in a valid state to move through the
    /// activation process
    /// </summary>
    internal interface IDeviceInformation
    {
        /// <summary>
        /// Method that checks device control mode
        /// </summary>
        /// <returns>A tuple with a bool and string indicating successful check and
        /// resulting control mode respectively</returns>
        (bool, string) GetControlMode();

        /// <summary>
        /// Method that returns the AMT UUID
        /// </summary>
        /// <returns>A string indicating the UUID</returns>
        string GetAmtUuid();

        /// <summary>
        /// Method that returns the hostname
        /// </summary>
        /// <returns>A string indicating the hostname</returns>
        string GetHostname();

        /// <summary>
        /// Method that returns the DNS Suffix
        /// </summary>
        /// <returns>A string indicating the DNS suffix</returns>
        string GetDnsOs();
        
        /// <summary>
        /// Method that retrieves the value of unique_device_id from the result of 'c2c list' command
        /// </summary>
        /// <returns>A string indicating the result of running 'c2c list' from 
        /// the c2c tool</returns>
        string GetAmtEcsInfo();

        /// <summary>
        /// Method that returns a command based on the client input (ie. activation,
        /// configuration, and calls the C2C tool function to add it to a list of command that will be
        /// executed (in the near future) by the device 
        /// </summary>
        /// <returns>A string command to be sent to the device</returns>
        string GetExecutionCommand(IModuleExecutionProperties modExecProps);

        /// <summary>
        /// Method that updates the last time ECS received an execution attempt of an operation
        /// </summary>
        /// <param name="ecs_device_id">String name of the compute system</param>
        /// <param name="source">Source of the console message that is troubleshooting context</param>
        /// <returns>True if successful, false if update attempt was unsuccessful</returns>
        bool UpdateLastTimeExec(string ecs_device_id, string source);

        /// <summary>
        /// Method that checks if the device is in a valid state to move through
        /// activation
        /// </summary>
        /// <returns>A tuple with a bool and string indicating successful sync and the
        /// resulting AMT uuid read from the device respectively</returns>
        (bool, string) IsInValidState();

        /// <summary>
        /// Method that checks if uuid retrieved from the device using the c2c tool is the same as the one registered in ECS
        /// </summary>
        /// <returns>A tuple with a bool and string indicating if the uuid matches</returns>
        (bool, string) IsUuidValid(string ecsDeviceId);
    }
}

using System.Threading.Tasks;
using VELVEREN.Win32.AgentHandler.Interrogator.Bitlocker;

namespace EvviNo.Hub.Win32Agent.Bitlocker.Business.Helper.HubBitlockerInput
{
    /// <summary>
    /// Defines contract to show pre-boot input prompt to user
    /// </summary>
    public interface IHubUserInputHelper
    {
        /// <summary>
        /// Method to get user input from hub or native enrollment
        /// </summary>
        /// <param name="minimumLength"> minimum length of the pin/password </param>
        /// <param name="protectorType"> bitlocker protector type </param>
        /// <param name="isEnhancedPinRequired"> controls the use of hub pre-boot experience </param>
        /// <param name="isBitlockerToGoPrompt"> controls the use of bitlocker to go prompt </param>
        /// <param name="driveLetter"> drive letter </param>
        Task<string> GetInputFromUserAsync(int minimumLength, ProtectorType protectorType, bool isEnhancedPinRequired, bool isBitlockerToGoPrompt, string driveLetter = "");
    }
}

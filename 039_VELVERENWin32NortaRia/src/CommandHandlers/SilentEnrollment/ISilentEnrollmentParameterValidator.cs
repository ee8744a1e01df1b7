/*
 * Contract for checking a silent enrollment parameter dictionary and returning whether it passes.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.NortaRia.CommandHandlers.SilentEnrollment
{
    public interface ISilentEnrollmentParameterValidator
    {
        bool Validate(Dictionary<string, string> parameters);
    }
}

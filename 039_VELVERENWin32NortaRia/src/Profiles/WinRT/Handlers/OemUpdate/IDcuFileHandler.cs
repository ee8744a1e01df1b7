/*
 * Contract for the Dcu policy XML file: creating it from an OemUpdateProfileEntity or as an empty
 * file with a success flag, returning its path, and saving it to a given path.
 */
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using VELVEREN.Win32.Utilities.GenericHelper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate
{
    public interface IDcuFileHandler
    {
        bool CreatePolicyXml(OemUpdateProfileEntity profileEntity);
        bool CreateEmptyPolicyXml();
        string GetPolicyXmlPath();
        void SavePolicyXmlFile(string policyFilePath);
    }
}

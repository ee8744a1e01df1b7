/*
 * Declares readers for auto-detect, auto-script, manual and bypass proxy settings, each with a
 * default and an HKCU variant. Auto-detect returns bool? so that no value can be reported.
 */
namespace VELVEREN.Win32.Utilities.Bitsadmin
{
    using System.Collections.Generic;

    public interface IGetInetProxyConfig
    {
        bool? GetAutoDetectProxy();

        bool? GetAutoDetectProxyFromHkcu();

        string GetAutoScriptProxy();

        string GetManualProxy();

        string GetManualProxyFromHkcu();

        string GetAutoScriptProxyFromHkcu();

        List<string> GetProxyBypassFromHkcu();

        List<string> GetProxyBypass();
    }
}

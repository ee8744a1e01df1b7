using System.Runtime.InteropServices;

namespace VELVEREN.Windows.SystemAndSecurity.Firewall
{
    /// <summary>
    /// The Windows firewall manager (the HNetCfg.FwMgr COM class), created with <c>new NetFwMgr()</c>.
    /// </summary>
    [ComImport]
    [Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2")]
    [CoClass(typeof(NetFwMgrClass))]
    public interface NetFwMgr : FirewallConfiguration.INetFwMgr
    {
    }

    [ComImport]
    [Guid("304CE942-6E39-40D8-943A-B913C40C9CD4")]
    public class NetFwMgrClass
    {
    }
}

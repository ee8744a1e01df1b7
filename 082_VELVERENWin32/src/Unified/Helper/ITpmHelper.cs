
namespace VELVEREN.Win32.Unified.Helper
{
    public interface ITpmHelper
    {
        string GetPCR1ValueFromTPM();
    }
}

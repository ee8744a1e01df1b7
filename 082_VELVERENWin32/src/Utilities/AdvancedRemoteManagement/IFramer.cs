/*
 * Declares two methods, each taking and returning a byte array: one frames data, one deframes it.
 */
namespace VELVEREN.Win32.Utilities.AdvancedRemoteManagement
{
    public interface IFramer
    {
        byte[] FrameIt(byte[] data);

        byte[] DeframeIt(byte[] data);
    }
}

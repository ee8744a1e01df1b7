/*
 * Two check-in modes with explicit values 1 and 2, so default(HubCheckinMode), which is 0, matches
 * neither.
 */
namespace VELVEREN.Win32.Utilities.Handlers
{
    
    public enum HubCheckinMode
    {
        User = 1,

        Device = 2,
    }
}

/*
 * Script and installer kinds, with Unknown at 0 and Invalid last.
 */
namespace VELVEREN.Win32.Agent.Entity
{
    public enum FileType
    {
        Unknown = 0,
        Batch = 1,
        Powershell = 2,
        Msi = 3,
        Reg=4,
        Exe=5,
        Invalid = 6,
    }
}

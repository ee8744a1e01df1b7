/*
 * Lists the GPO file types, numbered from 0 (METADATA) through 4 (REPORTMETADATA).
 */
namespace VELVEREN.Win32.BaselineGPO.Model
{
    public enum GPOFileType 
    { 
        METADATA, 
        UEM, 
        INF, 
        CSV,
        REPORTMETADATA
    }
}

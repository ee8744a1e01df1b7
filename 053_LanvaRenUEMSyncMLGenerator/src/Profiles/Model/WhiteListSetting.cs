/*
 * Holds one command entry's action, target URI, id, format, type and data as strings. Because it
 * is a struct, it is copied on assignment, so edits to a copy leave the original unchanged.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Model
{
    public struct WhiteListSetting
    {
        public string Action
        {
            get; set;
        }

        public string LocURI
        {
            get; set;
        }

        public string CmdID
        {
            get; set;
        }

        public string Format
        {
            get; set;
        }

        public string Type
        {
            get; set;
        }

        public string Data
        {
            get; set;
        }
    }
}

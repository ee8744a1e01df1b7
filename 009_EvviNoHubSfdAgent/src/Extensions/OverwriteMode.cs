/*
 * Three overwrite choices: never, always, or only when newer.
 */
namespace EvviNo.Hub.SfdAgent.Extensions
{
    public enum OverwriteMode
    {
        Never,

        Always,

        Newer
    }
}

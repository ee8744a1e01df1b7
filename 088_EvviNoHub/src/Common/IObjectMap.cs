/*
 * Declares a lookup that returns an untyped object for a given string name.
 */
namespace EvviNo.Hub.Common
{
    public interface IObjectMap
    {
        object GetValue(string name);
    }
}

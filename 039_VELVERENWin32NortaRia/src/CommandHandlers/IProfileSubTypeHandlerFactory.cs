/*
 * Contract to check for, then create, the handler for a sub-type string.
 */
namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public interface IProfileSubTypeHandlerFactory
    {
        bool IsAvailable(string subType);

        IProfileSubTypeHandler CreateObject(string subType);
    }
}

namespace VELVEREN.Win32.NortaRia.CommandHandlers
{
    public interface IBreakMdmHandler : ICommandHandler
    {
    }
}

namespace EvviNo.Hub.Win32Agent.Enrollment.Business
{
    using System.Threading.Tasks;

    public interface IPasswordResetHandler
    {
        Task ResetDbPasswordAsync();
    }
}

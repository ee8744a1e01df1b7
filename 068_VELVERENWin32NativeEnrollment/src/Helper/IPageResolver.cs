namespace VELVEREN.Win32.NativeEnrollment.Helper
{
    using System.Windows.Forms;

    /// <summary>
    /// Interface defines members to resolve pages.
    /// </summary>
    public interface IPageResolver
    {
        /// <summary>
        /// T must be a ContainerControl so only pages or forms can be resolved.
        /// </summary>
        T GetPage<T>()
            where T : ContainerControl;
    }
}

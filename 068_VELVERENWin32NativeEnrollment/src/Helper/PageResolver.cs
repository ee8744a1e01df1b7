namespace VELVEREN.Win32.NativeEnrollment.Helper
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Class defines members to resolve pages.
    /// </summary>
    public class PageResolver : IPageResolver
    {
        private readonly IServiceProvider serviceProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="PageResolver"/> class.
        /// </summary>
        /// <param name="serviceProvider">Reference of service provider.</param>
        /// <exception cref="ArgumentNullException">If reference of service provider passed is null.</exception>
        public PageResolver(IServiceProvider serviceProvider)
        {
            // A null provider fails at construction rather than on the first page lookup.
            this.serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        /// <inheritdoc/>
        public T GetPage<T>()
            where T : ContainerControl
        {
            // An unregistered page type gives null despite the null-forgiving operator.
            return (T)this.serviceProvider.GetService(typeof(T))!;
        }
    }
}

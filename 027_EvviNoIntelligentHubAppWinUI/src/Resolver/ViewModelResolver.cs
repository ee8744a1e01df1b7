using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;

namespace EvviNo.IntelligentHub.App.WinUI.Resolver
{
    /// <summary>
    /// Hands views their view models from the app's service provider. Autowiring also sets the
    /// view's DataContext, which is where Navigator looks for an INavigationAware view model.
    /// </summary>
    public static class ViewModelResolver
    {
        /// <summary>
        /// Set once by App at start, after the container is built.
        /// </summary>
        public static IServiceProvider ServiceProvider { get; set; }

        public static T GetViewModel<T>() where T : class
        {
            return ServiceProvider.GetService<T>();
        }

        public static T AutowireViewModel<T>(this FrameworkElement view) where T : class
        {
            var viewModel = GetViewModel<T>();
            view.DataContext = viewModel;
            return viewModel;
        }

        /// <summary>
        /// Resolves the view model registered under a name, as the experiences' ViewModelTypeName
        /// gives it; with no name the view model is resolved by its type.
        /// </summary>
        public static T AutowireViewModel<T>(this FrameworkElement view, string viewModelName) where T : class
        {
            if (string.IsNullOrEmpty(viewModelName))
            {
                return view.AutowireViewModel<T>();
            }

            var viewModel = ServiceProvider.GetService<T>(viewModelName);
            view.DataContext = viewModel;
            return viewModel;
        }
    }
}

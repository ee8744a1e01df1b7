/*
 * Registers the web-view page view models as concrete transient types with no interface. Each
 * resolution gets a fresh instance, and consumers must request the class itself.
 */
namespace EvviNo.IntelligentHub.App.WinUI.TypeRegistration
{
	using Microsoft.Extensions.DependencyInjection;
	using EvviNo.IntelligentHub.App.Logic.ViewModels;
	using EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews;

	public static class WebViewModule
	{
		public static void RegisterWebViewModuleType(this IServiceCollection serviceCollection)
		{
			serviceCollection.AddTransient<GbFavoritesPageViewModel>();
			serviceCollection.AddTransient<GbAppCatalogPageViewModel>();
			serviceCollection.AddTransient<HomePageViewModel>();
			serviceCollection.AddTransient<GbPeoplePageViewModel>();
			serviceCollection.AddTransient<GbSupportPageViewModel>();
			serviceCollection.AddTransient<GbNotificationsPageViewModel>();
		}
	}
}

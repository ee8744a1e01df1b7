/*
 * Sets up the support and preferences area in two phases. The first phase registers its dialog
 * services in the DI container. The second runs against the built provider: it creates page
 * experiences that share one navigation service and registers each one with the experience
 * manager. Every page is stored in a static HubExperiences slot, then registered under its Name
 * with its metadata flags.
 */
namespace EvviNo.IntelligentHub.App.WinUI.TypeRegistration
{
	using Microsoft.Extensions.DependencyInjection;
	using System;
	using EvviNo.IntelligentHub.App.Logic.Interfaces;
	using EvviNo.IntelligentHub.App.WinUI.Services;
	using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
	using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

	public static class SupportAndPreferencesModule
	{
		/// <summary>
		/// Each dialog service is transient, so every resolution returns a new instance and no
		/// dialog shares state with another.
		/// </summary>
		public static void RegisterSupportAndPreferencesModuleType(this IServiceCollection serviceCollection)
		{
			serviceCollection.AddTransient<IAddNewDeviceDialogService, AddNewDeviceDialogService>();
			serviceCollection.AddTransient<IEnrollmentEulaDialogService, EnrollmentEulaDialogService>();
			serviceCollection.AddTransient<IDeviceEulasDialogService, DeviceEulasDialogService>();
			serviceCollection.AddTransient<IAcceptedEulaDetailDialogService, AcceptedEulaDetailDialogService>();
			serviceCollection.AddTransient<IPendingDeviceEulaDialogService, PendingDeviceEulaDialogService>();
			serviceCollection.AddTransient<IChangeMfaDeviceDialogService, ChangeMfaDeviceDialogService>();
			serviceCollection.AddTransient<IViewRecoveryKeyDialogService, ViewRecoveryKeyDialogService>();
			serviceCollection.AddTransient<IDeviceActionConfirmationDialogService, DeviceActionConfirmationDialogService>();
		}
		public static void RegisterServiceBehaviors(IServiceProvider serviceProvider)
		{
			// This one navigation service instance is passed to all five experiences created
			// below.
			var hubNavigationService = serviceProvider.GetService<IHubNavigationService>();

			//BlackListedPage 
			HubExperiences.BlackListedPage = new Experience(typeof(EvviNo.IntelligentHub.App.WinUI.Views.Pages.BlackListedPage), hubNavigationService);
			//AccountsPage 
			HubExperiences.AccountsPage = new Experience(typeof(EvviNo.IntelligentHub.App.WinUI.Views.Support.AccountsPage), hubNavigationService);
			//SupportPage 
			HubExperiences.SupportPage = new Experience(typeof(EvviNo.IntelligentHub.App.WinUI.Views.Native.SupportPage), hubNavigationService);
			//BitLockerEncryptionPage 
			HubExperiences.BitLockerEncryptionPage = new Experience(typeof(EvviNo.IntelligentHub.App.WinUI.Views.Pages.BitLockerEncryptionPage), hubNavigationService);
			//HubStatusPage 
			HubExperiences.HubStatusPage = new Experience(typeof(EvviNo.IntelligentHub.App.WinUI.Views.Support.HubStatusPage), hubNavigationService);

			// The HubExperiences assignments above must run first, because each registration reads
			// both the Name and the experience object from those slots.
			var experienceMgr = serviceProvider.GetService<IExperienceManager>();
			// The blacklisted page is registered without metadata, so its Metadata keeps its
			// default.
			experienceMgr.RegisterExperience(HubExperiences.BlackListedPage.Name, new Modules.Infra.Contract.Navigation.Models.ExperienceMetadataKvp
			{
				Experience = HubExperiences.BlackListedPage,
			});

			// ShowMenu is set for the accounts, support and status pages; what the flag does is up
			// to the experience manager.
			experienceMgr.RegisterExperience(HubExperiences.AccountsPage.Name, new Modules.Infra.Contract.Navigation.Models.ExperienceMetadataKvp
			{
				Experience = HubExperiences.AccountsPage,
				Metadata = new Modules.Infra.Contract.Navigation.Models.ExperienceMetadata
				{
					ShowMenu = true,
				},
			});

			experienceMgr.RegisterExperience(HubExperiences.SupportPage.Name, new Modules.Infra.Contract.Navigation.Models.ExperienceMetadataKvp
			{
				Experience = HubExperiences.SupportPage,
				Metadata = new Modules.Infra.Contract.Navigation.Models.ExperienceMetadata
				{
					ShowMenu = true,
				},
			});
			// BitLocker is the only page marked disruptive, and it does not set ShowMenu.
			experienceMgr.RegisterExperience(HubExperiences.BitLockerEncryptionPage.Name, new Modules.Infra.Contract.Navigation.Models.ExperienceMetadataKvp
			{
				Experience = HubExperiences.BitLockerEncryptionPage,
				Metadata = new Modules.Infra.Contract.Navigation.Models.ExperienceMetadata
				{
					IsDisruptive = true
				}
			});

			// The status page is the only one allowed to go back, and it also shows the menu.
			experienceMgr.RegisterExperience(HubExperiences.HubStatusPage.Name, new Modules.Infra.Contract.Navigation.Models.ExperienceMetadataKvp
			{
				Experience = HubExperiences.HubStatusPage,
				Metadata = new Modules.Infra.Contract.Navigation.Models.ExperienceMetadata
				{
					CanGoBack = true,
					ShowMenu = true,
				},
			});
		}
	}
}

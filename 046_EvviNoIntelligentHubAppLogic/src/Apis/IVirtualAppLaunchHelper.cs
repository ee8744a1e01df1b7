using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.Storage.Contract.Models;

namespace EvviNo.IntelligentHub.App.Logic.Apis;

/// <summary>
/// IVirtual app launch helper
/// </summary>
public interface IVirtualAppLaunchHelper
{
    /// <summary>
    /// Gets the context Launch url.
    /// </summary>
    /// <param name="launchUrls">Launch Urls</param>
    /// <param name="urlHandler">URI Protocol</param>
    /// <param name="launchContext">Launch Context</param>
    /// <returns>Launch url</returns>
    string GetContextLaunchUrl(List<LaunchUrl> launchUrls, string urlHandler, string launchContext);

    /// <summary>
    /// Is url for access policy
    /// </summary>
    /// <param name="launchUrls">Launch urls</param>
    /// <returns>True/False</returns>
    bool IsAccessPolicyUrl(List<LaunchUrl> launchUrls);

    /// <summary>
    /// Builds the auth policy URL.
    /// </summary>
    /// <param name="launchUrls">Launch Urls</param>
    /// <param name="launchClient">Launch Client</param>
    /// <param name="npApiSupported">NP Api Supported</param>
    /// <returns>AUTH policy url</returns>
    string BuildAuthPolicyUrl(List<LaunchUrl> launchUrls, string launchClient, string npApiSupported);

    /// <summary>
    /// Show Generic error messages.
    /// </summary>
    /// <param name="errorResponse">Error Response</param>
    Task ShowGenericErrorDialog(LaunchStatusApiResponse errorResponse);

    /// <summary>
    /// Show Authentication password dialog.
    /// </summary>
    /// <param name="entitlement">Entitlement</param>
    /// <param name="launchClient">Launch Client</param>
    Task ShowPasswordDialogAsync(Entitlement entitlement, string launchClient);
}

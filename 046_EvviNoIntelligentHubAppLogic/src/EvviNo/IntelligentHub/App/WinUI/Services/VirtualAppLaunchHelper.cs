/*
 * Gives the launch services shared helpers for choosing launch URLs, expanding URL templates and
 * showing launch error and password dialogs. A template entry carries a "{?name,name}" section.
 * Each name is looked up as a property of QueryParams, and its value is itself expanded and
 * URL-encoded. The resulting pairs replace the section as a query string. The dialog helpers only
 * build the content and hand it to the injected dialog services.
 */
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;
using System.Reflection;

namespace EvviNo.IntelligentHub.App.WinUI.Services
{
    public class VirtualAppLaunchHelper : IVirtualAppLaunchHelper
    {
        /// <summary>
        /// The pattern is greedy, so it spans from the first "{?" to the last "}", and group 1
        /// holds the comma-separated names. It is static and compiled, so all instances share it,
        /// and a match running past 500 ms throws RegexMatchTimeoutException.
        /// </summary>
        private static readonly Regex URL_TEMPLATE_REGEXP =
            new(@"{\?(.*)}", RegexOptions.Compiled, TimeSpan.FromMilliseconds(500));
      
        private readonly ILogger<VirtualAppLaunchHelper> logger;
        private readonly IResourceLoader resourceLoader;
        private readonly IContentMessageDialogService contentMessageDialogService;
        private readonly ILaunchPasswordContentDialogService launchPasswordContentDialogService;
       

        public VirtualAppLaunchHelper(ILogger<VirtualAppLaunchHelper> logger,
            IContentMessageDialogService contentMessageDialogService,
            ILaunchPasswordContentDialogService launchPasswordContentDialogService,
            IResourceLoader resourceLoader)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(contentMessageDialogService, nameof(contentMessageDialogService));
            Validator.ValidateObject(launchPasswordContentDialogService, nameof(launchPasswordContentDialogService));
            Validator.ValidateObject(resourceLoader, nameof(resourceLoader));

            this.logger = logger;
            this.contentMessageDialogService = contentMessageDialogService;
            this.launchPasswordContentDialogService = launchPasswordContentDialogService;
            this.resourceLoader = resourceLoader;
        }

        public string GetContextLaunchUrl(List<LaunchUrl> launchUrls, string urlHandler, string launchContext)
        {
            // Comparisons are ordinal and case-sensitive. A null list, no match, or a matching
            // entry with a null url all give an empty string.
            return launchUrls?.FirstOrDefault(x => ((x.urlHandler == urlHandler) && (x.launchContext == launchContext)))?.url
                  ?? string.Empty;
        }

        public bool IsAccessPolicyUrl(List<LaunchUrl> launchUrls)
        {
            // Only a list of exactly one entry counts; a list of two is never treated as a
            // template, even if one entry is templated.
            return launchUrls != null && launchUrls.Count == 1
                && launchUrls[0].launchContext == "URL_TEMPLATE";
        }

        public string BuildAuthPolicyUrl(List<LaunchUrl> launchUrls, string launchClient, string npApiSupported)
        {
            // Uses the first entry only; a null or empty list reaches the empty check below and
            // yields an empty string.
            var launchUrl = launchUrls?.FirstOrDefault();
            return GetProcessedUrlTemplate(launchUrl?.url, launchUrl?.queryParams, launchClient, npApiSupported);
        }

        private string GetProcessedUrlTemplate(string launchUrl, QueryParams queryParams, string launchClient, string npApiSupported)
        {
            if (string.IsNullOrEmpty(launchUrl))
            {
                return string.Empty;
            }

            var match = URL_TEMPLATE_REGEXP.Match(launchUrl);
            if (match.Success && match.Groups.Count > 1)
            {
                // Names are split on commas without trimming, so "a, b" looks up " b" and finds no
                // property. A name without a value still adds an empty item to the join.
                var transformedParameters = string.Join("&", match.Groups[1].Value.Split(',').Select((parameter) => {
                    return GetParameterWithValue(parameter, queryParams, launchClient, npApiSupported);
                }));

                if (!string.IsNullOrEmpty(transformedParameters))
                {
                    return URL_TEMPLATE_REGEXP.Replace(launchUrl, "?" + transformedParameters);
                }

                // An empty join drops the template section entirely; for example, "u{?x}" with no
                // value for x becomes "u".
                return URL_TEMPLATE_REGEXP.Replace(launchUrl, string.Empty);
            }

            // Text without a template comes back unchanged, which is also where the recursion
            // through GetParameterWithValue ends.
            return launchUrl;
        }

        private string GetParameterWithValue (string parameter, QueryParams queryParams, string launchClient, string npApiSupported)
        {
            var parameterValue = GetValueFromQueryParams(queryParams, parameter, launchClient, npApiSupported);
            if (!string.IsNullOrEmpty(parameterValue))
            {
                // The value is expanded with the same inputs before encoding, so a value holding
                // its own template becomes a nested, encoded URL.
                parameterValue = GetProcessedUrlTemplate(parameterValue, queryParams, launchClient, npApiSupported);
                return parameter + "=" + System.Web.HttpUtility.UrlEncode(parameterValue);
            }
            else
                return string.Empty;
        }

        private string GetValueFromQueryParams(QueryParams queryParams, string parameter, string launchClient, string npApiSupported)
        {
            // Reflection finds the public property by exact, case-sensitive name; an unknown name
            // or a null value gives an empty string.
            var queryParameterProperty = typeof(QueryParams).GetProperty(parameter);
            if (queryParameterProperty == null)
            {
                return string.Empty;
            }

            var queryParameterValue = queryParameterProperty.GetValue(queryParams);
            if (queryParameterValue == null)
            {
                return string.Empty;
            }

            switch (queryParameterProperty.Name) 
            {
                case "clientType":
                    {
                        // Dictionary parameters are keyed by launch client, such as "NATIVE" or
                        // "BROWSER"; a missing key gives an empty string, which drops the pair.
                        return queryParams.clientType.TryGetValue(launchClient, out string? queryParamValue) ? queryParamValue : string.Empty;
                    }
                case "NPAPISupported":
                    {
                        // The key is upper-cased, so "True" from bool.ToString or bool.TrueString
                        // finds a "TRUE" entry.
                        return queryParams.NPAPISupported.TryGetValue(npApiSupported.ToUpperInvariant(), out string? queryParamValue) 
                            ? queryParamValue : string.Empty;
                    }
            }

            // Every other property contributes its ToString text.
            return queryParameterValue.ToString();

        }
        
        public async Task ShowGenericErrorDialog(LaunchStatusApiResponse errorResponse)
        {
            // The server's message is shown only when the code contains "access.denied"
            // (case-sensitive). A null response or a null code falls back to the localized generic
            // message.
            string message = errorResponse?.Code?.Contains("access.denied") == true
                              ? errorResponse?.Message
                              : resourceLoader.GetString("ErrorLaunchGenericMessage/Text");

            await contentMessageDialogService.ShowAsync(new ContentMessageModel()
            {
                PrimaryButtonText = resourceLoader.GetString("Close/Content"),
                Title = resourceLoader.GetString("ErrorLaunchTitle/Text"),
                Content = message
            }).ConfigureAwait(false);
        }
        
        public async Task ShowPasswordDialogAsync(Entitlement entitlement, string launchClient)
        {
            // Logs the entitlement object through the structured {app} placeholder before
            // delegating.
            logger.LogInformation("Open password dialog {app} ", entitlement);
            await launchPasswordContentDialogService.ShowAsync(entitlement, launchClient).ConfigureAwait(false);
        }
    }
}

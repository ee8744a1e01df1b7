using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Deployment.WindowsUpdates
{
    /// <summary>
    /// Unified update information structure for cross-source compatibility.
    /// </summary>
    public class UpdateInfo
    {
        /// <summary>
        /// Gets or sets the update title.
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the update description.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the installation date.
        /// </summary>
        public DateTime InstallationDate { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the update is installed.
        /// </summary>
        public bool IsInstalled { get; set; }

        /// <summary>
        /// Gets or sets the KB article IDs associated with this update.
        /// </summary>
        public List<string> KBArticleIDs { get; set; } = new List<string>();

        /// <summary>
        /// Gets or sets the unique identifier for the update.
        /// </summary>
        public string UpdateId { get; set; }

        /// <summary>
        /// Gets or sets the source of the update information (COM or DISM).
        /// </summary>
        public string Source { get; set; }
    }

    /// <summary>
    /// Provides Windows update information using DISM as the primary method.
    /// </summary>
    public class DismUpdateSource
    {
        private readonly IDismQueryWrapper dismQueryWrapper;

        /// <summary>
        /// Initializes a new instance of the <see cref="DismUpdateSource"/> class.
        /// </summary>
        /// <param name="dismQueryWrapper">Wrapper interface for DISM query operations.</param>
        public DismUpdateSource(IDismQueryWrapper dismQueryWrapper)
        {
            this.dismQueryWrapper = dismQueryWrapper;
        }

        /// <summary>
        /// Gets update information for the specified KB article using DISM.
        /// </summary>
        /// <param name="articleId">The KB article ID to search for.</param>
        /// <returns>Update information if found, null otherwise.</returns>
        public UpdateInfo GetUpdate(string articleId)
        {
            try
            {
                // Clean the article ID format
                string cleanKb = articleId.Replace("KB", string.Empty).Replace("kb", string.Empty);
                string formattedKb = "KB" + cleanKb;

                // Execute DISM query using wrapper method
                var (exitCode, output) = this.dismQueryWrapper.ExecuteDismQuery();
                if (exitCode != 0)
                {
                    Logger.TraceSource.Error(string.Format("DISM command failed with exit code {0}", exitCode));
                    return null;
                }

                // Parse DISM output
                List<DismPackageInfo> packages = ParseDismPackages(output);

                // Find matching update - strictly check for formatted KB, but also check clean for rollups
                DismPackageInfo matchingPackage = packages.FirstOrDefault(p => 
                    p.PackageName.IndexOf(formattedKb, StringComparison.OrdinalIgnoreCase) >= 0 ||
                    (p.PackageName.IndexOf(cleanKb, StringComparison.OrdinalIgnoreCase) >= 0));

                if (matchingPackage != null)
                {
                    UpdateInfo result = new UpdateInfo
                    {
                        Title = matchingPackage.PackageName,
                        Description = matchingPackage.Description ?? string.Empty,
                        InstallationDate = matchingPackage.InstallDate,
                        IsInstalled = matchingPackage.State.Equals("Installed", StringComparison.OrdinalIgnoreCase),
                        UpdateId = matchingPackage.PackageName,
                        Source = "DISM",
                    };

                    result.KBArticleIDs.Add(formattedKb);

                    Logger.TraceSource.Information(
                        "Found update for " + articleId + " in DISM: " + result.Title);

                    return result;
                }

                Logger.TraceSource.Information(
                    "No update found for " + articleId + " in DISM.");

                return null;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(
                    "Error occurred while searching DISM for update " + articleId + ": " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Parses the output from DISM /Get-Packages /English command.
        /// </summary>
        /// <param name="dismOutput">The raw output from DISM command.</param>
        /// <returns>List of parsed package information.</returns>
        private static List<DismPackageInfo> ParseDismPackages(string dismOutput)
        {
            var packages = new List<DismPackageInfo>();

            if (string.IsNullOrEmpty(dismOutput))
                return packages;

            var lines = dismOutput.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            DismPackageInfo currentPackage = null;

            foreach (string line in lines)
            {
                string trimmedLine = line.Trim();

                if (trimmedLine.StartsWith("Package Identity : "))
                {
                    if (currentPackage != null)
                    {
                        packages.Add(currentPackage);
                    }
                    
                    currentPackage = new DismPackageInfo
                    {
                        PackageName = trimmedLine.Substring("Package Identity : ".Length),
                    };
                }
                else if (currentPackage != null)
                {
                    if (trimmedLine.StartsWith("State : "))
                    {
                        currentPackage.State = trimmedLine.Substring("State : ".Length);
                    }
                    else if (trimmedLine.StartsWith("Install Time : "))
                    {
                        string installTime = trimmedLine.Substring("Install Time : ".Length);
                        if (DateTime.TryParse(installTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsedDate))
                        {
                            currentPackage.InstallDate = parsedDate;
                        }
                    }
                    else if (trimmedLine.StartsWith("Description : "))
                    {
                        currentPackage.Description = trimmedLine.Substring("Description : ".Length);
                    }
                }
            }

            // Add the last package if exists
            if (currentPackage != null)
            {
                packages.Add(currentPackage);
            }

            return packages;
        }

        /// <summary>
        /// Internal class to hold parsed DISM package information.
        /// </summary>
        private sealed class DismPackageInfo
        {
            public string PackageName { get; set; }

            public string State { get; set; }

            public DateTime InstallDate { get; set; }

            public string Description { get; set; }
        }
    }
}

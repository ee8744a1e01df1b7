using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation
{
    /// <summary>
    /// Manages the redirection of navigation experiences throughout the hub
    /// </summary>
    public interface IExperienceManager
    {
        /// <summary>
        /// Registers an experience and its metadata
        /// </summary>
        /// <param name="experienceName">Name of the expience</param>
        /// <param name="metadataKvp">Metadata of the experience</param>
        void RegisterExperience(string experienceName, ExperienceMetadataKvp metadataKvp);

        /// <summary>
        /// Registers an experience and its metadata given an <see cref="Experience"/> object
        /// </summary>
        /// <param name="experience">An experience object containing the name and metadata to register the experience with the experience router</param>
        void RegisterExperience(Experience experience);

        /// <summary>
        /// Performs a navigation
        /// </summary>
        /// <param name="experienceName">Name of the experience</param>
        /// <param name="navParams">Navigation parameters to transfer to the target viewmodel</param>
        /// <param name="forceNavigate">If ForceNavigate is requested, no Reuse logic will be performed and a new instance of the experience will be created</param>
        void Navigate(string experienceName, object navParams = null, bool forceNavigate = false);

        /// <summary>
        /// Returns whether or not the experience configured is disruptive
        /// </summary>
        /// <param name="experienceName">Name of the experience</param>
        /// <returns>True if the experience is disruptive, false if not</returns>
        bool IsDisruptive(string experienceName);
        /// <summary>
        /// Determines whether support for back-navigation for a given experience is enabled
        /// </summary>
        /// <param name="experienceName"></param>
        /// <returns></returns>
        bool CanGoBack(string experienceName);

        /// <summary>
        /// Determines whether or not the experience exists and declares the metadata key
        /// </summary>
        /// <param name="experienceName"></param>
        /// <param name="metadataKey"></param>
        /// <param name="exactMatch">
        /// Include metadata keys that are prepended with @custom@ when attempting
        /// to discover an experience based on a key. False includes @custom@ keys, True doesn't include
        /// those keys
        /// </param>
        /// <returns></returns>
        bool HasMetadataKey(string experienceName, string metadataKey, bool exactMatch = false);
        /// <summary>
        /// Returns the Type of the viewmodel for a given experience
        /// </summary>
        /// <param name="experienceName">Name of the experience</param>
        /// <returns>Type of the viewmodel registered to the specified experience</returns>
        string GetViewModelName(string experienceName);

        /// <summary>
        /// Returns the name of the experience that declared the specified metadata key
        /// </summary>
        string GetExperienceName(string metadataKey);

        /// <summary>
        /// Returns a bool value specifying whether the experience has the left menu enabled
        /// </summary>
        /// <param name="experienceName">Name of the experience</param>
        /// <returns>True if left menu is supported for experience, false if not</returns>
        bool ShowMenu(string experienceName);
    }
}

/*
 * Keeps a registry that maps experience names to an experience and its metadata, and answers
 * lookups against it. Registration ignores null or empty input and never replaces an existing
 * name, so the first registration of a name wins. Each query looks the name up first and returns
 * false, an empty string or no action when the name is unknown. That makes an unregistered name
 * look the same as one whose metadata is false or empty.
 */
using System.Linq;
using System.Collections.Generic;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Models;

namespace EvviNo.IntelligentHub.Modules.Infra.Logic.Navigation {
    public class ExperienceManager : IExperienceManager{
        /// <summary>
        /// Uses the default string comparer, so experience names are matched case-sensitively.
        /// </summary>
        readonly Dictionary<string, ExperienceMetadataKvp> experienceMetadataMap = new Dictionary<string, ExperienceMetadataKvp>();

        public void RegisterExperience(string experienceName, ExperienceMetadataKvp metadataKvp){
            // A duplicate name is dropped silently rather than throwing, unlike a plain
            // Dictionary.Add.
            if (string.IsNullOrEmpty(experienceName) || metadataKvp == null || experienceMetadataMap.ContainsKey(experienceName)) return;
            experienceMetadataMap.Add(experienceName, metadataKvp);
        }

        public void RegisterExperience(Experience experience){
            if(experience == null || experienceMetadataMap.ContainsKey(experience.Name)) return;
            // Pairs the experience with a fresh ExperienceMetadata, so queries on this name report
            // that object's default values.
            experienceMetadataMap.Add(experience.Name, new ExperienceMetadataKvp { Experience = experience, Metadata = new ExperienceMetadata() });
        }

        public void Navigate(string experienceName, object? navParams = null, bool forceNavigate = false){
            // An unknown name is a silent no-op, so a mistyped name never navigates and never
            // reports an error.
            if (!experienceMetadataMap.TryGetValue(experienceName, out ExperienceMetadataKvp? experienceMetadataKvp)) return;            
            experienceMetadataKvp.Experience.Navigate(navParams, forceNavigate);
        }

        public bool IsDisruptive(string experienceName){
            if (!experienceMetadataMap.TryGetValue(experienceName, out ExperienceMetadataKvp? experienceMetadataKvp)) return false;
            return experienceMetadataKvp.Metadata.IsDisruptive;
        }

        public bool CanGoBack(string experienceName){
            if (!experienceMetadataMap.TryGetValue(experienceName, out ExperienceMetadataKvp? experienceMetadataKvp)) return false;
            return experienceMetadataKvp.Metadata.CanGoBack;
        }

        public bool HasMetadataKey(string experienceName, string metadataKey, bool exactMatch = false){
            if (!experienceMetadataMap.TryGetValue(experienceName, out ExperienceMetadataKvp? experienceMetadataKvp)) return false;
            // Without exactMatch, a key matches when it contains metadataKey as a case-sensitive
            // substring, so "Home" matches a key "HomeTab".
            if(exactMatch) return experienceMetadataKvp.Metadata.Kvps.ContainsKey(metadataKey);

            return experienceMetadataKvp.Metadata.Kvps.Any(metadataKvp => metadataKvp.Key.Contains(metadataKey));
        }

        public string GetViewModelName(string experienceName){
            if (!experienceMetadataMap.TryGetValue(experienceName, out ExperienceMetadataKvp? experienceMetadataKvp)) return string.Empty;
            return experienceMetadataKvp.Metadata.ViewModelTypeName;
        }

        public string GetExperienceName(string metadataKey){
            // Needs an exact key match. When several experiences hold the key, dictionary
            // enumeration order picks the one returned.
            Experience? experience = experienceMetadataMap.Select(experienceMetadataKvp =>new { experienceMetadataKvp, experience = experienceMetadataKvp.Value.Experience })
                .Select(t => new { t, hasMetadataKey = t.experienceMetadataKvp.Value.Metadata.Kvps.ContainsKey(metadataKey) })
                .Where(t => t.hasMetadataKey)
                .Select(t => t.t.experience)
                .FirstOrDefault();
                
            return experience==null?string.Empty:experience.Name;
        }

        public bool ShowMenu(string experienceName){
            if (!experienceMetadataMap.TryGetValue(experienceName, out ExperienceMetadataKvp? experienceMetadataKvp)) return false;
            return experienceMetadataKvp.Metadata.ShowMenu;
        }
    }
}

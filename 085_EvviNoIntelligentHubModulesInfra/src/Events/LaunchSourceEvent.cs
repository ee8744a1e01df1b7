using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Event raised to show loading indicator from an app launched source.
    /// </summary>
    public class LaunchSourceEvent : ValueChangedMessage<ExperienceView>
    {
        /// <summary>
        /// Initializes an instance of <see cref="LaunchSourceEvent"/>
        /// </summary>
        /// <param name="experienceView">App launched source</param>
        public LaunchSourceEvent(ExperienceView experienceView) : base(experienceView)
        {
        }
    }
}

/*
 * Holds a current and an earlier personal recovery key as bindable strings, each raising a change
 * notification through ObservableObject when set to a new value.
 */
namespace EvviNo.IntelligentHub.App.Logic.Models.Support
{
    using Microsoft.Toolkit.Mvvm.ComponentModel;

    /// <summary>
    /// Security Details Info.
    /// </summary>
    public class SecurityDetailsInfo : ObservableObject
    {
        private string personalRecoveryKey;

        private string oldPersonalRecoveryKey;

        /// <summary>
        /// Gets or sets personalRecoveryKey.
        /// </summary>
        public string PersonalRecoveryKey
        {
            get
            {
                return this.personalRecoveryKey;
            }

            set
            {
                // Assigning an equal string is skipped by SetProperty, so no PropertyChanged event
                // fires; the two keys are stored independently and neither setter updates the
                // other.
                this.SetProperty(ref this.personalRecoveryKey, value);
            }
        }

        /// <summary>
        /// Gets or sets OldPersonalRecoveryKey.
        /// </summary>
        public string OldPersonalRecoveryKey
        {
            get
            {
                return this.oldPersonalRecoveryKey;
            }

            set
            {
                this.SetProperty(ref this.oldPersonalRecoveryKey, value);
            }
        }
    }
}

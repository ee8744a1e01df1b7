using LanvaRen.UEM.DesiredStateManagement.Extensions;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// Class that represents the ResourceActionResult.
    /// </summary>
    public class ResourceActionResult
    { 
        /// <summary>
        /// Gets or sets ResourceAction.
        /// </summary>
        public ResourceAction ResourceAction { get; set; }

        /// <summary>
        /// Gets or sets IsSuccessful.
        /// </summary>
        public bool IsSuccessful { get; set; }

        /// <summary>
        /// Gets or sets Target.
        /// </summary>
        public string Target { get; set; }

        /// <summary>
        /// Gets or sets Status.
        /// </summary>
        public ResourceActionStatus ActionStatus { get; set; }

        /// <summary>
        /// Gets or sets ErrorMessage.
        /// </summary>
        public string ErrorMessage { get; set; }

    }
}

using Microsoft.Toolkit.Mvvm.Messaging.Messages;
using EvviNo.IntelligentHub.App.Logic.Models.Catalog;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Events
{
    /// <summary>
    /// Represents the launch dialog response event.
    /// </summary>
	public class LaunchDialogResponseEvent : ValueChangedMessage<LaunchStatusApiResponse>
	{
        /// <summary>
        /// Initializes an instance of <see cref="LaunchDialogResponseEvent"/>
        /// </summary>  
        /// <param name="value">Launch response value.</param>
        public LaunchDialogResponseEvent(LaunchStatusApiResponse value) : base(value)
		{
		}
	}
}

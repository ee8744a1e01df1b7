/*
 * Provides a fluent helper that stores a readable message for an error code on an attribute
 * fetcher. It returns the same fetcher, so calls can be chained.
 */
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.FetchUserAttribute;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Extensions
{
    public static class FetchUserAttributeExtensions
    {
        /// <summary>
        /// Setups the UI error message.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <param name="error">The error code.</param>
        /// <returns>The attribute.</returns>
        public static IFetchUserAttribute SetUiErrorMessage(this IFetchUserAttribute attribute, ErrorCode error)
        {
            // Only a UserInteractiveAttribute receives the message. Any other IFetchUserAttribute,
            // and null, is returned unchanged.
            if (attribute is UserInteractiveAttribute attr)
            {
                attr.ErrorMessage = error.GetFriendlyErrMsg();
            }

            return attribute;
        }
    }
}

/*
 * Exception raised when a hub toast control cannot be converted, for example a button with no kind
 * set. The format overload runs string.Format on its arguments, and the protected constructor
 * supports serialization.
 */
namespace EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class ControlBuilderException : Exception
    {
        public ControlBuilderException() { }

        public ControlBuilderException(string message) : base(message)
        {
        }

        public ControlBuilderException(string message, Exception ex) : base(message, ex)
        {
        }

        public ControlBuilderException(string format, params object[] args) : base(string.Format(format, args))
        {
        }

        protected ControlBuilderException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

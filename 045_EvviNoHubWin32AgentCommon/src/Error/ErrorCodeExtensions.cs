using System.ComponentModel;

namespace EvviNo.Hub.Win32Agent.Common.Error
{
    public static class ErrorCodeExtensions
    {
        public static int GetVal(this ErrorCode errorCode)
        {
            return (int)errorCode;
        }

        /// <summary>
        /// The message reported with the code: its description where it has one, else its name.
        /// </summary>
        public static string GetFriendlyErrMsg(this ErrorCode errorCode)
        {
            var field = typeof(ErrorCode).GetField(errorCode.ToString());
            var description = field == null ? null : (DescriptionAttribute)System.Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description?.Description ?? errorCode.ToString().Replace('_', ' ');
        }
    }
}

/*
 * Extension methods that build toast data-binding keys by joining an id and a property name with
 * an underscore. For example, id "bar1" and property "value" give the key "bar1_value".
 */
namespace EvviNo.IntelligentHub.App.WinUI.ToastNotificationServices.ToastNotificationHelpers.Builders
{
    using Microsoft.Toolkit.Uwp.Notifications;

    public static class BindableStringExtensions
    {
        public static BindableString GetBindableString(this string id, string propertyName)
        {
            return new BindableString(id + "_" + propertyName);
        }

        public static BindableProgressBarValue GetBindableProgressBarValue(this string id, string propertyName)
        {
            return new BindableProgressBarValue(id + "_" + propertyName);
        }
    }
}

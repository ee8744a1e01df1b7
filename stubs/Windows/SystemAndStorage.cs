// Stand-ins for the Windows Runtime launcher, toast, XML and app-data types (Windows.System,
// Windows.UI.Notifications, Windows.Data.Xml.Dom, Windows.Storage, Windows.Management.Core): the
// members the parts call. App data is kept in this process; a toast is written to the trace.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Windows.Foundation;
using Windows.Foundation.Collections;

namespace Windows.System
{
    public enum LaunchQuerySupportType
    {
        Uri = 0,
        UriForResults = 1,
    }

    public enum LaunchQuerySupportStatus
    {
        Available = 0,
        AppNotInstalled = 1,
        AppUnavailable = 2,
        NotSupported = 3,
        Unknown = 4,
    }

    public static class Launcher
    {
        /// <summary>
        /// Hands the URI to the system's handler; false when none takes it.
        /// </summary>
        public static IAsyncOperation<bool> LaunchUriAsync(Uri uri)
        {
            try
            {
                using (Process.Start(new ProcessStartInfo(uri.ToString()) { UseShellExecute = true }))
                {
                }

                return new CompletedOperation<bool, object>(true);
            }
            catch (Exception)
            {
                return new CompletedOperation<bool, object>(false);
            }
        }

        /// <summary>
        /// Available when a package of the family is installed (see the package manager).
        /// </summary>
        public static IAsyncOperation<LaunchQuerySupportStatus> QueryUriSupportAsync(Uri uri, LaunchQuerySupportType launchQuerySupportType, string packageFamilyName)
        {
            var installed = new Management.Deployment.PackageManager().FindPackages(packageFamilyName).Any();
            return new CompletedOperation<LaunchQuerySupportStatus, object>(installed ? LaunchQuerySupportStatus.Available : LaunchQuerySupportStatus.AppNotInstalled);
        }
    }
}

namespace Windows.Data.Xml.Dom
{
    public sealed class XmlDocument
    {
        private XDocument document = new XDocument();

        public void LoadXml(string xml) => document = XDocument.Parse(xml);

        public string GetXml() => document.ToString(SaveOptions.DisableFormatting);
    }
}

namespace Windows.UI.Notifications
{
    using Windows.Data.Xml.Dom;

    public enum ToastTemplateType
    {
        ToastImageAndText01 = 0,
        ToastImageAndText02 = 1,
        ToastImageAndText03 = 2,
        ToastImageAndText04 = 3,
        ToastText01 = 4,
        ToastText02 = 5,
        ToastText03 = 6,
        ToastText04 = 7,
    }

    public sealed class ToastNotification
    {
        public ToastNotification(XmlDocument content) => Content = content;

        public XmlDocument Content { get; }

        public string Tag { get; set; }

        public string Group { get; set; }

        public DateTimeOffset? ExpirationTime { get; set; }

        public bool SuppressPopup { get; set; }

        public NotificationData Data { get; set; }

        public event TypedEventHandler<ToastNotification, object> Activated;

        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;

        public event TypedEventHandler<ToastNotification, ToastFailedEventArgs> Failed;
    }

    public sealed class NotificationData
    {
        public IDictionary<string, string> Values { get; } = new Dictionary<string, string>();
    }

    public enum NotificationSetting
    {
        Enabled = 0,
        DisabledForApplication = 1,
        DisabledForUser = 2,
        DisabledByGroupPolicy = 3,
        DisabledByManifest = 4,
    }

    public sealed class ToastActivatedEventArgs
    {
        public string Arguments { get; set; }

        public Windows.Foundation.Collections.ValueSet UserInput { get; } = new Windows.Foundation.Collections.ValueSet();
    }

    public sealed class ToastDismissedEventArgs
    {
        public ToastDismissalReason Reason { get; set; }
    }

    public sealed class ToastFailedEventArgs
    {
        public Exception ErrorCode { get; set; }
    }

    public sealed class ToastNotifier
    {
        private readonly string applicationId;

        internal ToastNotifier(string applicationId) => this.applicationId = applicationId;

        public NotificationSetting Setting => NotificationSetting.Enabled;

        public void Show(ToastNotification notification)
        {
            Trace.WriteLine($"Toast from {applicationId}: {notification.Content.GetXml()}");
            ToastNotificationManager.History.Add(applicationId, notification);
        }
    }

    public enum ToastDismissalReason
    {
        UserCanceled = 0,
        ApplicationHidden = 1,
        TimedOut = 2,
    }

    /// <summary>The toasts shown in this process, per application, until they are cleared.</summary>
    public sealed class ToastNotificationHistory
    {
        private readonly List<KeyValuePair<string, ToastNotification>> shown = new List<KeyValuePair<string, ToastNotification>>();

        internal void Add(string applicationId, ToastNotification notification)
        {
            lock (shown)
            {
                shown.Add(new KeyValuePair<string, ToastNotification>(applicationId, notification));
            }
        }

        public IReadOnlyList<ToastNotification> GetHistory(string applicationId)
        {
            lock (shown)
            {
                return shown.Where(t => t.Key == applicationId).Select(t => t.Value).ToList();
            }
        }

        public void RemoveGroup(string group, string applicationId)
        {
            lock (shown)
            {
                shown.RemoveAll(t => t.Key == applicationId && t.Value.Group == group);
            }
        }

        public void Clear(string applicationId)
        {
            lock (shown)
            {
                shown.RemoveAll(t => t.Key == applicationId);
            }
        }
    }

    public static class ToastNotificationManager
    {
        public static XmlDocument GetTemplateContent(ToastTemplateType type)
        {
            var texts = type.ToString().EndsWith("01") ? 1 : type.ToString().EndsWith("04") ? 3 : 2;
            var binding = new XElement("binding", new XAttribute("template", type.ToString()));
            if (type.ToString().StartsWith("ToastImage"))
            {
                binding.Add(new XElement("image", new XAttribute("id", 1), new XAttribute("src", string.Empty)));
            }

            binding.Add(Enumerable.Range(1, texts).Select(id => new XElement("text", new XAttribute("id", id))));
            var document = new XmlDocument();
            document.LoadXml(new XElement("toast", new XElement("visual", binding)).ToString());
            return document;
        }

        public static ToastNotifier CreateToastNotifier(string applicationId) => new ToastNotifier(applicationId);

        public static ToastNotificationHistory History { get; } = new ToastNotificationHistory();
    }
}

namespace Windows.Storage
{
    public enum ApplicationDataCreateDisposition
    {
        Always = 0,
        Existing = 1,
    }

    public sealed class ApplicationDataContainer
    {
        private readonly Dictionary<string, ApplicationDataContainer> containers = new Dictionary<string, ApplicationDataContainer>();

        public IPropertySet Values { get; } = new PropertySet();

        /// <summary>
        /// With Existing, a container that does not exist throws (element not found, 0x80070490).
        /// </summary>
        public ApplicationDataContainer CreateContainer(string name, ApplicationDataCreateDisposition disposition)
        {
            lock (containers)
            {
                if (!containers.TryGetValue(name, out var container))
                {
                    if (disposition == ApplicationDataCreateDisposition.Existing)
                    {
                        throw new global::System.Runtime.InteropServices.COMException($"Container {name} does not exist.", unchecked((int)0x80070490));
                    }

                    container = containers[name] = new ApplicationDataContainer();
                }

                return container;
            }
        }
    }

    public sealed class ApplicationData
    {
        public ApplicationDataContainer LocalSettings { get; } = new ApplicationDataContainer();
    }
}

namespace Windows.Management.Core
{
    using Windows.Storage;

    public static class ApplicationDataManager
    {
        private static readonly Dictionary<string, ApplicationData> Families = new Dictionary<string, ApplicationData>();

        public static ApplicationData CreateForPackageFamily(string packageFamilyName)
        {
            lock (Families)
            {
                if (!Families.TryGetValue(packageFamilyName, out var data))
                {
                    data = Families[packageFamilyName] = new ApplicationData();
                }

                return data;
            }
        }
    }
}

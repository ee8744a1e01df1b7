/*
 * Provides the base user control for the enrollment pages hosted by MasterPage. Each page gets the
 * shared GlobalizationResource through its constructor and uses it for button captions and the
 * exit prompt. The two static delegates are shared by every page, so assigning one replaces the
 * callback for all pages. When the culture is right-to-left, window creation is changed to mirror
 * the layout. The virtual members give default button states, an exit message and empty hooks that
 * derived pages override.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.NativeEnrollment.Helper;
using VELVEREN.Win32.ProjectResources;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using static VELVEREN.Win32.NativeEnrollment.Pages.MasterPage;

namespace VELVEREN.Win32.NativeEnrollment.Pages
{
    /// <summary>
    /// Base Control.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class BaseControl : UserControl
    {
        /// <summary>
        /// AfterProcessHandler.
        /// </summary>
        public static HandleCallBackDelegate AfterProcessHandler { get; set; }

        /// <summary>
        /// ButtonUpdateHandler.
        /// </summary>
        public static HandleButtonUpdateDelegate ButtonUpdateHandler { get; set; }

        /// <summary>
        /// GlobalizationResource
        /// </summary>
        protected GlobalizationResource GlobalizationResource { get; set; }

        /// <summary>
        /// Initializes a new instance of <see cref="BaseControl"/>.
        /// </summary>
        public BaseControl(GlobalizationResource globalizationResource)
        {
            // Kept in a protected property so derived pages and the default methods below can look
            // up localized text.
            GlobalizationResource = globalizationResource;
        }

        /// <summary>
        /// CreateParams.
        /// </summary>
        protected override CreateParams CreateParams
        {
            // Read when the window handle is created, so MasterPage.IsRightToLeftCulture must
            // already be set by then to take effect.
            get
            {
                const int WS_EX_LAYOUTRTL = 0x00400000;
                const int WS_EX_NOINHERITLAYOUT = 0x00100000;
                const int WS_EX_RIGHT = 0x00001000;
                const int WS_EX_RTLREADING = 0x00002000;
                const int WS_EX_LEFTSCROLLBAR = 0x00004000;
                var cp = base.CreateParams;
                if (MasterPage.IsRightToLeftCulture)
                {
                    // Layout mirroring flips the whole control, and the no-inherit flag keeps
                    // child windows from picking up that mirroring on their own.
                    cp.ExStyle |= WS_EX_LAYOUTRTL | WS_EX_NOINHERITLAYOUT;
                    // The per-window right-alignment, right-to-left reading and left scrollbar
                    // styles are cleared so they are not applied on top of the mirrored layout.
                    cp.ExStyle &= ~(WS_EX_RIGHT | WS_EX_RTLREADING | WS_EX_LEFTSCROLLBAR);
                }
                return cp;
            }
        }

        /// <summary>
        /// GetButtonDetailsDuringProcess.
        /// </summary>
        public virtual ButtonDisplayDetails GetButtonDetailsDuringProcess()
        {
            // While a request is being processed, Next is disabled and Cancel is shown; every
            // other button property keeps the ButtonDisplayDetails default.
            return new ButtonDisplayDetails(GlobalizationResource)
            {
                NextEnabled = false,
                CancelVisible = true
            };
        }

        /// <summary>
        /// GetButtonDisplayDetails.
        /// </summary>
        public virtual ButtonDisplayDetails GetButtonDisplayDetails()
        {
            return new ButtonDisplayDetails(GlobalizationResource);
        }

        /// <summary>
        /// GetExitMessage.
        /// </summary>
        public virtual string GetExitMessage()
        {
            // Looked up by the "ExitConfirmation" key, so the text follows the current culture of
            // the resource.
            return GlobalizationResource.GetString("ExitConfirmation");
        }

        /// <summary>
        /// ProcessRequest.
        /// </summary>
        public virtual void ProcessRequest() { }

        /// <summary>
        /// ProcessExitRequest.
        /// </summary>
        public virtual void ProcessExitRequest() { }

        /// <summary>
        /// HideProgressBar.
        /// </summary>
        public virtual void HideProgressBar() { }

        /// <summary>
        /// ResizeControls.
        /// </summary>
        /// <param name="isWindowMaximized"></param>
        public virtual void ResizeControls(bool isWindowMaximized) { }

        /// <summary>
        /// HandleCallBackDelegate.
        /// </summary>
        public delegate void HandleCallBackDelegate(EnrollmentResponse response);

        /// <summary>
        /// HandleButtonUpdateDelegate.
        /// </summary>
        public delegate void HandleButtonUpdateDelegate(string key);
    }
}

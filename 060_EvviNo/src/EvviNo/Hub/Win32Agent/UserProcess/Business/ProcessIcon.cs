/*
 * Shows and manages a system tray icon for the user process. The constructor checks its
 * dependencies, creates the NotifyIcon and calls Initialize, which hooks up click and context-menu
 * handlers depending on the HeadlessUi feature value. DisplayIcon then sets the image and tooltip
 * and makes the icon visible, and ShowBalloonTip shows balloon notifications on it. The context
 * menu is rebuilt by NotifyEventManager each time it opens, and non-right clicks launch the Hub UI
 * on a thread-pool task. Dispose hides and releases the icon.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using VELVEREN.Win32.Utilities.FeatureHelper;
using EvviNo.Hub.Logging;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers;
using Microsoft.Extensions.Logging;
using Properties = EvviNo.Hub.Win32Agent.UserProcess.Business.Properties;
using ToolTipIcon = EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.ToolTipIcon;
using System.Drawing;
using 	System.Windows.Forms;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business
{
    [ExcludeFromCodeCoverage]
    public class ProcessIcon : IProcessIcon, IDisposable
    {
        #region Constructors
        private readonly NotifyIcon notifyIcon;
        private readonly NotifyEventManager notifyEventManager;
        private readonly IFeatureHelper featureHelper;
        private readonly ILogger<ProcessIcon> logger;

        /// <summary>
        /// Without an explicit logger, one is created through Log.CreateLogger so that the
        /// constructor below always receives one.
        /// </summary>
        public ProcessIcon(NotifyEventManager notifyEventManager, IFeatureHelper featureHelper): this(notifyEventManager, featureHelper, Log.CreateLogger<ProcessIcon>())
        {
        }
        public ProcessIcon(NotifyEventManager notifyEventManager, IFeatureHelper featureHelper,ILogger<ProcessIcon> logger)
        {
            Enforce.NotNull(notifyEventManager, nameof(notifyEventManager));
            Enforce.NotNull(featureHelper, nameof(featureHelper));
            this.notifyEventManager = notifyEventManager;
            this.featureHelper = featureHelper;
            this.logger = logger;
            // Initialize must run only after every field is assigned, because it reads
            // featureHelper and logger and attaches handlers to notifyIcon.
            notifyIcon = new NotifyIcon();
            Initialize();
        }
        #endregion Constructors
        #region ProcessIcon

        public bool ShowBalloonTip(string notificationTimeOut, string tipTitle, string tipText,
          ToolTipIcon toolTipIcon = ToolTipIcon.None)
        {
            try
            {
                // Converts the agent's own ToolTipIcon to the Windows Forms enum by matching names
                // case-insensitively; for example, Warning maps to Warning, and a name with no
                // match falls back to None.
                if(!Enum.TryParse(toolTipIcon.ToString(), true, out System.Windows.Forms.ToolTipIcon toolTip))
                {
                     toolTip = System.Windows.Forms.ToolTipIcon.None;
                }
                    
                // The timeout arrives as text, for example "5000" becomes 5000; null, non-numeric
                // or overflowing text throws here, the catch logs it, and the method returns false
                // without showing a balloon.
                int timeout = int.Parse(notificationTimeOut);

                logger.LogDebug("Timeout :{timeout} ", timeout);
                logger.LogDebug("Title: {tipTitle}",tipTitle);
                logger.LogDebug("Text: {tipText}", tipText);
                logger.LogDebug("Tooltip icon:{toolTipIcon} ", toolTip);

                notifyIcon.ShowBalloonTip(timeout, tipTitle,tipText, toolTip);
                return true;
            }
            catch (Exception ex)
            {
                logger.LogError("{Exception}", ex);
                return false;
            }
        }

        public void DisplayIcon(bool displayDot)
        {
            try
            {
                logger.LogDebug("Displaying user process icon {status} dot.", displayDot ? "with" : "without");

                // displayDot switches both the image and the tooltip text together, so the dot
                // icon always pairs with the "New Notifications" text.
                notifyIcon.Icon = displayDot ? Properties.Resources.HubDot : Properties.Resources.LanvaRenEnrollment;
                notifyIcon.Text = (displayDot) ? "EvviNo Intelligent Hub - New Notifications" : "EvviNo Intelligent Hub";
                notifyIcon.Visible = true;

                logger.LogDebug("Displayed user process icon successfully");
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception");
            }
        }

        #endregion ProcessIcon
        
        #region IDisposable Support

        /// <summary>
        /// To implement to disposal of object
        /// </summary>

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// virtual Dispose to suppport for inheritance
        /// </summary>
        /// <param name="disposing">To check if object is disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            // Hiding the icon before disposing it removes it from the tray; disposing is false
            // only when called other than through the public Dispose.
            if (disposing && notifyIcon != null)
            {
                notifyIcon.Visible = false;
                notifyIcon.Dispose();
            }
        }

        #endregion IDisposable Support

        #region private

        /// <summary>
        /// Initialize notification icon for system tray
        /// </summary>
        private void Initialize()
        {
            try
            {
                // If headless UI is enabled, the UI won't be loaded on click.

                var headlessUI = featureHelper.GetFeatureKeyValue("HeadlessUi", false);
                // In headless mode no click handler is attached, so clicking the icon never opens
                // the UI, although the context menu below is still created.
                if (headlessUI)
                {
                    logger.LogInformation("Headless UI mode is enabled. Preventing UI launch.");
                }
                else
                {
                    notifyIcon.MouseClick += NotifyIcon_MouseClick;
                }
                notifyIcon.ContextMenuStrip = new ContextMenuStrip();
                notifyIcon.ContextMenuStrip.Opening += NotifyIcon_OnContextMenuOpening;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Initialize");
            }
        }

        /// <summary>
        /// Populate ContextMenu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotifyIcon_OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The menu is emptied before each repopulation so items from earlier openings do not
            // pile up.
            notifyIcon.ContextMenuStrip.Items.Clear();
            notifyEventManager.PopulateContextMenu(notifyIcon.ContextMenuStrip);
            e.Cancel = false;
        }

        /// <summary>
        /// Handle mouse click event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void NotifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            // A right click is left to the context menu; any other button starts ShowHubUiAsync on
            // the thread pool, and the handler returns without waiting for it.
            if (e.Button == MouseButtons.Right) return;
            Task.Run(notifyEventManager.ShowHubUiAsync);
                
        }
        #endregion private
    }
}

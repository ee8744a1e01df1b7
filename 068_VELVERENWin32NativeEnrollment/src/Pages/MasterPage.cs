/*
 * Hosts a wizard-style window that shows one BaseControl page at a time in its content panel, with
 * shared Next and Cancel buttons and an error label below it. The constructor registers two static
 * callbacks on BaseControl so pages can report when processing ends and change the Next text. It
 * also sets the UI culture from the CultureInfo app setting. Next puts the buttons into the
 * current page's in-process state and calls its ProcessRequest; the page later reports back
 * through CallBackAfterProcess, which moves onto the UI thread and shows any failure text. The
 * Closed, Next, Cancel, callback and resize handlers all act on Controls[0] of the content panel.
 * For the BitlockerToGo execution type, Load adds a BitlockerToGoPage and Shown keeps the window
 * on top.
 */
using Microsoft.Extensions.Logging;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.NativeEnrollment.Helper;
using VELVEREN.Win32.ProjectResources;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace VELVEREN.Win32.NativeEnrollment.Pages
{
    /// <summary>
    /// MasterPage
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class MasterPage : Form
    {
        /// <summary>
        /// Static and read in Load, Shown and Cancel, so it decides whether the BitlockerToGo page
        /// is added only if it is set before the form loads.
        /// </summary>
        public static ExecutionType ExecutionType { get; set; }
        /// <summary>
        /// Holds either the configured culture name as written, such as "ar-SA", or the two-letter
        /// code of the current UI culture, such as "ar", and Load matches it against
        /// RightToLeftCultureList.
        /// </summary>
        private readonly string appCulture;
        private readonly IPageResolver pageResolver;
        /// <summary>
        /// Only ever set to true in the shown code, in Load; Cancel uses it to pick right-to-left
        /// message box options.
        /// </summary>
        public static bool IsRightToLeftCulture { get; set; }

        /// <summary>
        ///  Controls resource access for localized strings
        ///  To fetch the localized string, use GetString API
        /// </summary>
        private readonly GlobalizationResource globalizationResource;

        /// <summary>
        /// Gets a value indicating whether running in standard user context.
        /// </summary>
        public static bool IsRunningInStandardUserContext { get; set; }

        private readonly ILogger<MasterPage> logger;

        private IContainer components = null;
        private ToolStripContainer toolStripContainer;
        private Button bntCancel;
        private Label lblError;
        private Button btnNext;

        /// <summary>
        /// Create Params
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // The composited extended style makes Windows paint the form and all its child
                // controls together with double buffering, which reduces flicker when pages and
                // buttons repaint.
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000; // Turn on WS_EX_COMPOSITED
                return cp;
            }
        }

        /// <summary>
        /// Constructor for the masterpage
        /// </summary>
        /// <param name="logger"></param>
        public MasterPage(ILogger<MasterPage> logger, IPageResolver pageResolver, GlobalizationResource globalizationResource)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.pageResolver = pageResolver ?? throw new ArgumentNullException(nameof(pageResolver));
            this.globalizationResource = globalizationResource ?? throw new ArgumentNullException(nameof(globalizationResource));
            this.InitializeComponent();
            this.SetStyle(
                ControlStyles.SupportsTransparentBackColor |
                ControlStyles.UserPaint, true);
            // These handlers are static on BaseControl, so each newly constructed MasterPage
            // replaces the callbacks of any earlier instance.
            BaseControl.AfterProcessHandler = new BaseControl.HandleCallBackDelegate(this.CallBackAfterProcess);
            BaseControl.ButtonUpdateHandler = new BaseControl.HandleButtonUpdateDelegate(this.ButtonTextUpdateHandler);
            this.appCulture = ConfigurationManager.AppSettings["CultureInfo"];

            if (!string.IsNullOrEmpty(this.appCulture))
            {
                // An unknown culture name makes the CultureInfo constructor throw, so construction
                // fails; the culture applies only to the constructing thread.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(this.appCulture);
            }
            else
            {
                // With no setting, only the two-letter code is kept, so the right-to-left check in
                // Load compares a language code, not a full culture name.
                this.appCulture = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            }
        }

        #region Form event handler controls

        private void MasterPage_Load(object sender, EventArgs e)
        {
            try
            {
                this.Activate();
                // Activate brings the window forward without leaving it topmost; for
                // BitlockerToGo, Shown runs after Load and sets TopMost back to true.
                this.TopMost = false;
                if (RightToLeftCultures.RightToLeftCultureList.Contains(this.appCulture))
                {
                    this.RightToLeft = RightToLeft.Yes;
                    this.RightToLeftLayout = true;
                    this.toolStripContainer.ContentPanel.RightToLeft = RightToLeft.Yes;
                    IsRightToLeftCulture = true;
                }

                // The page is added during Load so it is already Controls[0] when Shown runs and
                // when Next or Cancel is clicked.
                if (ExecutionType == ExecutionType.BitlockerToGo)
                {
                    this.HandleBitLockerToGoEncryption();
                }
            }
            catch (Exception exception)
            {
                // A load failure is shown in the error label and logged, and the window still
                // opens.
                this.lblError.Text = exception.Message;
                this.logger.LogCritical(exception, "Error loading page.");
            }
        }

        private void MasterPage_Closed(object sender, EventArgs e)
        {
            // An empty panel makes Controls[0] throw, and a control that is not a BaseControl
            // makes the cast yield null; both end in the catch below.
            try
            {
                (this.toolStripContainer.ContentPanel.Controls[0] as BaseControl).ProcessExitRequest();
            }
            catch (Exception exception)
            {
                this.logger.LogCritical(exception, "On MasterPage Closed");
            }
        }

        #endregion

        #region BitlockerToGo Encryption

        private void HandleBitLockerToGoEncryption()
        {
            // The page is added without clearing the panel, then the buttons take their look and
            // state from the page's display details.
            BaseControl baseUserPage = this.pageResolver.GetPage<BitlockerToGoPage>();
            this.toolStripContainer.ContentPanel.Controls.Add(baseUserPage);
            this.ButtonTextUpdate(baseUserPage);
        }

        #endregion

        #region Generic Methods

        private void BtnNextClick(object sender, EventArgs e)
        {
            try
            {
                // Any exception from ProcessNext, including the one it rethrows from
                // ProcessRequest, ends up in the error label.
                this.ProcessNext();
                this.toolStripContainer.ContentPanel.Focus();
            }
            catch (Exception exception)
            {
                this.lblError.Text = exception.Message;
                this.logger.LogCritical(exception, "Error on event.");
            }
        }

        private void ProcessNext()
        {
            var userPage = this.toolStripContainer.ContentPanel.Controls[0] as BaseControl;

            // Before the work starts, the buttons switch to the page's in-process details, for
            // example a different Next text or a disabled Next. The old error text is cleared so
            // it does not outlive the new attempt.
            ButtonDisplayDetails buttonDisplayDetails = userPage.GetButtonDetailsDuringProcess();
            this.btnNext.Text = buttonDisplayDetails.NextText;
            this.bntCancel.Visible = buttonDisplayDetails.CancelVisible;
            this.btnNext.Enabled = buttonDisplayDetails.NextEnabled;
            this.lblError.Text = string.Empty;
            try
            {
                userPage.ProcessRequest();
            }
            catch
            {
                // On failure the normal display details are restored before rethrowing, so the
                // user can retry from a usable button state.
                this.ButtonTextUpdate(userPage);
                throw;
            }
        }

        private void BtnCancelClick(object sender, EventArgs e)
        {
            // Resets the Cancel border colour on each click.
            this.bntCancel.FlatAppearance.BorderColor = SystemColors.Control;
            var userPage = this.toolStripContainer.ContentPanel.Controls[0] as BaseControl;
            try
            {
                string message;
                string title;
                // BitlockerToGo uses a fixed resource message, while other types ask the current
                // page for its exit message; both use the same title.
                if (ExecutionType == ExecutionType.BitlockerToGo)
                {
                    message = this.globalizationResource.GetString("ExitEncryption");
                    title = this.globalizationResource.GetString("ExitConfirmationTitle");
                }
                else
                {
                    message = userPage.GetExitMessage();
                    title = this.globalizationResource.GetString("ExitConfirmationTitle");
                }

                DialogResult dialogResult;

                if (IsRightToLeftCulture)
                {
                    dialogResult = MessageBox.Show(message, title, MessageBoxButtons.OKCancel, MessageBoxIcon.None, MessageBoxDefaultButton.Button1, MessageBoxOptions.RtlReading | MessageBoxOptions.RightAlign);
                }
                else
                {
                    dialogResult = MessageBox.Show(message, title, MessageBoxButtons.OKCancel);
                }


                // Only OK proceeds: the page handles its exit, then Environment.Exit ends the
                // process with code 0; Cancel closes the dialog and the wizard continues.
                if (dialogResult == DialogResult.OK)
                {
                    this.logger.LogInformation($"BitLockerToGo encryption is cancelled by user.");
                    userPage.ProcessExitRequest();
                    Environment.Exit(0);
                }
            }
            catch (Exception exception)
            {
                this.lblError.Text = exception.Message;
                this.logger.LogCritical(exception, string.Empty);
            }
        }

        private delegate void InvokeChildPage(EnrollmentResponse response);

        /// <summary>
        /// Pages may call this from a worker thread; Invoke is synchronous, so that thread waits
        /// until the UI thread has run the handler.
        /// </summary>
        public void CallBackAfterProcess(EnrollmentResponse response)
        {
            if (this.InvokeRequired)
            {
                InvokeChildPage d = new InvokeChildPage(this.InvokeCallBackAfterProcess);
                this.Invoke(d, new object[] { response });
            }
            else
            {
                this.InvokeCallBackAfterProcess(response);
            }
        }
        private void InvokeCallBackAfterProcess(EnrollmentResponse response)
        {
            var userPage = this.toolStripContainer.ContentPanel.Controls[0] as BaseControl;
            try
            {
                // The culture is applied again on the UI thread so the translated failure text
                // follows the configured culture; unlike the constructor, an empty setting leaves
                // the culture unchanged.
                string appCulture = ConfigurationManager.AppSettings["CultureInfo"];
                if (!string.IsNullOrEmpty(appCulture))
                {
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo(appCulture);
                }
                // Each response first clears and shows the error label and makes both buttons
                // visible. A failure then shows its text, re-enables Next and hides the page's
                // progress bar.
                this.RefreshPageControl(string.Empty);
                this.SetVisibilityButtons(true);
                if (!response.Success)
                {
                    // JsonResponseString is treated as a resource key. Text with no resource entry
                    // is shown unchanged.
                    this.RefreshPageControl(this.GetTranslatedKeyIfPreset(response.JsonResponseString));
                    this.DisbaleEnableButtons(true);
                    userPage.HideProgressBar();
                }
            }
            catch (NotImplementedException niError)
            {
                this.logger.LogCritical(niError, "Error: Not Implemented.");
                this.lblError.Text = niError.Message;

                this.DisbaleEnableButtons(true);
                userPage.HideProgressBar();
            }
            catch (Exception exception)
            {
                this.lblError.Text = exception.Message;
                this.logger.LogCritical(exception, "Exception occurred.");
            }
        }

        private string GetTranslatedKeyIfPreset(string key)
        {
            string translatedKey = this.globalizationResource.GetString(key);
            // If GetString yields null or empty for the key, the key itself is returned. For
            // example, an unknown key "abc" is shown as "abc".
            return string.IsNullOrEmpty(translatedKey) ? key : translatedKey;
        }

        private delegate void AddControlCallback(BaseControl control);

        private void RefreshPageControl(BaseControl control)
        {
            if (this.toolStripContainer.ContentPanel.InvokeRequired)
            {
                AddControlCallback d = new AddControlCallback(this.RefreshPageControl);
                this.Invoke(d, new object[] { control });
            }
            else
            {
                this.toolStripContainer.ContentPanel.Controls.Clear();
                this.toolStripContainer.ContentPanel.Controls.Add(control);
            }
        }

        private delegate void AddLabelCallback(string message);

        private void RefreshPageControl(string message)
        {
            if (this.lblError.InvokeRequired)
            {
                // The delegate's string parameter makes this bind to the string overload, so the
                // call re-enters this same method on the UI thread.
                AddLabelCallback d = new AddLabelCallback(this.RefreshPageControl);
                this.Invoke(d, new object[] { message });
            }
            else
            {
                this.lblError.Text = message;
                this.lblError.Visible = true;
            }
        }

        private void DisbaleEnableButtons(bool enable)
        {
            // Only the Next button's Enabled state changes; Cancel is left as it is.
            this.btnNext.Enabled = enable;
        }

        private void SetVisibilityButtons(bool enable)
        {
            this.bntCancel.Visible = enable;
            this.btnNext.Visible = enable;
        }
        #endregion

        #region Front-End

        #region Button Controls
        /// <summary>
        /// Resets Next to its standard flat style, then applies the page's display details. Next's
        /// font is built from Cancel's font in regular style, and Cancel becomes underlined.
        /// </summary>
        private void ButtonTextUpdate(BaseControl baseControl)
        {
            this.btnNext.FlatStyle = FlatStyle.Flat;
            this.btnNext.Font = new Font(this.bntCancel.Font, FontStyle.Regular);
            this.btnNext.ForeColor = Color.FromArgb(242, 242, 242);
            this.btnNext.BackColor = Color.FromArgb(97, 113, 125);
            this.btnNext.FlatAppearance.BorderColor = Color.FromArgb(97, 113, 125);
            this.btnNext.FlatAppearance.BorderSize = 1;

            ButtonDisplayDetails buttonDisplayDetails = baseControl.GetButtonDisplayDetails();
            this.bntCancel.FlatStyle = FlatStyle.Flat;
            this.bntCancel.Font = new Font(this.bntCancel.Font, FontStyle.Underline);
            this.btnNext.Visible = buttonDisplayDetails.NextVisible;
            this.bntCancel.Visible = buttonDisplayDetails.CancelVisible;
            // Setting Enabled to a different value raises EnabledChanged, which swaps the colours
            // set above. For example, a disabled Next that the details enable ends with fore
            // 97,113,125 and back 242,242,242.
            this.btnNext.Enabled = buttonDisplayDetails.NextEnabled;
            this.bntCancel.Enabled = buttonDisplayDetails.CancelEnabled;
            this.btnNext.Text = buttonDisplayDetails.NextText;
            this.bntCancel.Text = buttonDisplayDetails.CancelText;
        }
        #endregion

        #region Shown event

        /// <summary>
        /// Shown runs after Load, so the title comes from the culture set in the constructor.
        /// </summary>
        private void MasterPage_Shown(object sender, EventArgs e)
        {
            if (ExecutionType == ExecutionType.BitlockerToGo)
            {
                this.Text = this.globalizationResource.GetString("ToastTitle");
                this.SetBitlockerToGoEncryptionSettings();
            }
            else
            {
                this.Text = this.globalizationResource.GetString("lblAgentTitle");
            }
        }

        private void SetBitlockerToGoEncryptionSettings()
        {
            // The window is already visible here. TopMost keeps it above other windows, and
            // AcceptButton makes Enter click Next.
            this.Show();
            this.TopMost = true;
            this.AcceptButton = this.btnNext;
        }

        #endregion

        #region Button Text Update

        private delegate void UpdateButtonCallback(string key);

        /// <summary>
        /// Pages pass a resource key, not display text. A call from another thread is re-posted
        /// synchronously onto the UI thread.
        /// </summary>
        public void ButtonTextUpdateHandler(string key)
        {
            if (this.btnNext.InvokeRequired)
            {
                UpdateButtonCallback d = new UpdateButtonCallback(this.ButtonTextUpdateHandler);
                this.Invoke(d, new object[] { key });
            }
            else
            {
                this.btnNext.Text = this.globalizationResource.GetString(key);
            }
        }

        /// <summary>
        /// This runs on every Enabled change in either direction and always sets the same pair;
        /// only ButtonTextUpdate restores the original pair.
        /// </summary>
        private void BtnNext_EnabledChanged(object sender, EventArgs e)
        {
            this.btnNext.ForeColor = Color.FromArgb(97, 113, 125);
            this.btnNext.BackColor = Color.FromArgb(242, 242, 242);
        }

        private void BtnNext_Paint(object sender, PaintEventArgs e)
        {
            var button = (Button)sender;
            // The brush takes the button's current ForeColor, so the colour swaps from
            // EnabledChanged show in the drawn text.
            var brush = new SolidBrush(button.ForeColor);

            using (brush)
            using (var format = new StringFormat
            {
                Alignment = StringAlignment.Center,
                LineAlignment = StringAlignment.Center
            })
            {
                // The text is centred in the whole button, whatever area is being repainted.
                e.Graphics.DrawString(this.btnNext.Text, this.Font, brush, button.ClientRectangle, format);
            }
        }

        #endregion

        private void MasterPage_SizeChanged(object sender, EventArgs e)
        {
            // The guard skips resizing while the panel is empty. The page is told whether the
            // window is now maximized.
            if (this.toolStripContainer.ContentPanel.Controls.Count > 0)
            {
                (this.toolStripContainer.ContentPanel.Controls[0] as BaseControl).ResizeControls(this.WindowState.Equals(FormWindowState.Maximized));
            }
        }

        #endregion

        #region Designer

        protected override void Dispose(bool disposing)
        {
            // components is disposed only when it is non-null; the base class disposes the child
            // controls.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Next and Cancel start hidden and stay hidden until ButtonTextUpdate or
        /// SetVisibilityButtons shows them. All form and button event handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MasterPage));
            this.toolStripContainer = new ToolStripContainer();
            this.bntCancel = new Button();
            this.btnNext = new Button();
            this.lblError = new Label();
            this.toolStripContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStripContainer
            // 
            this.toolStripContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.toolStripContainer.ContentPanel.BackColor = Color.Transparent;
            this.toolStripContainer.ContentPanel.Size = new Size(801, 348);
            this.toolStripContainer.Location = new Point(-2, 176);
            this.toolStripContainer.Margin = new Padding(0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new Size(801, 373);
            this.toolStripContainer.TabIndex = 0;
            this.toolStripContainer.Text = "toolStripContainer1";
            this.toolStripContainer.TopToolStripPanel.Font = new Font("Verdana", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            // 
            // bntCancel
            // 
            this.bntCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.bntCancel.AutoSize = true;
            this.bntCancel.BackColor = Color.Transparent;
            this.bntCancel.Cursor = Cursors.Hand;
            this.bntCancel.FlatAppearance.BorderSize = 0;
            this.bntCancel.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.bntCancel.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.bntCancel.FlatStyle = FlatStyle.Flat;
            this.bntCancel.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.bntCancel.ForeColor = Color.FromArgb(97, 113, 125);
            this.bntCancel.Location = new Point(711, 563);
            this.bntCancel.Name = "bntCancel";
            this.bntCancel.Size = new Size(82, 32);
            this.bntCancel.TabIndex = 2;
            this.bntCancel.UseVisualStyleBackColor = false;
            this.bntCancel.Visible = false;
            this.bntCancel.Click += new EventHandler(this.BtnCancelClick);
            // 
            // btnNext
            // 
            this.btnNext.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.btnNext.BackColor = Color.FromArgb(97, 113, 125);
            this.btnNext.FlatStyle = FlatStyle.Flat;
            this.btnNext.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.btnNext.ForeColor = Color.FromArgb(242, 242, 242);
            this.btnNext.Location = new Point(610, 563);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new Size(95, 32);
            this.btnNext.TabIndex = 1;
            this.btnNext.UseVisualStyleBackColor = false;
            this.btnNext.Visible = false;
            this.btnNext.EnabledChanged += new EventHandler(this.BtnNext_EnabledChanged);
            this.btnNext.Click += new EventHandler(this.BtnNextClick);
            this.btnNext.Paint += new PaintEventHandler(this.BtnNext_Paint);
            // 
            // lblError
            // 
            this.lblError.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.lblError.BackColor = Color.Transparent;
            this.lblError.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.lblError.ForeColor = Color.Red;
            this.lblError.Location = new Point(1, 549);
            this.lblError.MaximumSize = new Size(800, 800);
            this.lblError.Name = "lblError";
            this.lblError.Size = new Size(502, 46);
            this.lblError.TabIndex = 8;
            // 
            // MasterPage
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(242, 242, 242);
            this.BackgroundImageLayout = ImageLayout.None;
            this.ClientSize = new Size(800, 600);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.btnNext);
            this.Controls.Add(this.bntCancel);
            this.Controls.Add(this.toolStripContainer);
            this.Font = new Font("Segoe UI", 12F, FontStyle.Regular, GraphicsUnit.Pixel, 0);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MasterPage";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "evviNo Intelligent Hub Enrollment";
            this.Load += new EventHandler(this.MasterPage_Load);
            this.Closed += new EventHandler(this.MasterPage_Closed);
            this.Shown += new EventHandler(this.MasterPage_Shown);
            this.SizeChanged += new EventHandler(this.MasterPage_SizeChanged);
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}

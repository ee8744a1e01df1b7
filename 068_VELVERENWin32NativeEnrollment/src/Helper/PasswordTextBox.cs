/*
 * Warns about Caps Lock while a password is typed: entering the box or pressing any key rebuilds a
 * warning balloon, and leaving the box disposes it. The box also answers ShowBalloonTip window
 * messages itself, so they never reach the base TextBox.
 */
namespace VELVEREN.Win32.NativeEnrollment.Helper
{
    using System.Windows.Forms;
    using VELVEREN.Win32.ProjectResources;

    /// <summary>
    /// Custom TextBox for password.
    /// </summary>
    public class PasswordTextBox : TextBox
    {
        /// <summary>
        /// Show tooltip message.
        /// </summary>
        private const int ShowBalloonTip = 0x1503;
        private readonly GlobalizationResource globalizationResource;
        private ToolTip? passwordTextBoxToolTip;

        /// <summary>
        /// Initializes a new instance of the <see cref="PasswordTextBox"/> class.
        /// </summary>
        /// <param name="globalizationResource">Global resource object.</param>
        public PasswordTextBox(GlobalizationResource globalizationResource)
        {
            this.globalizationResource = globalizationResource;
            this.Enter += (_, _) => this.ShowToolTip();
            this.Leave += (_, _) => this.HideToolTip();
            this.KeyDown += (_, _) => this.ShowToolTip();
        }

        protected override void WndProc(ref Message m)
        {
            // Messages with this code get a zero result and skip the base handling.
            if (m.Msg == ShowBalloonTip)
            {
                m.Result = System.IntPtr.Zero;
                return;
            }

            base.WndProc(ref m);
        }

        private void ShowToolTip()
        {
            // The previous balloon is disposed first, so each key press replaces the tooltip
            // instead of stacking a new one.
            this.HideToolTip();

            // With Caps Lock off nothing is shown, and any earlier balloon was already disposed
            // above.
            if (!IsKeyLocked(Keys.CapsLock))
            {
                return;
            }

            this.passwordTextBoxToolTip = new ToolTip
            {
                ToolTipTitle = this.globalizationResource.GetString("CapsLockOnToolTipHeader"),
                ToolTipIcon = ToolTipIcon.Warning,
                IsBalloon = true,
                InitialDelay = 0,
            };

            // The text's {0} placeholder becomes two line breaks.
            var content = string.Format(this.globalizationResource.GetString("CapsLockOnToolTipText")!, "\n\n");
            this.passwordTextBoxToolTip.SetToolTip(this, content);
            // Placed 5 pixels in from the left edge and 5 above the bottom edge, and shown for
            // 30000 ms.
            this.passwordTextBoxToolTip.Show(content, this, 5, this.Height - 5, 30000);
        }

        private void HideToolTip()
        {
            this.passwordTextBoxToolTip?.Dispose();
        }
    }
}

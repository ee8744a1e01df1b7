/*
 * A page that collects a PIN twice, checks it, and sends it over IPC as a
 * BitlockerToGoStartupPinTransfer message before ending the process with Environment.Exit(0).
 * Program.Arguments drives it: index 0 decides whether validation reads a minimum length, index 1
 * holds that length (0 means the default of 8), and index 2 fills the header. The Load, Enter and
 * Leave handlers swap each box between an unmasked hint text and masked input. TextChanged clears
 * the error colour that validation sets. ProcessRequest and ProcessExitRequest share
 * isAlreadyProcessed, so ProcessExitRequest sends an empty PIN at most once and skips sending
 * after a successful send.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.NativeEnrollment.Helper;
using VELVEREN.Win32.ProjectResources;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.FeatureHelper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Common;

namespace VELVEREN.Win32.NativeEnrollment.Pages;

[ExcludeFromCodeCoverage]
public class BitlockerToGoPage : BaseControl
{
    private readonly IIpcHelperLite ipcHelperLite;
    private readonly ILogger<BitlockerToGoPage> logger;
    private readonly IFeatureHelper featureHelper;
    /// <summary>
    /// Hint texts from the constructor. Validation and the focus handlers compare box text against
    /// them to tell a hint apart from real input, so typing the exact hint text counts as empty.
    /// </summary>
    private readonly string lblConfirmPassword;
    private readonly string lblPassword;
    /// <summary>
    /// Set just before Exit in ProcessRequest and on the first ProcessExitRequest. Later exit
    /// requests then send nothing.
    /// </summary>
    private bool isAlreadyProcessed;
    private IContainer components;
    private PasswordTextBox txtStartupPin;
    private PasswordTextBox txtConfirmPin;
    private Label lblInfo;
    private Label lblHeader;
    private Label lblMessage1;
    private Label labelInfoTip;
    /// <summary>
    /// Fallback minimum length used whenever Arguments[1] parses to 0.
    /// </summary>
    private readonly int osDefineMinimumPasswordLength = 8;

    public BitlockerToGoPage(GlobalizationResource globalizationResource, IIpcHelperLite ipcHelperLite,
        ILogger<BitlockerToGoPage> logger, IFeatureHelper featureHelper) : base(globalizationResource)
    {
        this.ipcHelperLite = ipcHelperLite;
        this.logger = logger;
        this.featureHelper = featureHelper;
        InitializeComponent();
        lblPassword = GlobalizationResource.GetString("lblPassword");
        lblConfirmPassword = GlobalizationResource.GetString("lblConfirmPassword");
    }

    /// <summary>
    /// While a request runs, Save stays visible but disabled and Cancel stays available.
    /// </summary>
    public override ButtonDisplayDetails GetButtonDetailsDuringProcess()
    {
        return new ButtonDisplayDetails(GlobalizationResource)
        {
            NextText = GlobalizationResource.GetString("Save"),
            NextEnabled = false,
            CancelVisible = true
        };
    }

    public override ButtonDisplayDetails GetButtonDisplayDetails()
    {
        return new ButtonDisplayDetails(GlobalizationResource)
        {
            NextVisible = true,
            CancelVisible = true,
            NextText = GlobalizationResource.GetString("Save")
        };
    }

    public override void ProcessRequest()
    {
        try
        {
            // The value is a resource key, or empty when valid. Each failure is shown through
            // AfterProcessHandler with Success false, and the page stays open.
            var invalidText = IsValidPassword();
            if (!string.IsNullOrEmpty(invalidText))
            {
                // Parsed even for keys that do not use it, so a missing or non-numeric
                // Arguments[1] throws here. The outer catch then reports ex.Message.
                var minLength = int.Parse(Program.Arguments[1]);
                // The resource text is followed directly by the number. With Arguments[1] "0", the
                // message ends in 8.
                if (invalidText.Equals("MinimumPasswordLengthError"))
                    AfterProcessHandler(new EnrollmentResponse
                    {
                        JsonResponseString = GlobalizationResource.GetString(invalidText) +
                                             (minLength == 0 ? osDefineMinimumPasswordLength : minLength),
                        Success = false
                    });
                else
                    AfterProcessHandler(new EnrollmentResponse
                    {
                        JsonResponseString = GlobalizationResource.GetString(invalidText),
                        Success = false
                    });

                return;
            }

            try
            {
                // After validation, the confirm text equals the startup text, so either one
                // carries the PIN. The last argument is 5000.
                var responseMessage = ipcHelperLite.SendIpcMessage<IpcResponse>("StartupPinTransfer", new IpcEntity
                {
                    IpcTypes = IpcTypes.BitlockerToGoStartupPinTransfer,
                    RequestObject = txtConfirmPin.Text
                }, 5000);
                logger.LogDebug("CommandProcessor response : {response}", responseMessage?.Response);
                // A null reply is reported the same way as a thrown send, with
                // NamedPipeConnectionFail.
                if (responseMessage == null)
                {
                    logger.LogDebug("Connection to named piped failed");
                    AfterProcessHandler(new EnrollmentResponse
                    {
                        JsonResponseString = GlobalizationResource.GetString("NamedPipeConnectionFail"),
                        Success = false
                    });
                    return;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the send itself is logged and reported, and the page stays
                // open so the user can retry.
                logger.LogCritical(ex, "Execption occurred.");
                AfterProcessHandler(new EnrollmentResponse
                {
                    JsonResponseString = GlobalizationResource.GetString("NamedPipeConnectionFail"),
                    Success = false
                });
                return;
            }

            // Marked done before exiting, so a later ProcessExitRequest, if one runs, does not
            // follow the real PIN with an empty one.
            isAlreadyProcessed = true;
            Environment.Exit(0);
        }
        catch (Exception ex)
        {
            logger.LogCritical(ex, "Execption occurred");
            AfterProcessHandler(new EnrollmentResponse { Success = false, JsonResponseString = ex.Message });
        }
    }

    public override void ProcessExitRequest()
    {
        try
        {
            // The empty RequestObject tells this exit apart from a real PIN. Exceptions are only
            // logged, so closing never fails here.
            if (isAlreadyProcessed) return;
            isAlreadyProcessed = true;

            var responseMessage = ipcHelperLite.SendIpcMessage<IpcResponse>("StartupPinTransfer", new IpcEntity
            {
                IpcTypes = IpcTypes.BitlockerToGoStartupPinTransfer,
                RequestObject = string.Empty
            }, 5000);
            logger.LogDebug("CommandProcessor response : {response}", responseMessage?.Response);
        }
        catch (Exception ex)
        {
            logger.LogCritical(ex, "On Process Exit Request");
        }
    }

    private void BitLockerToGoPage_Load(object sender, EventArgs e)
    {
        BackColor = Utility.GetBackColor();
        lblHeader.ForeColor = Utility.GetForeColor();
        lblHeader.BackColor = Utility.GetBackColor();
        lblMessage1.ForeColor = Utility.GetForeColor();
        lblMessage1.BackColor = Utility.GetBackColor();
        labelInfoTip.ForeColor = Utility.GetForeColor();
        labelInfoTip.BackColor = Utility.GetBackColor();
        // The hints are shown in plain text by clearing both masking settings. The Enter handlers
        // turn masking back on.
        txtStartupPin.Text = lblPassword;
        txtConfirmPin.Text = lblConfirmPassword;
        txtStartupPin.ForeColor = Utility.GetHintColor();
        txtStartupPin.UseSystemPasswordChar = false;
        txtStartupPin.PasswordChar = (char)0;
        txtConfirmPin.ForeColor = Utility.GetHintColor();
        txtConfirmPin.UseSystemPasswordChar = false;
        txtConfirmPin.PasswordChar = (char)0;
        lblInfo.ForeColor = Utility.GetForeColor();
        lblInfo.BackColor = Utility.GetBackColor();
        // Arguments[1] must parse as an integer here as well, or loading the page throws. This
        // text shows the default of 8 when the value is 0.
        var minLength = int.Parse(Program.Arguments[1]);
        // With Arguments[1] "10", PasswordComplexityText is formatted with 10; with "0", with 8.
        lblMessage1.Text = GlobalizationResource.GetString("PasswordAdminText") + "\n" +
                           GlobalizationResource.GetString("ReadOnlyInformationText") + "\n" +
                           string.Format(GlobalizationResource.GetString("PasswordComplexityText"),
                               minLength == 0 ? osDefineMinimumPasswordLength : minLength);
        labelInfoTip.Text = GlobalizationResource.GetString("BitlockerToGoInfoTip");
        // Arguments[2] fills the header placeholder, so fewer than three arguments throws during
        // Load.
        lblHeader.Text = string.Format(GlobalizationResource.GetString("BitLockerHeader"), Program.Arguments[2]);

        SetStyle(ControlStyles.Selectable, false);
    }

    /// <summary>
    /// The checks run in a fixed order: required, match, length, pattern. Only the first failure is
    /// returned. Only the first two mark boxes with the error colour, which TextChanged later
    /// clears.
    /// </summary>
    private string IsValidPassword()
    {
        //Arguments(1) is a minimum length constraint 
        int minimumLength = 0;
        // For any other mode the length stays 0 and falls back to 8 below, even when Arguments[1]
        // holds a value.
        if (Program.Arguments[0].Equals("BitLockerStartupPassword", StringComparison.OrdinalIgnoreCase) ||
            Program.Arguments[0].Equals("BitlockerToGoPasswordPrompt", StringComparison.OrdinalIgnoreCase))
            if (Program.Arguments[1] != null)
                minimumLength = int.Parse(Program.Arguments[1]);

        if (string.IsNullOrEmpty(txtStartupPin.Text) || txtStartupPin.Text.Equals(lblPassword))
        {
            txtStartupPin.BackColor = Utility.GetTextBoxErrorBackColor();
            return "PasswordRequiredError";
        }

        // Ordinal comparison. A confirm box still showing its hint never matches real input, so it
        // yields the mismatch key.
        if (txtStartupPin.Text != txtConfirmPin.Text)
        {
            txtStartupPin.BackColor = Utility.GetTextBoxErrorBackColor();
            txtConfirmPin.BackColor = Utility.GetTextBoxErrorBackColor();
            return "EncryptedPasswordMismatch";
        }
        //check the minimum length constraint. Mininum legth is 8 , if there is no constarint from Console
        if (minimumLength == 0)
            minimumLength = osDefineMinimumPasswordLength;
        // Length counts UTF-16 chars. With a minimum of 8, "1234567" fails here, and the pattern
        // check never runs.
        if (txtStartupPin.Text.Length < minimumLength)
            return "MinimumPasswordLengthError";

        if (!HasValidPattern(txtStartupPin.Text))
            return "InvalidPasswordError";

        return string.Empty;
    }

    private bool HasValidPattern(string password)
    {
        // The feature key defaults to true. When it is off, any text that passed the length check
        // is accepted.
        if (!featureHelper.GetFeatureKeyValue("BitlockerPinComplexityEnabled", true)) return true;

        return BitlockerToGoHelper.HasValidPattern(password);
    }

    /// <summary>
    /// Only a box holding its hint is cleared. Text the user typed survives refocusing.
    /// </summary>
    private void TxtConfirmPin_Enter(object sender, EventArgs e)
    {
        if (txtConfirmPin.Text.Equals(lblConfirmPassword))
        {
            txtConfirmPin.Text = string.Empty;
            txtConfirmPin.ForeColor = Utility.GetTextBoxForeColor();
            txtConfirmPin.PasswordChar = '*';
            txtConfirmPin.UseSystemPasswordChar = true;
        }
    }

    /// <summary>
    /// An empty box gets its hint back, unmasked, so IsValidPassword sees the hint and reports
    /// PasswordRequiredError.
    /// </summary>
    private void TxtConfirmPin_Leave(object sender, EventArgs e)
    {
        if (txtConfirmPin.Text.Equals(string.Empty))
        {
            txtConfirmPin.Text = lblConfirmPassword;
            txtConfirmPin.ForeColor = Utility.GetHintColor();
            txtConfirmPin.UseSystemPasswordChar = false;
            txtConfirmPin.PasswordChar = (char)0;
        }
    }

    private void TxtConfirmPin_TextChanged(object sender, EventArgs e)
    {
        // Clearing the box on Enter also raises this event, but the non-empty test keeps the red
        // colour until the user types.
        if (!txtConfirmPin.Text.Equals(string.Empty) &&
            txtConfirmPin.BackColor == Utility.GetTextBoxErrorBackColor())
            txtConfirmPin.BackColor = Utility.GetTextBoxBackColor();
    }

    private void TxtStartupPin_Enter(object sender, EventArgs e)
    {
        if (txtStartupPin.Text.Equals(lblPassword))
        {
            txtStartupPin.Text = string.Empty;
            txtStartupPin.ForeColor = Utility.GetTextBoxForeColor();
            txtStartupPin.PasswordChar = '*';
            txtStartupPin.UseSystemPasswordChar = true;
        }
    }

    private void TxtStartupPin_Leave(object sender, EventArgs e)
    {
        if (txtStartupPin.Text.Equals(string.Empty))
        {
            txtStartupPin.Text = lblPassword;
            txtStartupPin.ForeColor = Utility.GetHintColor();
            txtStartupPin.UseSystemPasswordChar = false;
            txtStartupPin.PasswordChar = (char)0;
        }
    }

    private void TxtStartupPin_TextChanged(object sender, EventArgs e)
    {
        if (!txtStartupPin.Text.Equals(string.Empty) &&
            txtStartupPin.BackColor == Utility.GetTextBoxErrorBackColor())
            txtStartupPin.BackColor = Utility.GetTextBoxBackColor();
    }

    /// <summary>
    /// components is never assigned, so only the base disposal does any work.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();

        base.Dispose(disposing);
    }

    /// <summary>
    /// Both text boxes come from ServiceProviderHandle, so the provider must be built first.
    /// GetService returns null for an unregistered type, and the first property set then throws.
    /// Event handlers are wired here, and BitLockerToGoPage_Load later overwrites the placeholder
    /// label texts.
    /// </summary>
    private void InitializeComponent()
    {
        lblInfo = new Label();
        txtConfirmPin = ServiceProviderHandle.ServiceProvider.GetService<PasswordTextBox>();
        txtStartupPin = ServiceProviderHandle.ServiceProvider.GetService<PasswordTextBox>();
        lblHeader = new Label();
        lblMessage1 = new Label();
        labelInfoTip = new Label();
        SuspendLayout();

        lblInfo.AutoSize = true;
        lblInfo.Font = new Font("Segoe UI", 9.75F, FontStyle.Italic, GraphicsUnit.Point, 0);
        lblInfo.Location = new System.Drawing.Point(275, 288);
        lblInfo.Name = "lblInfo";
        lblInfo.Size = new System.Drawing.Size(0, 36);
        lblInfo.TabIndex = 47;
        lblInfo.Visible = false;

        txtConfirmPin.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
        txtConfirmPin.Location = new System.Drawing.Point(254, 194);
        txtConfirmPin.Margin = new Padding(3, 4, 3, 4);
        txtConfirmPin.Name = "txtConfirmPin";
        txtConfirmPin.Size = new System.Drawing.Size(289, 42);
        txtConfirmPin.TabIndex = 2;
        txtConfirmPin.UseSystemPasswordChar = true;
        txtConfirmPin.TextChanged += TxtConfirmPin_TextChanged;
        txtConfirmPin.Enter += TxtConfirmPin_Enter;
        txtConfirmPin.Leave += TxtConfirmPin_Leave;

        txtStartupPin.Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
        txtStartupPin.Location = new System.Drawing.Point(254, 161);
        txtStartupPin.Margin = new Padding(3, 4, 3, 4);
        txtStartupPin.Name = "txtStartupPin";
        txtStartupPin.PasswordChar = '*';
        txtStartupPin.Size = new System.Drawing.Size(289, 42);
        txtStartupPin.TabIndex = 1;
        txtStartupPin.UseSystemPasswordChar = true;
        txtStartupPin.TextChanged += TxtStartupPin_TextChanged;
        txtStartupPin.Enter += TxtStartupPin_Enter;
        txtStartupPin.Leave += TxtStartupPin_Leave;


        lblHeader.Font = new Font("Segoe UI", 15.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
        lblHeader.ForeColor = System.Drawing.Color.FromArgb(97, 113, 125);
        lblHeader.Location = new System.Drawing.Point(0, 25);
        lblHeader.Name = "lblHeader";
        lblHeader.Size = new System.Drawing.Size(803, 39);
        lblHeader.TabIndex = 56;
        lblHeader.Text = "lblHeader";
        lblHeader.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

        lblMessage1.ForeColor = System.Drawing.Color.FromArgb(97, 113, 125);
        lblMessage1.Location = new System.Drawing.Point(116, 83);
        lblMessage1.Name = "lblMessage1";
        lblMessage1.Size = new System.Drawing.Size(566, 68);
        lblMessage1.TabIndex = 57;
        lblMessage1.Text = "labelMessage";
        lblMessage1.TextAlign = System.Drawing.ContentAlignment.TopCenter;

        labelInfoTip.AutoSize = true;
        labelInfoTip.ForeColor = System.Drawing.Color.FromArgb(97, 113, 125);
        labelInfoTip.Location = new System.Drawing.Point(116, 252);
        labelInfoTip.Name = "labelInfoTip";
        labelInfoTip.Size = new System.Drawing.Size(149, 36);
        labelInfoTip.TabIndex = 58;
        labelInfoTip.Text = "labelInfoTip";
        labelInfoTip.TextAlign = System.Drawing.ContentAlignment.TopCenter;

        AutoScaleDimensions = new System.Drawing.SizeF(14F, 36F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(labelInfoTip);
        Controls.Add(lblMessage1);
        Controls.Add(lblHeader);
        Controls.Add(lblInfo);
        Controls.Add(txtConfirmPin);
        Controls.Add(txtStartupPin);
        Font = new Font("Segoe UI", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
        Margin = new Padding(3, 4, 3, 4);
        Name = "BitlockerToGoPage";
        Size = new System.Drawing.Size(803, 373);
        Load += BitLockerToGoPage_Load;
        ResumeLayout(false);
        PerformLayout();
    }
}

/*
 * Runs as a hidden one-shot helper whose first command-line argument picks a single task, after
 * which the process exits. The constructor parses the arguments into static and instance fields,
 * and Form1_Load, raised once the invisible form loads, dispatches on them. Tasks cover importing
 * or removing an Outlook profile, setting or clearing screen-lockout and passcode registry values,
 * writing a password hint, and reporting passcode state over a named pipe. Any first argument that
 * matches no command is treated as a Base64 certificate blob and installed into LocalMachine
 * stores. Exceptions are mostly swallowed and end in Application.Exit, so the outcome is the side
 * effects alone.
 */
using VELVEREN.Win32.Utilities;
using VELVEREN.Win32.Utilities.DI;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.Wrapper.Implementation;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Pipes;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using EvviNo.Hub.Logging;
using IServiceProvider = System.IServiceProvider;

namespace CertificateWinForm
{
    #region Region Constructor, destructor and other methods

    public class Form1 : Form
    {
        #region Fields

        /// <summary>
        /// Holds the raw first argument: either a command name compared in Form1_Load or, when
        /// nothing matches, the Base64 certificate data. It is static so the static task methods
        /// can read it after the constructor sets it.
        /// </summary>
        private static string data;
        /// <summary>
        /// Takes args[1] whatever the command is: the PFX password for certificate installs, and
        /// the pipe name for the two pipe-reporting commands.
        /// </summary>
        private static string password;
        private static string store;
        /// <summary>
        /// Remains 0 unless a third argument parses as an integer, and 0 maps to StoreName.My in
        /// GetStore.
        /// </summary>
        private static int certStore;
        private readonly int lockoutDuration;
        private readonly string profileGroupId;
        private readonly string passwordHint;
        private readonly string sid;
        private IContainer components;

        #endregion

        #region Constructor

        public Form1(string[] args)
        {
            try
            {
                if (args.Length > 0)
                {
                    // Keeps only the leading run of ASCII letters and digits, so an argument such
                    // as "UpdateScreenLockout:x" still matches its case; an argument starting with
                    // any other character yields an empty match and falls to default.
                    var matchText = Regex.Match(args[0], @"^[a-zA-Z0-9]*", RegexOptions.None, Timeout.InfiniteTimeSpan).ToString();
                    switch (matchText)
                    {
                        case "UpdateScreenLockout":
                            if (args.Length > 1)
                            {
                                // int.Parse throws on a non-numeric value, which lands in the
                                // catch below and makes the process exit without doing anything.
                                lockoutDuration = int.Parse(args[1]);
                            }
                            else
                            {
                                throw new ArgumentException("Missing argument", nameof(args));
                            }
                            break;
                        case "UpdatePasscodeRegistry":
                            if (args.Length > 1)
                            {
                                profileGroupId = args[1];
                            }
                            else
                            {
                                throw new ArgumentException("Missing argument", nameof(args));
                            }
                            break;
                        case "UpdatePasscodeHint":
                            // This command needs two extra arguments, the hint text and the
                            // account SID, so it checks for at least three arguments in total.
                            if (args.Length > 2)
                            {
                                passwordHint = args[1];
                                sid = args[2];
                            }
                            else
                            {
                                throw new ArgumentException("Missing argument", nameof(args));
                            }
                            break;
                        default:
                            break;
                    }
                }

                // Runs for every command and not only inside the switch; with no arguments args[0]
                // throws, and the catch makes the process exit quietly.
                data = args[0];
                if (args.Length > 1)
                {
                    password = args[1];
                }

                if (args.Length > 2)
                {
                    store = args[2];
                    // A failed parse leaves certStore at 0, so a non-numeric store argument
                    // installs into StoreName.My.
                    int.TryParse(store, out certStore);
                }

                InitializeComponent();
            }
            catch (Exception)
            {
                // If the constructor fails, the form is made invisible and an exit is queued both
                // now and on Load, so no window ever shows and no task runs.
                Opacity = 0D;
                Load += (sender, e) => Application.Exit();
                Application.Exit();
            }
        }
        #endregion
        #region Methods

        private static void ApplyScreenLockout(int lockoutDuration)
        {
            var finalkey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            // Opens the per-user policy key writable and creates it when absent, so the values
            // below can be written on a first run.
            var registryKey = finalkey.OpenSubKey(@"Software\Policies\Microsoft\Windows\Control Panel\Desktop", true) ??
                              finalkey.CreateSubKey(@"Software\Policies\Microsoft\Windows\Control Panel\Desktop");
            if (registryKey == null)
            {
                return;
            }

            // The string "1" is handed over with RegistryValueKind.DWord, so the registry API
            // stores it as a numeric 1.
            registryKey.SetValue("ScreenSaverIsSecure", "1", RegistryValueKind.DWord);
            // Written with no value kind, so it is stored as a string holding the duration in
            // invariant-culture digits.
            registryKey.SetValue("ScreenSaveTimeOut", lockoutDuration.ToString(CultureInfo.InvariantCulture));
            Application.Exit();
        }

        /// <summary>
        /// Decodes the Base64 argument and uses the password to read the subject of the certificate
        /// the X509Certificate2 constructor selects. It then imports every certificate in the blob
        /// with persisted, exportable machine keys. Certificates with the same subject, compared
        /// case-insensitively, go into the LocalMachine store chosen by certStore, and every other
        /// certificate in the chain goes into LocalMachine Root.
        /// </summary>
        private static void Certificate()
        {
            var array = Convert.FromBase64String(data);
            string name;
            using (var x509Certificate = new X509Certificate2(array, password))
            {
                name = x509Certificate.Subject;
            }

            var certificateCollection = new X509Certificate2Collection();
            // These flags keep imported private keys in the machine key store beyond this
            // process's lifetime, so certificates added to LocalMachine stay usable after the
            // helper exits.
            certificateCollection.Import(array, password,
                X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.PersistKeySet |
                X509KeyStorageFlags.Exportable);
            foreach (var timUserAndPasscode in certificateCollection)
            {
                if (string.Compare(name, timUserAndPasscode.Subject, true) == 0)
                {
                    // For example, a third argument of "2" sends the matching certificate to
                    // TrustedPublisher, while its issuers still go to Root.
                    var store = new X509Store(GetStore(certStore), StoreLocation.LocalMachine);
                    try
                    {
                        store.Open(OpenFlags.MaxAllowed);
                        store.Add(timUserAndPasscode);
                    }
                    finally
                    {
                        store.Close();
                    }
                }
                else
                {
                    var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
                    try
                    {
                        store.Open(OpenFlags.MaxAllowed);
                        store.Add(timUserAndPasscode);
                    }
                    finally
                    {
                        store.Close();
                    }
                }

            }
        }
        /// <summary>
        /// Reports the stored passcode profile to a client on the pipe named by the second
        /// argument. It writes two lines: "True" and the profile, or "False" and "-1" when the
        /// value is absent or empty. The whole method swallows exceptions, so a registry or pipe
        /// failure produces no output at all.
        /// </summary>
        private static void GetPasscodeStatus()
        {
            try
            {
                var Profile = string.Empty;
                var finalkey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
                // Creates the key when it is missing, so a first status query also leaves an empty
                // Passcode key in place.
                var registryKey = finalkey.OpenSubKey(@"SOFTWARE\LANVAREN\Passcode", true) ??
                                  finalkey.CreateSubKey(@"SOFTWARE\LANVAREN\Passcode");

                if (registryKey != null)
                {
                    var value = registryKey.GetValue("PasscodeProfile");
                    Profile = value == null ? string.Empty : value.ToString();
                }

                using (var pipeServer = new NamedPipeServerStream(password, PipeDirection.Out))
                {
                    // Blocks until a client connects; with no client the helper never reaches
                    // Application.Exit.
                    pipeServer.WaitForConnection();
                    try
                    {
                        using (var sw = new StreamWriter(pipeServer))
                        {
                            sw.AutoFlush = true;
                            if (string.IsNullOrEmpty(Profile))
                            {
                                sw.WriteLine("False");
                                sw.WriteLine("-1");
                            }
                            else
                            {
                                sw.WriteLine("True");
                                sw.WriteLine(Profile);
                            }
                        }
                    }
                    catch (IOException ex)
                    {
                        Log.Logger.LogError(ex, "The pipe is broken or disconnected");
                    }
                }


            }
            catch (Exception)
            {
            }


        }

        private void Form1_Load(object sender, EventArgs e)
        {
            try
            {
                // The earlier branches use culture-sensitive string.Compare and the later ones use
                // CompareOrdinal; both require an exact case match, since neither call asks to
                // ignore case.
                if (string.Compare(data, "StartOutlook") == 0)
                {
                    var _helper = ServiceProviderServiceExtensions.GetService<IHelper>(ServiceProviderHandle.ServiceProvider);
                    var process = new Process();
                    // Locates Outlook through the IHelper resolved from the provider that Program
                    // stores in ServiceProviderHandle; the form must therefore be created inside
                    // Program's service-provider scope.
                    var path = _helper.GetPathForInstalledSoftware("outlook.exe");
                    process.StartInfo.FileName = path;
                    process.StartInfo.UseShellExecute = false;
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    process.StartInfo.Arguments = " /importprf " + "\"" + Path.Combine(_helper.AgentBinaryPath, "ProfileTemplate.prf") + "\"";
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.RedirectStandardInput = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    // The process is started but not awaited, so the form exits straight after
                    // launching it.
                    process.Start();
                    //if there is no default profile, outlook can't start and will waiting for user input and stuck to operation
                    //do not record output, and outlook will close automatically
                }
                else if (string.Compare(data, "UpdateScreenLockout") == 0)
                {
                    ApplyScreenLockout(lockoutDuration);
                }
                else if (string.Compare(data, "DeleteScreenLockout") == 0)
                {
                    DeleteScreenLockout();
                }
                else if (string.Compare(data, "RemoveOutlook") == 0)
                {
                    try
                    {
                        //kill outlook process if process is active
                        var proc = Process.GetProcessesByName("outlook");
                        if (proc.Length > 0)
                        {
                            // Kills only the first process that matches the name; any other
                            // Outlook instances keep running.
                            proc[0].Kill();
                        }

                        var majorVersion = GetOutlookVersion(); //Checking for outlook version
                        // Only a major version of exactly 15 selects the Office 15.0 profile path;
                        // any other value, including 0 when Outlook isn't found, uses the Windows
                        // Messaging Subsystem path.
                        var keyPath = majorVersion == 15
                            ? @"Software\Microsoft\Office\15.0\Outlook\Profiles"
                            : @"Software\Microsoft\Windows NT\CurrentVersion\Windows Messaging Subsystem\Profiles";
                        DeleteOutLookProfile(keyPath);
                    }
                    catch
                    {
                    }
                }
                else if (string.Compare(data, "PasscodeStatus") == 0)
                {
                    // Reads PasscodePresent from the DI-registered PasscodeHelper and writes it as
                    // a single line on the pipe named by the second argument, unlike the two-line
                    // reply of PasscodeProfileStatus.
                    var pc = ServiceProviderServiceExtensions.GetService<PasscodeHelper>(ServiceProviderHandle.ServiceProvider);
                    string passcodeStatus = pc.PasscodePresent ? "True" : "False";
                    //Write the response on the pipe so that service gets user's PasscodeStatus
                    using (var pipeServer = new NamedPipeServerStream(password, PipeDirection.Out))
                    {
                        pipeServer.WaitForConnection();
                        try
                        {
                            using (var sw = new StreamWriter(pipeServer))
                            {
                                sw.AutoFlush = true;
                                sw.WriteLine(passcodeStatus);
                            }
                        }
                        catch (IOException)
                        {
                            // If the reading process reads the pipe data, 
                            //it will break or disconnect the pipe and this exception will be thrown 
                        }
                    }
                }
                else if (string.CompareOrdinal(data, "DeletePasscodeRegistry") == 0)
                {
                    DeletePasscodeRegistry();
                }
                else if (string.CompareOrdinal(data, "UninstallPasscodeProfile") == 0)
                {
                    // Clears both the passcode profile key and the screen-lockout values;
                    // DeleteScreenLockout queues an exit itself, which the final Application.Exit
                    // repeats.
                    DeletePasscodeRegistry();
                    DeleteScreenLockout();
                }
                else if (string.CompareOrdinal(data, "UpdatePasscodeRegistry") == 0)
                {
                    UpdatePasscodeRegistry(profileGroupId);
                }
                else if (string.CompareOrdinal(data, "PasscodeProfileStatus") == 0)
                {
                    GetPasscodeStatus();
                }
                else if (string.CompareOrdinal(data, "UpdatePasscodeHint") == 0)
                {
                    UpdatePasswordHint();
                }
                else
                {
                    // Any first argument that matches no command is taken as Base64 certificate
                    // data, so a mistyped command name ends as a failed Base64 decode caught
                    // below.
                    Certificate();
                }
            }
            catch (Exception)
            {
                Application.Exit();
            }

            // Runs after every branch, including the one that starts Outlook, so the helper never
            // waits for the work it starts.
            Application.Exit();
        }

        /// <summary>
        /// Writes the hint for the account named by the SID argument as raw UTF-16 little-endian
        /// bytes under the local SAM user key. Opening the key happens outside the try, so a
        /// failure to open propagates to Form1_Load's catch, while failures to create or write are
        /// swallowed here.
        /// </summary>
        private void UpdatePasswordHint()
        {
            //Array of bytes to store all unicode code point 
            byte[] unicode;

            UnicodeEncoding encoding = new UnicodeEncoding();

            //Converto input string to unicode 
            unicode = encoding.GetBytes(passwordHint);

            var pathSAM = Registry.LocalMachine.OpenSubKey(@"SAM\SAM\Domains\Account\Users\" + sid, true);

            try
            {
                if (pathSAM == null)
                {
                    pathSAM = Registry.LocalMachine.CreateSubKey(@"SAM\SAM\Domains\Account\Users\" + sid);
                }

                if (pathSAM == null)
                {
                    return;
                }

                // A byte[] is stored as REG_BINARY, so "ab" becomes the four bytes 61 00 62 00,
                // with no terminator.
                pathSAM.SetValue("UserPasswordHint", unicode);
            }
            catch (Exception)
            {
            }

            pathSAM?.Close();
        }

        /// <summary>
        /// Stores the profile group id from the second argument as a string, and
        /// PasscodeProfileStatus later reads it back from the same key.
        /// </summary>
        private static void UpdatePasscodeRegistry(string profileGroupId)
        {
            var finalkey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            var registryKey = finalkey.OpenSubKey(@"SOFTWARE\LANVAREN\Passcode", true) ??
                              finalkey.CreateSubKey(@"SOFTWARE\LANVAREN\Passcode");
            if (registryKey == null)
            {
                return;
            }

            registryKey.SetValue("PasscodeProfile", profileGroupId, RegistryValueKind.String);
        }

        private static void DeletePasscodeRegistry()
        {

            var finalkey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            finalkey = finalkey.OpenSubKey(@"SOFTWARE\LANVAREN", true);
            try
            {
                if (finalkey != null)
                {
                    // DeleteSubKey throws when Passcode is missing or has child keys; both cases
                    // are swallowed, so the command can be repeated harmlessly.
                    finalkey.DeleteSubKey("Passcode");
                }
            }
            catch (Exception)
            {
            }


        }

        private static void DeleteScreenLockout()
        {
            var finalkey = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            var registryKey = finalkey.OpenSubKey(@"Software\Policies\Microsoft\Windows\Control Panel\Desktop", true) ??
                              finalkey.CreateSubKey(@"Software\Policies\Microsoft\Windows\Control Panel\Desktop");
            if (registryKey == null)
            {
                return;
            }

            // Passing false makes each delete a no-op when the value is already gone.
            registryKey.DeleteValue("ScreenSaverIsSecure", false);
            registryKey.DeleteValue("ScreenSaveTimeOut", false);
            Application.Exit();
        }

        /// <summary>
        /// Returns 0 when Outlook isn't registered or its file can't be read, which steers
        /// RemoveOutlook to the non-15.0 profile path.
        /// </summary>
        private static int GetOutlookVersion()
        {
            return GetMajorVersion(GetComponentPath());
        }

        /// <summary>
        /// Returns the full path of the outlook executable file
        /// </summary>
        /// <returns>Full path, including the exe name.</returns>
        private static string GetComponentPath()
        {
            var componentPath = string.Empty;
            var exeName = @"outlook.exe";

            // Looks under App Paths in HKCU first and then in HKLM; a missing default value makes
            // ToString throw, which the empty catch turns into an empty path.
            var componentKey = Registry.CurrentUser;
            try
            {
                componentKey =
                    componentKey.OpenSubKey(string.Concat(@"Software\Microsoft\Windows\CurrentVersion\App Paths\", exeName), false);
                if (componentKey != null)
                {
                    componentPath = componentKey.GetValue(string.Empty).ToString();
                }
            }
            catch
            {
            }

            componentKey?.Close();
            componentKey = Registry.LocalMachine;
            if (string.IsNullOrEmpty(componentPath))
            {
                try
                {
                    componentKey = componentKey.OpenSubKey(string.Concat(@"Software\Microsoft\Windows\CurrentVersion\App Paths\", exeName), false);
                    if (componentKey != null)
                    {
                        componentPath = componentKey.GetValue(string.Empty).ToString();
                    }
                }
                catch
                {
                }
            }

            componentKey?.Close();

            return componentPath;
        }

        /// <summary>
        ///     Gets major version on executable file path.
        /// </summary>
        /// <param name="path">Component exe path</param>
        /// <returns>1 number or 0 if no component was installed</returns>
        private static int GetMajorVersion(string path)
        {
            var version = 0;
            if (File.Exists(path))
            {
                try
                {
                    // For example, a file version of 15.0.4420.1017 yields 15.
                    version = FileVersionInfo.GetVersionInfo(path).FileMajorPart;
                }
                catch
                {
                }
            }

            return version;
        }

        /// <summary>
        /// Removes the DefaultServer profile tree from the 64-bit view of the given key, and tries
        /// the 32-bit view only when the 64-bit key doesn't open. DeleteSubKeyTree throws when
        /// DefaultServer is absent, and RemoveOutlook's empty catch absorbs that.
        /// </summary>
        private static void DeleteOutLookProfile(string subKeyPath)
        {
            var hkcu = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64);
            var hkcu_wow6432 = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);


            var regkey = hkcu.OpenSubKey(subKeyPath, true);
            if (regkey != null)
            {
                regkey.DeleteSubKeyTree("DefaultServer");
            }
            else
            {
                regkey = hkcu_wow6432.OpenSubKey(subKeyPath, true);
                if (regkey != null)
                {
                    regkey.DeleteSubKeyTree("DefaultServer");
                }
            }
        }

        /// <summary>
        /// Maps the numeric store argument to a StoreName: 0 My, 1 Root, 2 TrustedPublisher, 3
        /// Disallowed, 4 TrustedPeople, 5 CertificateAuthority; any other number, such as 7, falls
        /// back to My.
        /// </summary>
        private static StoreName GetStore(int certificateStore)
        {
            switch (certificateStore)
            {
                case 0:
                    return StoreName.My;
                case 1:
                    return StoreName.Root;
                case 2:
                    return StoreName.TrustedPublisher;
                case 3:
                    return StoreName.Disallowed;
                case 4:
                    return StoreName.TrustedPeople;
                case 5:
                    return StoreName.CertificateAuthority;
                default:
                    return StoreName.My;
            }
        }
        #endregion
        #region Designer

        /// <summary>
        /// Disposes the container of designer components when disposing managed resources, then
        /// lets the base Form release its own.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets zero opacity so the form is never visible and hooks Form1_Load, which is where
        /// every task actually runs.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(284, 262);
            Name = "Form1";
            Opacity = 0D;
            Text = "Form1";
            Load += Form1_Load;
            ResumeLayout(false);
        }
        #endregion
    }
    #endregion
}

/*
 * Builds a mail profile file from a template and then launches a helper executable in the
 * signed-in user's session. Install parses the characteristic into an OutlookProfileEntity and
 * fills empty key values in the template read from helper.OutlookProfilePath. It writes the result
 * as ProfileTemplate.prf under helper.AgentBinaryPath, then starts CertificateWinForm.exe from
 * that folder with the StartOutlook argument. Uninstall runs the same executable through cmd.exe
 * with RemoveOutlook, and both uninstall overloads ignore their argument. The string-based install
 * overload reports Completed without doing anything.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Abstract;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using System;
using System.Text;
using System.Threading.Tasks;

namespace VELVEREN.Win32.NortaRia.Profiles.Handlers
{
    /// <summary>
    /// OutlookProfileHandler - Class that performs all Install &amp; uninstall operations.
    /// </summary>
    public class OutlookProfileHandler : IProfileHandler
    {
        /// <summary>
        /// Supplies every location used here: the template path, the agent binary folder that
        /// receives the filled file and holds the launched executable, and the separate folder
        /// passed for uninstall.
        /// </summary>
        private readonly IHelper helper;
        private readonly IFileSystemWrapper fileSystemWrapper;
        private readonly IParserHelper parserHelper;
        /// <summary>
        /// Used only by uninstall; install launches its process through userProcess instead.
        /// </summary>
        private readonly ICreateProcessAsUserWrapper createProcessAsUserWrapper;
        private readonly IUserProcessWrapper userProcess;
        private readonly ILogger<OutlookProfileHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="OutlookProfileHandler"/> class.
        /// </summary>
        /// <param name="helper">Helper.</param>
        /// <param name="fileSystemWrapper">FileSystemWrapper.</param>
        /// <param name="parserHelper">ParserHelper.</param>
        /// <param name="createProcessAsUserWrapper">ProcessAsUserWrapper.</param>
        /// <param name="userProcess">UserProcessWrapper.</param>
        /// <param name="logger">Logger.</param>
        public OutlookProfileHandler(IHelper helper, IFileSystemWrapper fileSystemWrapper, IParserHelper parserHelper, ICreateProcessAsUserWrapper createProcessAsUserWrapper, IUserProcessWrapper userProcess, ILogger<OutlookProfileHandler> logger)
        {
            this.helper = helper;
            this.fileSystemWrapper = fileSystemWrapper;
            this.parserHelper = parserHelper;
            this.createProcessAsUserWrapper = createProcessAsUserWrapper;
            this.userProcess = userProcess;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement = false)
        {
            // The order matters because the process is started only after the filled file has been
            // written. An exception from any step, including a failed launch, skips the Completed
            // result.
            try
            {
                // Extract Data from Characteristic Element.
                OutlookProfileEntity outlookProfileEntity = (OutlookProfileEntity)this.parserHelper.GetProfileEntity(characteristic);

                // Populate Prf File with data.
                this.PopulatePrfFile(outlookProfileEntity);

                // Start Outlook for the signed-in user.
                this.StartCommandLineProcess();
                ExecutionResult profileExecutionResult = new ()
                {
                    ExecutionStatus = ExecutionStatus.Completed,
                };

                return Task.FromResult(profileExecutionResult);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to install outlook profile.");

                // The returned result's ExecutionStatus keeps its default value rather than being
                // set explicitly as on the success path.
                return Task.FromResult(new ExecutionResult());
            }
        }

        /// <inheritdoc/>
        public Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement = false) => Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Completed });

        /// <inheritdoc/>
        public Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic) => Task.FromResult(this.UnInstallProfile());

        /// <inheritdoc/>
        public Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId) => Task.FromResult(this.UnInstallProfile());

        /// <inheritdoc/>
        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity) => throw new NotImplementedException();

        /// <inheritdoc/>
        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity) => throw new NotImplementedException();

        /// <summary>
        /// Called to Remove Outlook Profile.
        /// </summary>
        /// <returns>Execution Result.</returns>
        private ExecutionResult UnInstallProfile()
        {
            try
            {
                this.logger.LogDebug("Uninstalling  Outlook Profile.");
                // /C makes cmd.exe run the rest of the line as a command and then exit, and the
                // quoted RemoveOutlook is passed as the executable's argument.
                string arguments = @"/C CertificateWinForm.exe ""RemoveOutlook"" ";

                // Only an exception from the wrapper is treated as failure; nothing returned by
                // this call is read.
                this.createProcessAsUserWrapper.ExecuteCommand("cmd.exe", this.helper.AgentBinaryNet462Path, arguments);
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Removing of outlook profile failed.");

                return new ExecutionResult();
            }

            ExecutionResult profileExecutionResult = new ()
            {
                ExecutionStatus = ExecutionStatus.Completed,
            };

            return profileExecutionResult;
        }

        /// <summary>
        /// Fills in Outlook Profile Entity information in template pfr file for outlook.
        /// </summary>
        /// <param name="outlookProfileEntity">Outlook Profile Entity.</param>
        private void PopulatePrfFile(OutlookProfileEntity outlookProfileEntity)
        {
            // The template is only read and the filled text goes to another file, so every install
            // starts again from the same unfilled template.
            string srcText = this.fileSystemWrapper.ReadAllText(this.helper.OutlookProfilePath);
            // Each section's start position limits where its keys are searched. A key is looked up
            // only from its section header onward, so "MailboxName=" and "HomeServer=", which
            // appear in both service sections, are filled in the intended section.
            int generalIdx = srcText.IndexOf("[General]");
            // Each Insert places the value directly after the "=" of its key. For example, if
            // "ProfileName=" starts at index 10, GetIndexOf returns 22, and "DefaultServer" is
            // inserted there, shifting all later text by 13 characters.
            srcText = srcText.Insert(this.GetIndexOf(srcText, generalIdx, "ProfileName="), outlookProfileEntity.ProfileName);
            srcText = srcText.Insert(this.GetIndexOf(srcText, generalIdx, "DefaultProfile="), outlookProfileEntity.DefaultProfile);
            srcText = srcText.Insert(this.GetIndexOf(srcText, generalIdx, "DefaultStore="), outlookProfileEntity.DefaultStore);
            // Computed after the [General] inserts so that the index matches the already
            // lengthened text; serviceIdx below is found the same way.
            int egsIdx = srcText.IndexOf("[ServiceEGS1]");
            srcText = srcText.Insert(this.GetIndexOf(srcText, egsIdx, "MailboxName="), outlookProfileEntity.MailBoxName);
            srcText = srcText.Insert(this.GetIndexOf(srcText, egsIdx, "HomeServer="), outlookProfileEntity.HomeServer);
            // AccountName receives the mailbox name, not the entity's AccountName property.
            srcText = srcText.Insert(this.GetIndexOf(srcText, egsIdx, "AccountName="), outlookProfileEntity.MailBoxName);

            int serviceIdx = srcText.IndexOf("[Service1]");
            srcText = srcText.Insert(this.GetIndexOf(srcText, serviceIdx, "MailboxName="), outlookProfileEntity.MailBoxName);
            srcText = srcText.Insert(this.GetIndexOf(srcText, serviceIdx, "HomeServer="), outlookProfileEntity.HomeServer);
            srcText = srcText.Insert(this.GetIndexOf(srcText, serviceIdx, "DefaultAccount="), outlookProfileEntity.DefaultAccount);

            // Writing into the agent binary folder puts the filled file next to
            // CertificateWinForm.exe, which StartCommandLineProcess launches from the same folder.
            this.fileSystemWrapper.WriteAllText(System.IO.Path.Combine(this.helper.AgentBinaryPath, @"ProfileTemplate.prf"), srcText);
        }

        /// <summary>
        /// Returns the position just past the first occurrence of the key at or after sourceIndex,
        /// which is where the value is inserted.
        /// </summary>
        private int GetIndexOf(string sourceString, int sourceIndex, string value) => sourceString.IndexOf(value, sourceIndex) + value.Length;

        private void StartCommandLineProcess()
        {
            StringBuilder outlookStartProcess;
            this.logger.LogDebug("Starting Commandline Processing.");
            string path = System.IO.Path.Combine(this.helper.AgentBinaryPath, "CertificateWinForm.exe");
            // The path is wrapped in quotes so that a folder name containing spaces stays a single
            // token ahead of the StartOutlook argument; the StringBuilder returned through out is
            // never used.
            if (!this.userProcess.CreateProcessAsUser("\"" + path + "\" StartOutlook", null, "explorer", out outlookStartProcess))
            {
                // The exception is caught by InstallProfileAsync, which logs it and returns the
                // default result instead of Completed.
                throw new InvalidOperationException("Failed to start Outlook for the signed-in user.");
            }
        }
    }
}

/*
 * Installs and removes web shortcuts as .url files in the logged-in user's Desktop or Programs
 * folder. Install parses the profile into a WebClipsEntity and, if it has an icon, decodes it from
 * Base64, writes it as an .ico file in a temp folder, and points the shortcut at it. The user's
 * token is used only while looking up the folder path; the process reverts before writing or
 * deleting, so file I/O runs under the service's own identity. Uninstall rebuilds the same path
 * either from a parsed entity or from stored settings keyed by profile group id.
 */
using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Agent.Entity.Profiles;
using VELVEREN.Win32.NortaRia.ProfileEntity;
using VELVEREN.Win32.Utilities.GenericHelper;
using VELVEREN.Win32.Utilities.Wrapper.Abstract;
using Microsoft.Extensions.Logging;
using Microsoft.Win32.SafeHandles;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography;
using System.Threading.Tasks;
using VELVEREN.Win32.Utilities.Platforms.Windows.Wrapper.Implementation;
using EvviNo.Hub.Common.Extensions;
using VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions;

namespace VELVEREN.Win32.NortaRia.Profiles.Handlers
{
    public partial class WebClipsProfileHandler : IProfileHandler
    {
        private readonly IHelper helper;

        private readonly IFileSystemWrapper fileSystemWrapper;

        private readonly IParserHelper parserHelper;

        private readonly IProfileHelper profileHelper;

        private readonly ILogger<WebClipsProfileHandler> logger;

        /// <summary>
        /// All dependencies are injected; the handler keeps no other state between calls.
        /// </summary>
        public WebClipsProfileHandler(IHelper helper,
            IFileSystemWrapper fileSystemWrapper,
            IParserHelper parserHelper,
            IProfileHelper profileHelper,
            ILogger<WebClipsProfileHandler> logger)
        {
            this.fileSystemWrapper = fileSystemWrapper;
            this.helper = helper;
            this.parserHelper = parserHelper;
            this.profileHelper = profileHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Failures are logged and turned into a result with no status set, so callers see only the
        /// status difference, never the exception.
        /// </summary>
        public async Task<ExecutionResult> InstallProfileAsync(Characteristic characteristic, bool isLocalEnforcement  = false)
        {
            try
            {
                var webClipsEntity = (WebClipsEntity)parserHelper.GetProfileEntity(characteristic);

                // A null icon takes the overload that writes a shortcut with no icon lines; any
                // non-null string, even an empty one, goes through Base64 decoding.
                if (webClipsEntity.Icon == null)
                {
                    await CreateUrlShortcutAsync(webClipsEntity.Name, webClipsEntity.ShortUrl, webClipsEntity.ShowInDesktop).ConfigureAwait(false);
                }
                else
                {
                    await CreateUrlShortcutAsync(webClipsEntity.Name, webClipsEntity.ShortUrl, webClipsEntity.Icon, webClipsEntity.ShowInDesktop);
                }

                // Enforced is reported only when the chosen shortcut writer completes without
                // throwing.
                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Enforced };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to install webclip profile");

                return new ExecutionResult();
            }
        }

        /// <summary>
        /// Does no work by group id and always reports Enforced.
        /// </summary>
        public Task<ExecutionResult> InstallProfileAsync(string profileGroupId, bool isLocalEnforcement  = false)
        {
            return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Enforced });
        }

        /// <summary>
        /// Runs synchronously and wraps its outcome in a completed task.
        /// </summary>
        public Task<ExecutionResult> UnInstallProfileAsync(Characteristic characteristic)
        {
            try
            {
                var webClipsEntity = (WebClipsEntity)parserHelper.GetProfileEntity(characteristic);

                // Needs the same Name and ShowInDesktop used at install time, or it targets a
                // different folder or file.
                UnInstallProfile(webClipsEntity.Name, webClipsEntity.ShowInDesktop);

                return Task.FromResult(new ExecutionResult { ExecutionStatus = ExecutionStatus.Enforced });
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Exception");

                return Task.FromResult(new ExecutionResult());
            }
        }

        /// <summary>
        /// The per-user process variants are not supported by this handler and throw at once.
        /// </summary>
        public Task<ExecutionResult> InstallProfileUsersProcessAsync(IpcEntity ipcProfileEntity) => throw new NotSupportedException();

        public ExecutionResult UninstallProfileUsersProcess(IpcEntity ipcProfileEntity) => throw new NotSupportedException();

        /// <summary>
        /// Rebuilds the shortcut location from the stored profile settings rather than from a
        /// parsed entity.
        /// </summary>
        public async Task<ExecutionResult> UnInstallProfileAsync(string profileGroupId)
        {
            try
            {
                var profileData = await profileHelper.GetProfileSettingsAsync(profileGroupId).ConfigureAwait(false);

                var label = string.Empty;

                // The name is read under the "Label" key, while the flag below is read under
                // "showInDesktop".
                profileData.TryGetValue("Label", out label);

                var showInDesktop  = string.Empty;

                profileData.TryGetValue("showInDesktop", out showInDesktop);

                // A missing or unparsable value leaves the flag false, so the Programs folder is
                // used; "True" in any casing parses as true.
                bool.TryParse(showInDesktop, out bool showInDesktopResult);

                UnInstallProfile(label, showInDesktopResult);

                return new ExecutionResult { ExecutionStatus = ExecutionStatus.Enforced };
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to uninstall webclip profile.");

                return new ExecutionResult();
            }
        }


        /// <summary>
        /// Returns null instead of throwing on failure, so the caller still writes a shortcut,
        /// whose IconFile line then has an empty value.
        /// </summary>
        public async Task<string> GenerateImageAsync(byte[] bytes, int hash)
        {
            try
            {
                var tempfolder = helper.TempFolderPath();

                fileSystemWrapper.CreateDirectory(tempfolder);

                // The hash is prefixed to a fixed suffix; for example hash 1234 gives
                // "1234temp.ico" in the temp folder.
                var path = Path.Combine(tempfolder, hash + "temp.ico");

                await CreateIconFileAsync(bytes, path).ConfigureAwait(false);

                return path;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to generate shortcut icon");

                return null;
            }
        }

        /// <summary>
        /// Looks up the target folder while impersonating the user so the per-user Desktop or
        /// Programs path is returned, then reverts before deleting.
        /// </summary>
        private void UnInstallProfile(string shortCutName, bool showInDesktop)
        {
            using (SafeAccessTokenHandle loggedInUserToken = helper.GetLoggedInUserToken())
            {
                CreateProcessAsUserWrapper.ImpersonateLoggedOnUser(loggedInUserToken);

                var deskTopFolder = showInDesktop ? Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) : Environment.GetFolderPath(Environment.SpecialFolder.Programs);

                CreateProcessAsUserWrapper.RevertToSelf();

                // The name is checked against the folder before deletion, so a name containing
                // ".." that escapes the folder throws instead.
                fileSystemWrapper.DeleteFile(GetShortcutPath(deskTopFolder, shortCutName));
            }
        }

        /// <summary>
        /// Builds the full .url path and rejects any name that resolves outside the folder.
        /// </summary>
        private static string GetShortcutPath(string folder, string shortCutName)
        {
            // An empty or null folder falls back to the current directory.
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);

            // GetFullPath collapses segments; for folder C:\U\Desktop and name "..\x" the result
            // is C:\U\x.url.
            var fullPath = Path.GetFullPath(Path.Combine(basePath, shortCutName + ".url"));

            // Appending the separator stops a sibling such as C:\U\Desktop2 from matching the
            // prefix C:\U\Desktop.
            var baseWithSeparator = basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal)
                ? basePath
                : basePath + Path.DirectorySeparatorChar;

            // The check ignores case, matching Windows path comparison; C:\U\x.url from the
            // earlier example fails it and throws.
            if (!fullPath.StartsWith(baseWithSeparator, StringComparison.OrdinalIgnoreCase))
            {
                throw new UnauthorizedAccessException("Shortcut name must resolve inside the target folder.");
            }

            return fullPath;
        }
        
        /// <summary>
        /// Writes a four-line shortcut whose IconFile entry points at an icon generated from the
        /// Base64 data.
        /// </summary>
        private async Task CreateUrlShortcutAsync(string linkName, string linkUrl, string icon, bool showInDesktop)
        {
            try
            {
                // Throws FormatException on invalid Base64; the catch below logs it and rethrows
                // to the install method.
                var inputIconBytes = Convert.FromBase64String(icon);

                var random = RandomNumberGenerator.Create();

                // The array's GetHashCode is based on the object, not its contents, plus a random
                // number with bounds 1 and 999, to vary the temp file name between calls.
                var iconHash = inputIconBytes.GetHashCode() + random.GetRandomNumber(1, 999);

                // Runs before impersonation, so the icon file is written under the service
                // identity.
                var filePath = await GenerateImageAsync(inputIconBytes, iconHash);

                using (SafeAccessTokenHandle phToken = helper.GetLoggedInUserToken())
                {
                    CreateProcessAsUserWrapper.ImpersonateLoggedOnUser(phToken);

                    var deskTopFolder = showInDesktop ? Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) : Environment.GetFolderPath(Environment.SpecialFolder.Programs);

                    // Reverting here, before the file is opened, makes the write run as the
                    // service; the finally block reverts again in case an exception occurs first.
                    CreateProcessAsUserWrapper.RevertToSelf();

                    // StreamWriter replaces any existing file of the same name.
                    using (StreamWriter writer = new StreamWriter(GetShortcutPath(deskTopFolder, linkName)))
                    {
                        await writer.WriteLineAsync("[InternetShortcut]").ConfigureAwait(false);
                        await writer.WriteLineAsync("URL=" + linkUrl).ConfigureAwait(false);
                        await writer.WriteLineAsync("IconIndex=0").ConfigureAwait(false);
                        // IconIndex 0 selects the first image in the file; that file holds one
                        // image.
                        await writer.WriteLineAsync("IconFile=" + filePath).ConfigureAwait(false);
                        await writer.FlushAsync().ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to create URL shortcut on desktop");

                throw;
            }
            finally
            {
                CreateProcessAsUserWrapper.RevertToSelf();
            }
        }

        /// <summary>
        /// Same as the icon overload but writes only the section header and the URL, and has no
        /// finally block.
        /// </summary>
        private async Task CreateUrlShortcutAsync(string linkName, string linkUrl, bool showInDesktop)
        {
            try
            {
                using (SafeAccessTokenHandle phToken = helper.GetLoggedInUserToken())
                {
                    CreateProcessAsUserWrapper.ImpersonateLoggedOnUser(phToken);

                    var deskTopFolder = showInDesktop ? Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) : Environment.GetFolderPath(Environment.SpecialFolder.Programs);

                    CreateProcessAsUserWrapper.RevertToSelf();

                    // The path check runs before the file is created, so a rejected name creates
                    // nothing.
                    using (StreamWriter writer = new StreamWriter(GetShortcutPath(deskTopFolder, linkName)))
                    {
                        await writer.WriteLineAsync("[InternetShortcut]").ConfigureAwait(false);
                        await writer.WriteLineAsync("URL=" + linkUrl).ConfigureAwait(false);
                        await writer.FlushAsync().ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Unable to create URL shortcut on desktop");

                throw;
            }
        }

        /// <summary>
        /// Copies data that is already an icon as-is; other image formats are re-encoded as PNG and
        /// wrapped in a single-image icon container.
        /// </summary>
        private async Task CreateIconFileAsync(byte[] input, string path)
        {
            FileStream outputStream = null;
            Bitmap image = null;
            Bitmap resized = null;

            try
            {
                // Opens an existing file without truncating it, or creates a new one.
                outputStream = new FileStream(path, FileMode.OpenOrCreate);

                // Throws if the bytes are not an image that GDI+ can decode; the exception reaches
                // GenerateImageAsync, which logs it and returns null.
                image = new Bitmap(new MemoryStream(input));

                // Icon input is written unchanged and returns early, and the finally block still
                // disposes the streams.
                if (image.RawFormat.Equals(ImageFormat.Icon))
                {
                    await outputStream.WriteAsync(input, 0, input.Length).ConfigureAwait(false);

                    return;
                }

                var width = image.Width;

                var height = image.Height;

                // The new size equals the source size, so this only copies the pixels into a new
                // bitmap without scaling.
                resized = new Bitmap(image, new Size(width, height));

                using (var pngStream = new MemoryStream())
                {
                    resized.Save(pngStream, ImageFormat.Png);

                    // The writer is not disposed; the finally block closes the underlying stream
                    // after Flush.
                    BinaryWriter writer = new BinaryWriter(outputStream);
                    writer.Write((byte)0);
                    writer.Write((byte)0);
                    writer.Write((short)1);
                    writer.Write((short)1);
                    // Width and height are each written as one byte; a 256-pixel side becomes 0,
                    // which is how the icon format records 256.
                    writer.Write((byte)width);
                    writer.Write((byte)height);
                    writer.Write((byte)0);
                    writer.Write((byte)0);
                    writer.Write((short)0);
                    writer.Write((short)32);
                    writer.Write((int)pngStream.Length);
                    // 22 is the 6-byte file header plus one 16-byte directory entry, so the PNG
                    // data starts right after them.
                    writer.Write(22); // Specifies where the image data starts in the file
                    writer.Write(pngStream.ToArray());
                    writer.Flush();
                }
            }
            finally
            {
                resized?.Dispose();
                image?.Dispose();
                outputStream?.Dispose();
            }
        }

    }
}

using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using GalroLio.CorpServices.Activation;
using GalroLio.CorpServices.Installation;
using GalroLio.Log;

namespace GalroLio.Common
{
    /// <summary>
    /// Installs, updates and uninstalls the product: the setup program is downloaded from its link
    /// and run (a .pkg through the macOS installer), after the running app was asked to close.
    /// Whether an update exists is asked of the product-info service.
    /// </summary>
    public class AppInstaller
    {
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromMinutes(10) };
        private static readonly TimeSpan DefaultSetupTimeout = TimeSpan.FromMinutes(30);

        public delegate void CloseAppDelegate();

        public class UpdateDetails
        {
            public ProductInformation ProductInformation;
            public bool UpdateRequired;

            /// <summary>
            /// False when the product-info service gave no answer; Error then says why.
            /// </summary>
            public bool Result;
            public string Error;

            /// <summary>
            /// An update can be done when the release names where to download it.
            /// </summary>
            public bool UpdateEnabled() => !string.IsNullOrEmpty(ProductInformation?.downloadUrl);

            /// <summary>
            /// For a remote computer of that system version: the product info names no lowest
            /// system version, so as UpdateEnabled().
            /// </summary>
            public bool UpdateEnabled(string systemVersion) => UpdateEnabled();
        }

        /// <summary>
        /// Asks the product-info service (host: its default when null) for the latest release.
        /// </summary>
        public static UpdateDetails CheckForUpdate(string host = null) =>
            CheckForStandaloneUpdate(RaConfigStatic.ProductId, RaConfigStatic.ProductAlias, RaConfigStatic.ProductVersion, host);

        /// <summary>
        /// Whether the product-info service has a release of the product (id, alias) newer than
        /// currentVersion: this app's or, for the viewer, the remote computer's.
        /// </summary>
        public static UpdateDetails CheckForStandaloneUpdate(string productId, string alias, Version currentVersion, string host = null)
        {
            var info = ProductInfoClient.GetProductInfo(new ProductInfoParameters
            {
                ProductId = productId,
                Alias = alias,
                Host = host
            });
            return new UpdateDetails
            {
                ProductInformation = info,
                UpdateRequired = info != null && Version.TryParse(info.lastVersion, out var last) && last > currentVersion
            };
        }

        /// <summary>
        /// The check of the update dialog: the answer with Result/Error, its end told to
        /// onStateChanged (Succeeded or Failed).
        /// </summary>
        public static UpdateDetails CheckForUpdate(Action<CheckForUpdateState> onStateChanged, string host = null)
        {
            UpdateDetails details;
            try
            {
                details = CheckForUpdate(host);
                details.Result = details.ProductInformation != null;
                if (!details.Result)
                    details.Error = "The product information service did not answer.";
            }
            catch (Exception e)
            {
                Logger.Error("AppInstaller.CheckForUpdate", e);
                details = new UpdateDetails { Error = e.Message };
            }
            onStateChanged?.Invoke(details.Result ? CheckForUpdateState.Succeeded : CheckForUpdateState.Failed);
            return details;
        }

        /// <summary>
        /// Downloads the setup program into the temporary folder (named fileName, or as in the
        /// URL) and returns its full path; a file already there is kept unless overwrite. Progress
        /// goes from 0 to 1 when the size is known.
        /// </summary>
        public static async Task<string> DownloadSetupFileAsync(string url, string fileName, bool overwrite, IProgress<float> progress, CancellationTokenSource cancellation)
        {
            var token = cancellation?.Token ?? CancellationToken.None;
            var file = Path.Combine(Path.GetTempPath(), $"{RaConfigStatic.ProductAlias}-setup",
                string.IsNullOrEmpty(fileName) ? Path.GetFileName(new Uri(url).LocalPath) : fileName);
            if (File.Exists(file) && !overwrite)
                return file;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using var response = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token);
            response.EnsureSuccessStatusCode();
            var length = response.Content.Headers.ContentLength;
            await using (var source = await response.Content.ReadAsStreamAsync(token))
            await using (var target = File.Create(file))
            {
                var buffer = new byte[81920];
                long done = 0;
                int read;
                while ((read = await source.ReadAsync(buffer, token)) > 0)
                {
                    await target.WriteAsync(buffer.AsMemory(0, read), token);
                    done += read;
                    if (length > 0)
                        progress?.Report((float)done / length.Value);
                }
            }
            progress?.Report(1);
            return file;
        }

        public Task<AppInstallerResult> InstallAsync(CloseAppDelegate closeApp, InstallAppParametersExt parameters) =>
            RunSetupAsync(closeApp, parameters);

        public Task<AppInstallerResult> UpdateAsync(CloseAppDelegate closeApp, InstallAppParametersExt parameters) =>
            RunSetupAsync(closeApp, parameters);

        /// <summary>
        /// macOS: removes the app bundle and the daemons' launchd files. Windows: runs the
        /// uninstaller beside the program, silently.
        /// </summary>
        public async Task<AppInstallerResult> UninstallAsync(CloseAppDelegate closeApp)
        {
            Logger.Notice("AppInstaller.UninstallAsync");
            closeApp?.Invoke();
            try
            {
                if (OperatingSystem.IsMacOS())
                {
                    if (Directory.Exists(MacAppInstallerUtils.PathToApp)) Directory.Delete(MacAppInstallerUtils.PathToApp, true);
                    MacAppInstallerUtils.RemoveDaemonsPlist();
                    return new AppInstallerResult { Success = true };
                }
                var uninstaller = Path.Combine(AppContext.BaseDirectory, "unins000.exe");
                if (OperatingSystem.IsWindows() && File.Exists(uninstaller))
                    return await RunAsync(uninstaller, "/VERYSILENT", DefaultSetupTimeout);
                return new AppInstallerResult { ErrorCode = AppInstallerErrorCode.Unsupported, ErrorMessage = "no uninstaller on this system" };
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return new AppInstallerResult { ErrorCode = AppInstallerErrorCode.SetupFailed, ErrorMessage = e.Message };
            }
        }

        private async Task<AppInstallerResult> RunSetupAsync(CloseAppDelegate closeApp, InstallAppParametersExt parameters)
        {
            Logger.Notice($"AppInstaller: setup from {parameters.LinkToSetup}");
            string setupFile;
            try
            {
                parameters.InstallStateChanged?.Invoke("Downloading");
                var fileName = string.IsNullOrEmpty(parameters.SetupFileName) ? Path.GetFileName(new Uri(parameters.LinkToSetup).LocalPath) : parameters.SetupFileName;
                setupFile = Path.Combine(Path.GetTempPath(), $"{RaConfigStatic.ProductAlias}-setup-{Guid.NewGuid():N}", fileName);
                Directory.CreateDirectory(Path.GetDirectoryName(setupFile));
                await File.WriteAllBytesAsync(setupFile, await Http.GetByteArrayAsync(parameters.LinkToSetup));
                if (!OperatingSystem.IsWindows()) File.SetUnixFileMode(setupFile, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is IOException || e is UriFormatException || e is ArgumentException)
            {
                Logger.Error("AppInstaller: download failed", e);
                return new AppInstallerResult { ErrorCode = AppInstallerErrorCode.DownloadFailed, ErrorMessage = e.Message };
            }

            parameters.InstallStateChanged?.Invoke("Installing");
            closeApp?.Invoke();
            var timeout = parameters.Timeout > 0 ? TimeSpan.FromSeconds(parameters.Timeout) : DefaultSetupTimeout;
            return OperatingSystem.IsMacOS() && setupFile.EndsWith(".pkg", StringComparison.OrdinalIgnoreCase)
                       ? await RunAsync("/usr/sbin/installer", $"-pkg \"{setupFile}\" -target /", timeout)
                       : await RunAsync(setupFile, parameters.CLIParameters ?? string.Empty, timeout);
        }

        private static async Task<AppInstallerResult> RunAsync(string fileName, string arguments, TimeSpan timeout)
        {
            try
            {
                using var process = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, RedirectStandardError = true });
                var error = process.StandardError.ReadToEndAsync();
                var exited = process.WaitForExitAsync();
                if (await Task.WhenAny(exited, Task.Delay(timeout)) != exited)
                    return new AppInstallerResult { ErrorCode = AppInstallerErrorCode.Timeout, ErrorMessage = $"setup did not end within {timeout}" };
                var result = new AppInstallerResult { ExitCode = process.ExitCode, ErrorMessage = await error };
                result.Success = result.ExitCode == 0;
                Logger.Notice($"AppInstaller: {Path.GetFileName(fileName)} ended with {result.ExitCode}");
                return result;
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                return new AppInstallerResult { ErrorCode = AppInstallerErrorCode.SetupFailed, ErrorMessage = e.Message };
            }
        }
    }

    public enum AppInstallerErrorCode
    {
        None,
        DownloadFailed,
        SetupFailed,
        Timeout,
        Unsupported
    }

    public class AppInstallerResult
    {
        public bool Success;
        public int ExitCode;
        public string ErrorMessage;
        public AppInstallerErrorCode ErrorCode;
    }

    /// <summary>
    /// The install parameters of a request with what the installer adds: the setup file's name, the
    /// user session, and who hears of the install's progress.
    /// </summary>
    public class InstallAppParametersExt : InstallAppParameters
    {
        public string SetupFileName { get; set; }
        public int SessionId { get; set; }
        /// <summary>
        /// The setup shows its own window while it updates.
        /// </summary>
        public bool WithAutoUpdateGui { get; set; }
        public Action<string> InstallStateChanged;

        public InstallAppParametersExt()
        {
        }

        public InstallAppParametersExt(InstallAppParameters parameters)
        {
            if (parameters == null) return;
            LinkToSetup = parameters.LinkToSetup;
            AllowRestart = parameters.AllowRestart;
            CLIParameters = parameters.CLIParameters;
            IsAsync = parameters.IsAsync;
            Timeout = parameters.Timeout;
        }
    }

    public static class MacAppInstallerUtils
    {
        public static string PathToApp => $"/Applications/{RaConfigStatic.ProductDisplayName}.app";

        private const string LaunchDaemonsPath = "/Library/LaunchDaemons";

        /// <summary>
        /// Readies the self-uninstall: it follows /Applications, which must exist.
        /// </summary>
        public static void InitMacOsUninstall()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathToApp));
            Logger.Notice($"MacAppInstallerUtils: uninstall follows {PathToApp}");
        }

        /// <summary>
        /// Removes the product's launchd daemon files, so that launchd doesn't start the daemons again.
        /// </summary>
        public static void RemoveDaemonsPlist()
        {
            if (!Directory.Exists(LaunchDaemonsPath)) return;
            foreach (var file in Directory.GetFiles(LaunchDaemonsPath, $"*.{RaConfigStatic.ProductAlias}.*.plist"))
                File.Delete(file);
        }
    }
}

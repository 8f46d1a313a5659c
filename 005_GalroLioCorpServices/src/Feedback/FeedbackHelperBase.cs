/*
 * Builds and sends a feedback report to either of two SOAP report services, and can also produce a
 * plain-text environment report or save the attachments to a zip file. SendReport resolves a
 * FeedbackConfig through the abstract GetFeedbackConfig, which decides between the standalone and
 * the managed path. Both paths can zip the attached files into a Base64 string. Attachments come
 * from the subclass list, a system info file and the install log. A per-operation
 * CancellationTokenSource exists only while SendReport or SaveReportAttachments runs, and Cancel,
 * the zipping loop and the environment sections all check it. GetEnvironmentInfo fills a shared
 * StringBuilder one section at a time.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using GalroLio.CorpServices.Activation;
using GalroLio.CorpServices.Antivirus;
using GalroLio.CorpServices.Feedback.WebServices.RI;
using GalroLio.CorpServices.Feedback.WebServices.RI2;
using GalroLio.CorpServices.Zip;
using GalroLio.MacOsApi;
using GalroLio.WinApi;
#nullable enable
namespace GalroLio.CorpServices.Feedback
{
    public abstract class FeedbackHelperBase
    {
        /// <summary>
        /// Outcome of a send: Cancelled is chosen only when the send returned false while
        /// cancellation had been requested.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public enum SendReportResult
        {
            Success,
            Failure,
            Cancelled
        }

        /// <summary>
        /// Prefix for log entries written by ZipAttachedFiles, AttachFiles and GetInstallLogFile.
        /// </summary>
        private const string ClsName = "FeedbackHelper";
        /// <summary>
        /// Created lazily by EnsureStandaloneReportService and then reused by every later
        /// standalone send on this instance.
        /// </summary>
        private ReportIssueSoapClient? _reportStandalone;
        /// <summary>
        /// Created lazily from the first managed config's endpoint, so a later config with a
        /// different endpoint still uses this first client.
        /// </summary>
        private ReportIssue2SoapClient? _reportManaged;

        /// <summary>
        /// Shared output buffer for GetEnvironmentInfo; the section helpers assume that method has
        /// already created it.
        /// </summary>
        private StringBuilder? _sb;

        /// <summary>
        /// Non-null only while SendReport or SaveReportAttachments is running; at other times every
        /// cancellation check in this class passes.
        /// </summary>
        [XmlIgnore]
        public CancellationTokenSource? Cts { get; private set; }

        public abstract FeedbackConfig GetFeedbackConfig(UserDefinedFeedbackConfig userDefinedConfig);

        protected abstract AttachedFile? GenerateSystemInfoFile();
        protected abstract IEnumerable<AttachedFile> GetAttachedFilesList();

        /// <summary>
        /// Runs the synchronous SendReport on a thread-pool thread, so the caller can await it and
        /// call Cancel in the meantime.
        /// </summary>
        public async Task<SendReportResult> SendReportAsync(UserDefinedFeedbackConfig config)
        {
            return await Task.Run(() =>
            {
                return SendReport(config);
            });
        }

        public SendReportResult SendReport(UserDefinedFeedbackConfig userDefinedConfig)
        {
            // A fresh token source for each send, so a Cancel from an earlier report does not
            // affect this one.
            Cts = new CancellationTokenSource();
            SendReportResult result;
            try
            {
                var config = GetFeedbackConfig(userDefinedConfig);
                // The config's IsManaged flag picks the path; both paths return false early when
                // cancellation is seen after the attachments are built.
                bool resultCode = config.IsManaged ? SendReportManaged(config) : SendReportStandalone(config);
                // A false from the service with no cancellation gives Failure; a false after
                // Cancel was called gives Cancelled. An exception gives Failure even if Cancel was
                // called.
                result = resultCode ? SendReportResult.Success : Cts.IsCancellationRequested ? SendReportResult.Cancelled : SendReportResult.Failure;
            }
            catch (Exception ex)
            {
                Logger.Error("FeedbackHelper.SendReport", ex);
                result = SendReportResult.Failure;
            }

            try
            {
                // Disposal errors are swallowed so they cannot replace the computed result;
                // clearing Cts afterwards makes a later Cancel a no-op.
                Cts.Dispose();
            }
            catch { }
            Cts = null;
            return result;
        }

        private bool SendReportStandalone(FeedbackConfig config)
        {
            EnsureStandaloneReportService();

            // With AttachLogs off, an empty string is sent as the data instead of a zip.
            string? data = config.AttachLogs ? GetAttachmentData() : string.Empty;
            if (Cts != null && Cts.IsCancellationRequested)
                return false;
            // The standalone service gets the Hid after EncryptUtils.EncryptData, while the
            // managed path sends config.Hid unchanged; the out value is discarded.
            var result = _reportStandalone!.SubmitNotRegistered5(config.ProductAlias, config.BuildNumber, config.UserName, config.Email, config.Text,
                                    config.PostToForum, data, EncryptUtils.EncryptData(config.Hid), config.ActivationKey, out _);
            return result;
        }

        private void EnsureStandaloneReportService()
        {
            if (_reportStandalone == null)
                _reportStandalone = new ReportIssueSoapClient(ReportIssueSoapClient.EndpointConfiguration.ReportIssueSoap);
        }

        private bool SendReportManaged(FeedbackConfig config)
        {
            // The managed request carries the zip data in its Data element; the service's Result
            // flag becomes the return value.
            EnsureManagedReportService(config);

            string? data = config.AttachLogs ? GetAttachmentData() : string.Empty;
            if (Cts != null && Cts.IsCancellationRequested)
                return false;
            var managedRequest = new ReportIssueSubmitRequest();
            FillManagedReportRequest(managedRequest, config);
            managedRequest.Data = data;

            var result = _reportManaged!.ReportIssue(managedRequest);
            return result.Result;
        }

        /// <summary>
        /// Two-step managed submission with no attachments and no cancellation checks. The STS call
        /// must succeed first, because its SupportCaseId is copied into the email request.
        /// Exceptions from either call propagate to the caller.
        /// </summary>
        public SendReportResult SendReportManaged2(UserDefinedFeedbackConfig userDefinedConfig)
        {
            var config = GetFeedbackConfig(userDefinedConfig);
            EnsureManagedReportService(config);

            var requestSts = new ReportIssueGetSTSSubmitRequest();
            FillManagedReportRequest(requestSts, config);
            var responseSts = _reportManaged!.ReportIssueSTS(requestSts);
            if (!responseSts.Result)
                return SendReportResult.Failure;

            var requestEmail = new ReportIssueSendSupportEmailsSubmitRequest();
            FillManagedReportRequest(requestEmail, config);
            requestEmail.SupportCaseId = responseSts.SupportCaseId;
            var resultEmail = _reportManaged!.ReportIssueEmail(requestEmail);
            if (!resultEmail.Result)
                return SendReportResult.Failure;

            return SendReportResult.Success;
        }

        private void EnsureManagedReportService(FeedbackConfig config)
        {
            if (_reportManaged == null)
            {
                _reportManaged = new ReportIssue2SoapClient(ReportIssue2SoapClient.EndpointConfiguration.ReportIssue2Soap, config.ManagedServiceEndpoint.TrimEnd('/') + "/webservices/reportissue2.asmx");
            }
        }

        /// <summary>
        /// Shared by all three managed request types through their common base. The config's
        /// UserName goes into UserFirstName. ServiceName, UserName, UserLastName, BackupAuto and
        /// SupportCaseId keep their defaults unless the caller sets them.
        /// </summary>
        private void FillManagedReportRequest(ReportIssueSubmitBase request, FeedbackConfig config)
        {
            request.ComputerName = config.ComputerName;
            request.ProductID = config.ProductId;
            request.BuildType = config.MbsBuildType;
            request.BuildVersion = config.BuildNumber;
            request.UserFirstName = config.UserName;
            request.UserEmail = config.Email;
            request.Message = config.Text;
            request.HID = config.Hid;
            request.OwnerID = config.MbsOwnerId;
        }

        private string GetAttachmentData()
        {
            // GetTempFileName creates an empty file. If ZipAttachedFiles stops early on
            // cancellation, the read below gets zero bytes and returns an empty string, and the
            // caller then sees the cancellation and returns false.
            string tempPath = Path.GetTempFileName();
            try
            {
                ZipAttachedFiles(tempPath);
                return Convert.ToBase64String(File.ReadAllBytes(tempPath!));
            }
            finally
            {
                // Runs whether zipping succeeds or throws, so the temporary zip never outlives the
                // call.
                File.Delete(tempPath);
            }
        }

        private void ZipAttachedFiles(string path)
        {
            // Copied into a new list so the system info file and install log can be appended
            // without touching the subclass's collection.
            var attachedFilesList = GetAttachedFilesList().ToList();
            if (Cts != null && Cts.IsCancellationRequested)
                return;

            // System info
            attachedFilesList.Add(GenerateSystemInfoFile()!);
            if (Cts != null && Cts.IsCancellationRequested)
                return;
            attachedFilesList.Add(GetInstallLogFile()!);
            if (Cts != null && Cts.IsCancellationRequested)
                return;

            try
            {
                // Only entries that are non-null, have a non-empty path and still exist on disk
                // are added. A missing install.log, for example, is silently left out of the zip.
                var zipCreator = new ZipCreator();

                foreach (var af in attachedFilesList)
                {
                    if (Cts != null && Cts.IsCancellationRequested)
                        return;

                    if (af != null && !string.IsNullOrEmpty(af.FullPath) && File.Exists(af.FullPath))
                        zipCreator.AddFile(af);
                }

                if (Cts != null && Cts.IsCancellationRequested)
                    return;

                // The zip is written only if no cancellation was seen during the loop; otherwise
                // the target path is left as it was.
                zipCreator.Create(path);
            }
            finally
            {
                // Files flagged DeleteAfterSending are removed whether or not the zip was created.
                // A failed delete is logged and the loop goes on to the next file.
                foreach (var af in attachedFilesList)
                {
                    if (af != null && af.DeleteAfterSending)
                    {
                        try
                        {
                            File.Delete(af.FullPath!);
                        }
                        catch (Exception ex)
                        {
                            Logger.Error($"{ClsName}.ZipAttachedFiles.DeleteFile({af!.FullPath})", ex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A missing directory or an enumeration error adds nothing, and the error is only logged.
        /// The mask follows Directory.EnumerateFiles wildcard rules, so "*.log" matches top-level
        /// files only.
        /// </summary>
        public void AttachFiles(List<AttachedFile> filesList, string directory, string fileMask)
        {
            if (!Directory.Exists(directory))
                return;
            try
            {
                var files = Directory.EnumerateFiles(directory, fileMask);
                foreach (var file in files)
                    AttachFile(filesList, file);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.AttachFiles({directory}, {fileMask})", ex);
            }
        }

        /// <summary>
        /// Skips paths that do not exist and paths already in the list, ignoring case.
        /// "C:\Logs\a.log" and "c:\logs\A.LOG" count as one file, but a relative and an absolute
        /// path to the same file do not.
        /// </summary>
        public void AttachFile(List<AttachedFile> filesList, string filePath, bool deleteAfterSending = false)
        {
            if (!File.Exists(filePath))
                return;
            if (filesList.Any(f => string.Compare(f.FullPath, filePath, StringComparison.OrdinalIgnoreCase) == 0))
                return;
            filesList.Add(new AttachedFile(filePath, null, false)
            {
                DeleteAfterSending = deleteAfterSending,
            });
        }

        /// <summary>
        /// Creates its own token source so Cancel can stop zipping; the zip is written to the given
        /// path instead of being sent.
        /// </summary>
        public void SaveReportAttachments(string path)
        {
            Cts = new CancellationTokenSource();
            ZipAttachedFiles(path);
            Cts.Dispose();
            Cts = null;
        }

        public async Task SaveReportAttachmentsAsync(string path)
        {
            await Task.Run(() =>
            {
                SaveReportAttachments(path);
            });
        }

        /// <summary>
        /// Exceptions, such as from a source disposed at the same moment, are swallowed; with no
        /// operation running, Cts is null and nothing happens.
        /// </summary>
        public void Cancel()
        {
            try
            {
                Cts?.Cancel();
            }
            catch { }
        }

        /// <summary>
        /// Builds the report section by section with a blank line between sections. Each section
        /// catches and logs its own errors, so one failing section does not stop the rest. The
        /// outer catch covers anything that escapes.
        /// </summary>
        public string GetEnvironmentInfo()
        {
            _sb = new StringBuilder();

#pragma warning disable CA1416
            // On Windows, MbsPlatform.I is set to a new PlatformWin before the sections run and
            // cleared afterward, even if a section threw.
            if (OperatingSystem.IsWindows())
                MbsPlatform.I = new PlatformWin(true);

            try
            {
                GetEnvironmentInfo_AddSystemInfo();
                _sb.AppendLine();
                GetEnvironmentInfo_AddHardware();
                _sb.AppendLine();
                GetEnvironmentInfo_AddDisks();
                _sb.AppendLine();
                GetEnvironmentInfo_AddTmpPaths();
                _sb.AppendLine();
                GetEnvironmentInfo_AddRuntimeInfo();
                _sb.AppendLine();
                GetEnvironmentInfo_AddAntivirusInfo();
                _sb.AppendLine();
                GetEnvironmentInfo_AddLibraryInfo();
            }
            catch (Exception ex)
            {
                Logger.Error("FeedbackHelper.GetEnvironmentInfo", ex);
            }

            if (OperatingSystem.IsWindows())
                MbsPlatform.I = null;
#pragma warning restore CA1416

            return _sb.ToString();
        }

        private void GetEnvironmentInfo_AddSystemInfo()
        {
            // Each section starts with the same cancellation check; outside a send, Cts is null
            // and the check always passes.
            if (Cts != null && Cts.IsCancellationRequested)
                return;
            const string methodName = "FeedbackHelper.GetEnvironmentInfo_AddSystemInfo";

            try
            {
                _sb!.AppendLine("System information:");
                // Bitness comes from the OS, not from this process; the runtime section reports
                // the process bitness separately.
                _sb.AppendLine($" Operating system: {MbsPlatform.I.OsName} ({(Environment.Is64BitOperatingSystem ? 64 : 32)}-bit)");
                _sb.AppendLine($" Version {MbsPlatform.I.OsVersion.ToString()}");
                _sb.AppendLine($" Computer name: {Environment.MachineName}");

#pragma warning disable CA1416
                // The framework version, installed frameworks and .NET runtime list are gathered
                // only on Windows.
                if (OperatingSystem.IsWindows())
                {
                    _sb.AppendLine($" Framework version: {Environment.Version}");
                    _sb.AppendLine($" Installed framework versions: {NetFramework.GetInstalledFrameworksReportString()}");
                    _sb.AppendLine(" DotNet runtimes:");
                    var dotNetState = new DotNetState();
                    foreach (var runtime in dotNetState.Runtimes)
                        _sb.AppendLine($"   {runtime}");
                }
#pragma warning restore CA1416
                _sb.AppendLine($" Current culture: {System.Threading.Thread.CurrentThread.CurrentCulture.Name}, {System.Threading.Thread.CurrentThread.CurrentCulture.EnglishName}");
                _sb.AppendLine($" Current ui culture: {Thread.CurrentThread.CurrentUICulture.Name}, {Thread.CurrentThread.CurrentUICulture.EnglishName}");
                _sb.AppendLine($" IP: {string.Join(", ", NetworkHelper.GetInternalIpAddresses())}");
                // The offset is taken for the current moment, so it already includes any
                // daylight-saving shift.
                var offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
                // Hours are printed with their own sign and minutes as an absolute value. For
                // example, +5:30 gives "(GMT+05:30)", -3:30 gives "(GMT-03:30)", and zero gives
                // "(GMT00:00)" because only positive offsets get a plus.
                string hoursOffset = $"(GMT{(offset > TimeSpan.Zero ? "+" : string.Empty)}{offset.Hours:00}:{Math.Abs(offset.Minutes):00})";
                _sb.AppendLine($" Time zone: {TimeZoneInfo.Local.DisplayName}. {(DateTime.Now.IsDaylightSavingTime() ? "Daylight saving time" : "Standard time")} {hoursOffset}");

                var uptime = MbsPlatform.I.GetSystemUptime();
                if (uptime.HasValue)
                    _sb.AppendLine($" System uptime: {DateTime.Now - uptime.Value}");
            }
            catch (Exception ex)
            {
                Logger.Error(methodName, ex);
            }
        }

        private void GetEnvironmentInfo_AddHardware()
        {
            if (Cts != null && Cts.IsCancellationRequested)
                return;
            const string methodName = "FeedbackHelper.GetEnvironmentInfo_AddHardware";
            try
            {
                _sb!.AppendLine("Hardware:");

                // The processor count is the number of entries returned by the platform, while the
                // thread count is Environment.ProcessorCount; each entry adds a Model and a Family
                // line.
                var cpus = MbsPlatform.I.GetProcessors();
                _sb.AppendLine($" Processors count: {cpus.Count}");
                _sb.AppendLine($" Thread count: {Environment.ProcessorCount}");
                foreach (var cpu in cpus)
                {
                    _sb.AppendLine($" Model: {cpu.Model}");
                    _sb.AppendLine($" Family: {cpu.Family}");
                }
                // Read from the PROCESSOR_ARCHITECTURE environment variable, so the value is empty
                // wherever that variable is not set.
                _sb.AppendLine($" Architecture: {Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE")}");
                _sb.AppendLine($" Total memory size: {Utils.FormatBytes((ulong)MbsPlatform.I.GetTotalPhysicalMemory())}");
                _sb.AppendLine($" Free memory size: {Utils.FormatBytes((ulong)MbsPlatform.I.GetAvailablePhysicalMemory())}");
            }
            catch (Exception ex)
            {
                Logger.Error(methodName, ex);
            }
        }

        private void GetEnvironmentInfo_AddDisks()
        {
            if (Cts != null && Cts.IsCancellationRequested)
                return;
            const string methodName = "FeedbackHelper.GetEnvironmentInfo_AddDisks";
            try
            {
                _sb!.AppendLine("Disk information");
                _sb.AppendLine(MbsPlatform.I.GetDiskInfoReport());
            }
            catch (Exception ex)
            {
                Logger.Error(methodName, ex);
            }
        }

        private void GetEnvironmentInfo_AddTmpPaths()
        {
            if (Cts != null && Cts.IsCancellationRequested)
                return;
            // This section is Windows only and writes nothing elsewhere.
            if (!OperatingSystem.IsWindows())
                return;
            const string methodName = "FeedbackHelper.GetEnvironmentInfo_AddTmpPaths";
            try
            {
                // Four lines are printed: user TMP, user TEMP, system TMP, system TEMP. An unset
                // variable gives a null value, which Directory.Exists reports as false, so that
                // line ends with "not exist!".
                var levels = new List<EnvironmentVariableTarget>();
                levels.Add(EnvironmentVariableTarget.User);
                levels.Add(EnvironmentVariableTarget.Machine);
                foreach (var level in levels)
                {
                    string levelName = level == EnvironmentVariableTarget.User ? "user" : "system";
                    var names = new List<string>();
                    names.Add("TMP");
                    names.Add("TEMP");

                    foreach (var name in names)
                    {
                        string value = Environment.GetEnvironmentVariable(name, level)!;
                        _sb!.AppendLine($" {levelName} {name}: {value} ({(Directory.Exists(value) ? "exist" : "not exist!")})");
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(methodName, ex);
            }
        }

        private void GetEnvironmentInfo_AddRuntimeInfo()
        {
            if (Cts != null && Cts.IsCancellationRequested)
                return;
            const string methodName = "FeedbackHelper.GetEnvironmentInfo_AddRuntimeInfo";
            try
            {
                // Memory figures come from this process's counters and are cast to ulong for
                // Utils.FormatBytes; the uptime is the current time minus the process start time.
                var process = System.Diagnostics.Process.GetCurrentProcess();
                _sb!.AppendLine("Runtime information:");
                _sb.AppendLine($" {process.ProcessName} is a {(Environment.Is64BitProcess ? 64 : 32)}-bit process");
                _sb.AppendLine($" Run under: {Environment.UserDomainName}\\{Environment.UserName}");
                _sb.AppendLine($" Is administrator: {MbsPlatform.I.IsCurrentUserAdmin()}");
                
                string domain = MbsPlatform.I.GetDomainName();
                // An empty or null domain name is shown as "not in domain".
                _sb.AppendLine($" Domain: {(!string.IsNullOrEmpty(domain) ? domain : " not in domain")}");

                _sb.AppendLine(" Process parameters:");
                _sb.AppendLine($"  Memory usage: {Utils.FormatBytes((ulong)process.WorkingSet64)}");
                _sb.AppendLine($"  Paged memory usage: {Utils.FormatBytes((ulong)process.PagedMemorySize64)}");
                _sb.AppendLine($"  Peak memory usage: {Utils.FormatBytes((ulong)process.PeakWorkingSet64)}");
                _sb.AppendLine($"  Peak paged memory usage: {Utils.FormatBytes((ulong)process.PeakPagedMemorySize64)}");
                _sb.AppendLine($" Available memory size: {Utils.FormatBytes((ulong)MbsPlatform.I.GetAvailablePhysicalMemory())}");
                _sb.AppendLine($" Processor time: {Utils.FormatMilliseconds(process.TotalProcessorTime)}");
                _sb.AppendLine($" Uptime: {Utils.FormatMilliseconds(DateTime.Now.Subtract(process.StartTime))}");
            }
            catch (Exception ex)
            {
                Logger.Error(methodName, ex);
            }
        }

        private void GetEnvironmentInfo_AddAntivirusInfo()
        {
            if (Cts != null && Cts.IsCancellationRequested)
                return;
            const string methodName = "FeedbackHelper.GetEnvironmentInfo_AddAntivirusInfo";

            try
            {
                _sb!.AppendLine("Installed antivirus:");
                var av = MbsPlatform.I.GetInstalledAntivirus();
                // An empty list writes one "No antivirus found" line; otherwise each entry's
                // GetInfo text goes on its own line.
                if (av.Count == 0)
                    _sb.AppendLine(" No antivirus found");
                else
                {
                    foreach (var antivirus in av)
                        _sb.AppendLine(" " + antivirus.GetInfo());
                }
            }
            catch (Exception ex)
            {
                Logger.Error(methodName, ex);
            }
        }

        private void GetEnvironmentInfo_AddLibraryInfo()
        {
            if (Cts != null && Cts.IsCancellationRequested)
                return;
            const string methodName = "FeedbackHelper.GetEnvironmentInfo_AddLibraryInfo";
            try
            {
                _sb!.AppendLine("Modules information:");
                // Lists the .dll, .exe and .dylib files next to the executing assembly, sorted by
                // path ignoring case. Each line shows the file name, its formatted version and its
                // length in bytes.
                string executingFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!;
                _sb.AppendLine($" Location: {executingFolder}");
                var files = new List<string>();
                files.AddRange(Directory.GetFiles(executingFolder, "*.dll"));
                files.AddRange(Directory.GetFiles(executingFolder, "*.exe"));
                files.AddRange(Directory.GetFiles(executingFolder, "*.dylib"));
                files.Sort((a, b) => string.Compare(a, b, StringComparison.OrdinalIgnoreCase));
                foreach (var file in files)
                {
                    var fileInfo = new FileInfo(file);
                    if (fileInfo.Exists)
                        _sb.AppendLine($" {fileInfo.Name} {Utils.FormatAssemblyVersion(FileVersionInfo.GetVersionInfo(file))} ({fileInfo.Length})");
                }

                _sb.AppendLine();
                _sb.AppendLine("Loaded native modules:");
                // Loaded modules are ordered by full file name; a module whose file no longer
                // exists on disk is listed as "not found" instead of with a version.
                var proceccModules = System.Diagnostics.Process.GetCurrentProcess().Modules.Cast<ProcessModule>().OrderBy(pm => pm.FileName);
                foreach (var pm in proceccModules)
                {
                    if (File.Exists(pm.FileName))
                        _sb.AppendLine($" {pm.FileName} {Utils.FormatAssemblyVersion(pm.FileVersionInfo)}");
                    else
                        _sb.AppendLine($" {pm.FileName} not found");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(methodName, ex);
            }
        }

        /// <summary>
        /// Points at install.log beside the executing assembly without checking that the file
        /// exists; ZipAttachedFiles leaves it out if missing. Subclasses can override this to
        /// supply another log, and on error it logs and returns null, which the zipping code skips.
        /// </summary>
        protected virtual AttachedFile? GetInstallLogFile()
        {
            try
            {
                return new AttachedFile(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)!, "install.log"), null, false);
            }
            catch (Exception ex)
            {
                Logger.Error($"{ClsName}.GetInstallLogFile", ex);
                return null;
            }
        }
    }
}

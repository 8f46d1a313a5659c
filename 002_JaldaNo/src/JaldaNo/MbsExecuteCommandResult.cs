namespace JaldaNo
{
    using System;
    using System.Reflection;
    using Newtonsoft.Json;
    using GalroLio.Common;

    /// <summary>
    /// Reply for ExecuteCommand; a ResultCode of 0 means success and 1 means failure with
    /// ErrorMessage.
    /// </summary>
    [Serializable]
    [Obfuscation]
    public class MbsExecuteCommandResult
    {
        public int ResultCode;
        public string ErrorMessage = string.Empty;

        public static MbsExecuteCommandResult Success()
        {
            return new MbsExecuteCommandResult();
        }

        public static MbsExecuteCommandResult Failure(string errorMessage)
        {
            return new MbsExecuteCommandResult()
            {
                ResultCode = 1,
                ErrorMessage = errorMessage
            };
        }

        public static MbsExecuteCommandResult InternalFailure()
        {
            return MbsExecuteCommandResult.Failure("Internal error");
        }

        public static MbsExecuteCommandResult InvalidRequestId()
        {
            return MbsExecuteCommandResult.Failure("Invalid request ID");
        }

        public static MbsExecuteCommandResult NotSupportedForBootRestoreMode()
        {
            return MbsExecuteCommandResult.Failure("Command not supported for boot restore mode");
        }

        public static MbsExecuteCommandResult FromAppInstallerResult(AppInstallerResult installerResult)
        {
            if (installerResult.Success)
            {
                return MbsExecuteCommandResult.Success();
            }

            // A non-zero exit code is reported together with the installer's message on one line;
            // for example exit code 3 with "Disk full.\r\nAbort" gives "Installation process
            // completed with exit code 3. Disk full. Abort".
            if (installerResult.ExitCode != 0)
            {
                string errorMessage = null;

                if (!string.IsNullOrEmpty(installerResult.ErrorMessage))
                {
                    // Replacing ".." removes the doubled period left where a line that ended in
                    // "." is followed by ". ".
                    errorMessage = installerResult.ErrorMessage.ReplaceLineEndings(". ").Replace("..", ".");
                }

                return MbsExecuteCommandResult.Failure(
                    $"Installation process completed with exit code {installerResult.ExitCode}{(string.IsNullOrEmpty(errorMessage) ? string.Empty : ". " + errorMessage)}");
            }

            // A failure with an exit code of 0 is reported by ErrorCode instead.
            return MbsExecuteCommandResult.Failure($"Installation failed, error {installerResult.ErrorCode}");
        }

        public static MbsExecuteCommandResult FromAsyncCommandResult(MbsAsyncCommandResult asyncCommandResult)
        {
            return MbsExecuteCommandResult.Success();
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}

/*
 * Names the Socket.IO events and JSON keys of the management backend protocol used by SioMbs: the
 * register, ping and invoke events, the keys read from and written to invoke messages, and the
 * command names carried by ExecuteCommand.
 */
namespace JaldaNo
{

    public class SioMbsCommands
    {
        #region Rm client <-> Server commands

        public const string RmMbsRegister = "register";
        public const string RmMbsPing = "rm-ping";
        /// <summary>
        /// Response events are the request name plus ":response", giving "rm-ping:response" and
        /// "rm-invoke:response".
        /// </summary>
        public const string RmMbsPong = RmMbsPing + ":response";
        /// <summary>
        /// These three ping keys are static fields, not constants; OnPing writes them into the pong
        /// object.
        /// </summary>
        public static string RmMbsPongTime = "pong_time";
        public static string RmMbsSessionId = "session_id";
        public static string RmMbsUpTime = "uptime";

        public const string RmInvokeRequest = "rm-invoke";
        public const string RmInvokeResponse = RmInvokeRequest + ":response";

        public const string RmInvokeMethod = "method";
        public const string RmInvokeMethodExecuteCommand = "ExecuteCommand";
        public const string RmInvokeMethodSendLog = "SendDiagnosticLog";
        public const string RmInvokeMethodRegenerateHid = "RegenerateClientHID";

        public const string RmInvokeArgs = "args";
        public const string RmInvokeArgCommandName = "commandName";
        public const string RmInvokeArgProfile = "profile";
        public const string RmInvokeArgMessage = "message";
        public const string RmInvokeArgArguments = "arguments";
        public const string RmInvokeCallId = "callId";
        public const string RmInvokeChannel = "channel";
        public const string RmInvokeResult = "result";
        public const string RmInvokeError = "error";

        #endregion

        #region Command names

        /// <summary>
        /// Values of the commandName argument matched by the second switch of the invoke handler.
        /// </summary>
        public const string RmAccessRequest = "RaRequest";
        public const string RmInstallApp = "InstallApp";
        public const string RmForceUpdate = "ForceUpdate";
        public const string RmUninstall = "Uninstall";
        public const string RmEditAccount = "EditAccount";
        public const string RmUpdateConfig = "UpdateConfig";
        public const string RmGetAsyncResult = "GetAsyncResult";

        #endregion
    }
}

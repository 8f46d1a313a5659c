namespace Abstractions
{
    /// <summary>
    /// Event, key and command names used on the wire; the service class uses matching string
    /// literals, so the two must change together.
    /// </summary>
    public class WireNames
    {
        public const string RegisterEvent = "register";

        public const string RmPingEvent = "rm-ping";
        public const string RmPingResponseEvent = "rm-ping:response";

        public const string RmInvokeEvent = "rm-invoke";
        public const string RmInvokeResponseEvent = "rm-invoke:response";

        public const string MethodKey = "method";
        public const string ArgsKey = "args";
        public const string CommandNameKey = "commandName";
        public const string ProfileKey = "profile";
        public const string MessageKey = "message";
        public const string ArgumentsKey = "arguments";
        public const string CallIdKey = "callId";
        public const string ChannelKey = "channel";
        public const string ResultKey = "result";
        public const string ErrorKey = "error";

        // command names
        public const string RaRequestName = "RaRequest";
        public const string InstallAppName = "InstallApp";
        public const string ForceUpdateName = "ForceUpdate";
        public const string UninstallName = "Uninstall";
        public const string EditAccountName = "EditAccount";
        public const string UpdateConfigName = "UpdateConfig";
        public const string GetAsyncResultName = "GetAsyncResult";

        // methods
        public const string ExecuteCommandName = "ExecuteCommand";
        public const string SendDiagnosticLogName = "SendDiagnosticLog";
        public const string RegenerateClientHidName = "RegenerateClientHID";

        public WireNames()
        {
        }

        /// <summary>
        /// Fields that OnPing adds to the echoed ping object.
        /// </summary>
        public static string PongTimeKey = "pong_time";
        public static string SessionIdKey = "session_id";
        public static string UptimeKey = "uptime";
    }
}

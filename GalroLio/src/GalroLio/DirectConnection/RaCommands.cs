namespace GalroLio.DirectConnection
{
    /// <summary>
    /// Command names of the local channels that both sides use.
    /// </summary>
    public static class RaCommands
    {
        /// <summary>
        /// Sent by the service to the app.
        /// </summary>
        public static class Cmd
        {
            public const string LockMacOsSession = "LockMacOsSession";
        }

        /// <summary>
        /// The commands that the service's srv-s channel (RaServer) takes from the app.
        /// </summary>
        public static class Srv
        {
            public const string Start = "IN-START";
            public const string Attach = "IN-ATTACH";
            public const string GetSelectedWindow = "IN-GET-SEL-WND";
            public const string SetSelectedWindow = "IN-SET-SEL-WND";
            public const string SendChatText = "IN-CHT-TXT";
            public const string SendChatTypeNotification = "IN-CHT-T-NTF";
            public const string GetScreenConfig = "IN-GET-SCR-CFG";
            public const string SetScreenConfig = "IN-SET-SCR-CFG";
            public const string GenerateInvitation = "IN-GEN-INV";
            public const string RevertInvitation = "IN-RVRT-INV";
            public const string ResolveInvitation = "IN-RSLV-INV";
            public const string DeleteInvitation = "IN-DEL-INV";
            public const string ResetPassword = "IN-RST-PWD";
            public const string SendFileTransferSendRequest = "IN-FT-SEND-REQ";
            public const string ToggleSessionRecording = "IN-TGL-REC";
            public const string IsSessionRecordingInProgress = "IN-REC-IN-PROG";
            public const string SendInvitationRefusal = "IN-INV-RFSL";
            public const string DisconnectAllClients = "IN-DISC-ALL";
            public const string DisconnectClient = "IN-DISC-CL";
            public const string ToggleClientControlEnabled = "IN-TGL-CL-CTRL";
            public const string SendClientAudioParameters = "IN-CL-AUDIO-P";
            public const string SendSwitchRolesGeneralRequest = "IN-SW-ROLES-REQ";
            public const string SendSwitchRolesGeneralResponse = "IN-SW-ROLES-RESP";
            public const string GetServerState = "IN-GET-SRV-STATE";
            public const string GetServerIdentity = "IN-GET-SRV-ID";
            public const string GetActiveIncomingConnectionsCount = "IN-GET-CONN-CNT";
            public const string GetActiveIncomingConnections = "IN-GET-CONN-LST";
            public const string SendConnectionRating = "IN-CONN-RATING";
            public const string SetEncryptionRequired = "IN-SET-ENC-REQ";
            public const string GetSaRsaPubKey = "IN-GET-SA-RSA-PK";
            public const string FileTransferCancel = "IN-FT-CANCEL";
        }
    }
}

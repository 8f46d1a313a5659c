namespace GalroLio.Wpf.Properties
{
    // Class is generated automatically
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    global::System.Resources.ResourceManager temp = 
                        new global::System.Resources.ResourceManager("GalroLio.Wpf.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        public static string AddressBookFileDialog_Filter {
            get {
                return ResourceManager.GetString("AddressBookFileDialog_Filter", resourceCulture);
            }
        }

        public static string btn2FaAltCodes_Text {
            get {
                return ResourceManager.GetString("btn2FaAltCodes_Text", resourceCulture);
            }
        }

        public static string btnActivateLicense_Text {
            get {
                return ResourceManager.GetString("btnActivateLicense_Text", resourceCulture);
            }
        }

        public static string btnAddNewItemToAddressBook_Text {
            get {
                return ResourceManager.GetString("btnAddNewItemToAddressBook_Text", resourceCulture);
            }
        }

        public static string btnAllChannelInfo_Text {
            get {
                return ResourceManager.GetString("btnAllChannelInfo_Text", resourceCulture);
            }
        }

        public static string btnAllChannelInfo_Tooltip {
            get {
                return ResourceManager.GetString("btnAllChannelInfo_Tooltip", resourceCulture);
            }
        }

        public static string btnAllow_Text {
            get {
                return ResourceManager.GetString("btnAllow_Text", resourceCulture);
            }
        }

        public static string btnApply_Text {
            get {
                return ResourceManager.GetString("btnApply_Text", resourceCulture);
            }
        }

        public static string btnAuthorize_Text {
            get {
                return ResourceManager.GetString("btnAuthorize_Text", resourceCulture);
            }
        }

        public static string btnBuy_Text {
            get {
                return ResourceManager.GetString("btnBuy_Text", resourceCulture);
            }
        }

        public static string btnBuyOnline_Text {
            get {
                return ResourceManager.GetString("btnBuyOnline_Text", resourceCulture);
            }
        }

        public static string btnCancel_NoShortcut_Text {
            get {
                return ResourceManager.GetString("btnCancel_NoShortcut_Text", resourceCulture);
            }
        }

        public static string btnCancel_Text {
            get {
                return ResourceManager.GetString("btnCancel_Text", resourceCulture);
            }
        }

        public static string btnChangePassword_Text {
            get {
                return ResourceManager.GetString("btnChangePassword_Text", resourceCulture);
            }
        }

        public static string btnChat_ToolTipText {
            get {
                return ResourceManager.GetString("btnChat_ToolTipText", resourceCulture);
            }
        }

        public static string btnClose_Text {
            get {
                return ResourceManager.GetString("btnClose_Text", resourceCulture);
            }
        }

        public static string btnCmd_Text {
            get {
                return ResourceManager.GetString("btnCmd_Text", resourceCulture);
            }
        }

        public static string btnCommandLineHistory_Tooltip {
            get {
                return ResourceManager.GetString("btnCommandLineHistory_Tooltip", resourceCulture);
            }
        }

        public static string btnConfirm_Text {
            get {
                return ResourceManager.GetString("btnConfirm_Text", resourceCulture);
            }
        }

        public static string btnConnect_Text {
            get {
                return ResourceManager.GetString("btnConnect_Text", resourceCulture);
            }
        }

        public static string btnConnectLow_Text {
            get {
                return ResourceManager.GetString("btnConnectLow_Text", resourceCulture);
            }
        }

        public static string btnConnectRemoteDesktop_Text {
            get {
                return ResourceManager.GetString("btnConnectRemoteDesktop_Text", resourceCulture);
            }
        }

        public static string btnConnectWithLogonCredentials_Text {
            get {
                return ResourceManager.GetString("btnConnectWithLogonCredentials_Text", resourceCulture);
            }
        }

        public static string btnCopyPublicKeyToClipboard_Tooltip {
            get {
                return ResourceManager.GetString("btnCopyPublicKeyToClipboard_Tooltip", resourceCulture);
            }
        }

        public static string btnCreateNewFolder_ToolTip {
            get {
                return ResourceManager.GetString("btnCreateNewFolder_ToolTip", resourceCulture);
            }
        }

        public static string btnDecline_Text {
            get {
                return ResourceManager.GetString("btnDecline_Text", resourceCulture);
            }
        }

        public static string btnDelete_Text {
            get {
                return ResourceManager.GetString("btnDelete_Text", resourceCulture);
            }
        }

        public static string btnDeleteSelection_ToolTip {
            get {
                return ResourceManager.GetString("btnDeleteSelection_ToolTip", resourceCulture);
            }
        }

        public static string btnDisconnectNow_Text {
            get {
                return ResourceManager.GetString("btnDisconnectNow_Text", resourceCulture);
            }
        }

        public static string btnEdit_Text {
            get {
                return ResourceManager.GetString("btnEdit_Text", resourceCulture);
            }
        }

        public static string btnEnable_Text {
            get {
                return ResourceManager.GetString("btnEnable_Text", resourceCulture);
            }
        }

        public static string btnExit_Text {
            get {
                return ResourceManager.GetString("btnExit_Text", resourceCulture);
            }
        }

        public static string btnExportConfig_Tooltip {
            get {
                return ResourceManager.GetString("btnExportConfig_Tooltip", resourceCulture);
            }
        }

        public static string btnGenerate_Text {
            get {
                return ResourceManager.GetString("btnGenerate_Text", resourceCulture);
            }
        }

        public static string btnGenerateLink_Text {
            get {
                return ResourceManager.GetString("btnGenerateLink_Text", resourceCulture);
            }
        }

        public static string btnGetInvitationLinkToolTip_Text {
            get {
                return ResourceManager.GetString("btnGetInvitationLinkToolTip_Text", resourceCulture);
            }
        }

        public static string btnImageQuality_Tooltip {
            get {
                return ResourceManager.GetString("btnImageQuality_Tooltip", resourceCulture);
            }
        }

        public static string btnImportConfig_Tooltip {
            get {
                return ResourceManager.GetString("btnImportConfig_Tooltip", resourceCulture);
            }
        }

        public static string btnInstallNewVersion_Text {
            get {
                return ResourceManager.GetString("btnInstallNewVersion_Text", resourceCulture);
            }
        }

        public static string btnJoin_Text {
            get {
                return ResourceManager.GetString("btnJoin_Text", resourceCulture);
            }
        }

        public static string btnJoinSession_Text {
            get {
                return ResourceManager.GetString("btnJoinSession_Text", resourceCulture);
            }
        }

        public static string btnMainMenuToolTip_Text {
            get {
                return ResourceManager.GetString("btnMainMenuToolTip_Text", resourceCulture);
            }
        }

        public static string btnManageIncomingConnections_Tooltip {
            get {
                return ResourceManager.GetString("btnManageIncomingConnections_Tooltip", resourceCulture);
            }
        }

        public static string btnMinimizeWindow_ToolTipText {
            get {
                return ResourceManager.GetString("btnMinimizeWindow_ToolTipText", resourceCulture);
            }
        }

        public static string btnMoveVideoFileBackward_ToolTipText {
            get {
                return ResourceManager.GetString("btnMoveVideoFileBackward_ToolTipText", resourceCulture);
            }
        }

        public static string btnMoveVideoFileForward_ToolTipText {
            get {
                return ResourceManager.GetString("btnMoveVideoFileForward_ToolTipText", resourceCulture);
            }
        }

        public static string btnMsAuthorize_Tooltip {
            get {
                return ResourceManager.GetString("btnMsAuthorize_Tooltip", resourceCulture);
            }
        }

        public static string btnNext_Text {
            get {
                return ResourceManager.GetString("btnNext_Text", resourceCulture);
            }
        }

        public static string btnNo_Text {
            get {
                return ResourceManager.GetString("btnNo_Text", resourceCulture);
            }
        }

        public static string btnOk_NoShortcut_Text {
            get {
                return ResourceManager.GetString("btnOk_NoShortcut_Text", resourceCulture);
            }
        }

        public static string btnOk_Text {
            get {
                return ResourceManager.GetString("btnOk_Text", resourceCulture);
            }
        }

        public static string btnOpenInFolder {
            get {
                return ResourceManager.GetString("btnOpenInFolder", resourceCulture);
            }
        }

        public static string btnOpenInFolder_Text {
            get {
                return ResourceManager.GetString("btnOpenInFolder_Text", resourceCulture);
            }
        }

        public static string btnPaste_Text {
            get {
                return ResourceManager.GetString("btnPaste_Text", resourceCulture);
            }
        }

        public static string btnPastePublicKeyFromClipboard_Text {
            get {
                return ResourceManager.GetString("btnPastePublicKeyFromClipboard_Text", resourceCulture);
            }
        }

        public static string btnPauseVideoFile_ToolTipText {
            get {
                return ResourceManager.GetString("btnPauseVideoFile_ToolTipText", resourceCulture);
            }
        }

        public static string btnPinToolTip_Text {
            get {
                return ResourceManager.GetString("btnPinToolTip_Text", resourceCulture);
            }
        }

        public static string btnPlayVideoFile_ToolTipText {
            get {
                return ResourceManager.GetString("btnPlayVideoFile_ToolTipText", resourceCulture);
            }
        }

        public static string btnPowerShell_Text {
            get {
                return ResourceManager.GetString("btnPowerShell_Text", resourceCulture);
            }
        }

        public static string btnReadAddressBook_Text {
            get {
                return ResourceManager.GetString("btnReadAddressBook_Text", resourceCulture);
            }
        }

        public static string btnReadPublicKeyFromFile_Text {
            get {
                return ResourceManager.GetString("btnReadPublicKeyFromFile_Text", resourceCulture);
            }
        }

        public static string btnRegenerate_Text {
            get {
                return ResourceManager.GetString("btnRegenerate_Text", resourceCulture);
            }
        }

        public static string btnRegenerateCustomPassword_Text {
            get {
                return ResourceManager.GetString("btnRegenerateCustomPassword_Text", resourceCulture);
            }
        }

        public static string btnRegenerateCustomPasswordTooltip_Text {
            get {
                return ResourceManager.GetString("btnRegenerateCustomPasswordTooltip_Text", resourceCulture);
            }
        }

        public static string btnRegenerateKey_Text {
            get {
                return ResourceManager.GetString("btnRegenerateKey_Text", resourceCulture);
            }
        }

        public static string btnRegeneratePublicKey_Tooltip {
            get {
                return ResourceManager.GetString("btnRegeneratePublicKey_Tooltip", resourceCulture);
            }
        }

        public static string btnRemotePrint_ToolTip {
            get {
                return ResourceManager.GetString("btnRemotePrint_ToolTip", resourceCulture);
            }
        }

        public static string btnRemoveFromTheRecentList_ToolTip_Text {
            get {
                return ResourceManager.GetString("btnRemoveFromTheRecentList_ToolTip_Text", resourceCulture);
            }
        }

        public static string btnReset2Fa_Text {
            get {
                return ResourceManager.GetString("btnReset2Fa_Text", resourceCulture);
            }
        }

        public static string btnResetPin_ToolTip {
            get {
                return ResourceManager.GetString("btnResetPin_ToolTip", resourceCulture);
            }
        }

        public static string btnResetScreenResolutions_Text {
            get {
                return ResourceManager.GetString("btnResetScreenResolutions_Text", resourceCulture);
            }
        }

        public static string btnSaveAddressBook_Text {
            get {
                return ResourceManager.GetString("btnSaveAddressBook_Text", resourceCulture);
            }
        }

        public static string btnSaveChatToFile_Text {
            get {
                return ResourceManager.GetString("btnSaveChatToFile_Text", resourceCulture);
            }
        }

        public static string btnSaveDiagnosticLogs_Text {
            get {
                return ResourceManager.GetString("btnSaveDiagnosticLogs_Text", resourceCulture);
            }
        }

        public static string btnSavePublicKeyToFile_Text {
            get {
                return ResourceManager.GetString("btnSavePublicKeyToFile_Text", resourceCulture);
            }
        }

        public static string btnSavePublicKeyToFile_Tooltip {
            get {
                return ResourceManager.GetString("btnSavePublicKeyToFile_Tooltip", resourceCulture);
            }
        }

        public static string btnSaveToFile_Text {
            get {
                return ResourceManager.GetString("btnSaveToFile_Text", resourceCulture);
            }
        }

        public static string btnSelectActiveMonitor_ToolTipText {
            get {
                return ResourceManager.GetString("btnSelectActiveMonitor_ToolTipText", resourceCulture);
            }
        }

        public static string btnSelectVideoFile_ToolTipText {
            get {
                return ResourceManager.GetString("btnSelectVideoFile_ToolTipText", resourceCulture);
            }
        }

        public static string btnSendCommandLineCancelCommand_Tooltip {
            get {
                return ResourceManager.GetString("btnSendCommandLineCancelCommand_Tooltip", resourceCulture);
            }
        }

        public static string btnSendCommandLineCommand_Tooltip {
            get {
                return ResourceManager.GetString("btnSendCommandLineCommand_Tooltip", resourceCulture);
            }
        }

        public static string btnSendToSupport_Text {
            get {
                return ResourceManager.GetString("btnSendToSupport_Text", resourceCulture);
            }
        }

        public static string btnSet2Fa_Text {
            get {
                return ResourceManager.GetString("btnSet2Fa_Text", resourceCulture);
            }
        }

        public static string btnSetPassword_Text {
            get {
                return ResourceManager.GetString("btnSetPassword_Text", resourceCulture);
            }
        }

        public static string btnStartFreeware_Text {
            get {
                return ResourceManager.GetString("btnStartFreeware_Text", resourceCulture);
            }
        }

        public static string btnStartTrial_Text {
            get {
                return ResourceManager.GetString("btnStartTrial_Text", resourceCulture);
            }
        }

        public static string btnStayConnected_Text {
            get {
                return ResourceManager.GetString("btnStayConnected_Text", resourceCulture);
            }
        }

        public static string btnUnblockConnections_Text {
            get {
                return ResourceManager.GetString("btnUnblockConnections_Text", resourceCulture);
            }
        }

        public static string btnVideoFileVolume_ToolTipText {
            get {
                return ResourceManager.GetString("btnVideoFileVolume_ToolTipText", resourceCulture);
            }
        }

        public static string btnVolumeToolTip_Text {
            get {
                return ResourceManager.GetString("btnVolumeToolTip_Text", resourceCulture);
            }
        }

        public static string btnYes_Text {
            get {
                return ResourceManager.GetString("btnYes_Text", resourceCulture);
            }
        }

        public static string CheckForUpdateDialog_Title {
            get {
                return ResourceManager.GetString("CheckForUpdateDialog_Title", resourceCulture);
            }
        }

        public static string chk2Fa_Text {
            get {
                return ResourceManager.GetString("chk2Fa_Text", resourceCulture);
            }
        }

        public static string chkAcousticEchoCancellation_Text {
            get {
                return ResourceManager.GetString("chkAcousticEchoCancellation_Text", resourceCulture);
            }
        }

        public static string chkAcousticEchoCancellation_Tooltip {
            get {
                return ResourceManager.GetString("chkAcousticEchoCancellation_Tooltip", resourceCulture);
            }
        }

        public static string chkAllowDcLanChannels_Text {
            get {
                return ResourceManager.GetString("chkAllowDcLanChannels_Text", resourceCulture);
            }
        }

        public static string chkAllowDcNatDeviceChannel_Text {
            get {
                return ResourceManager.GetString("chkAllowDcNatDeviceChannel_Text", resourceCulture);
            }
        }

        public static string chkAutoAdjustBitmapSize_Text {
            get {
                return ResourceManager.GetString("chkAutoAdjustBitmapSize_Text", resourceCulture);
            }
        }

        public static string chkAutoStart_Text {
            get {
                return ResourceManager.GetString("chkAutoStart_Text", resourceCulture);
            }
        }

        public static string chkAutoStartRecorderOnClient_Text {
            get {
                return ResourceManager.GetString("chkAutoStartRecorderOnClient_Text", resourceCulture);
            }
        }

        public static string chkAutoStartRecorderOnServer_Text {
            get {
                return ResourceManager.GetString("chkAutoStartRecorderOnServer_Text", resourceCulture);
            }
        }

        public static string chkAutoUpdate_Text {
            get {
                return ResourceManager.GetString("chkAutoUpdate_Text", resourceCulture);
            }
        }

        public static string chkClientWindowSysCloseWarn_Text {
            get {
                return ResourceManager.GetString("chkClientWindowSysCloseWarn_Text", resourceCulture);
            }
        }

        public static string chkCloseToSysTray_Text {
            get {
                return ResourceManager.GetString("chkCloseToSysTray_Text", resourceCulture);
            }
        }

        public static string chkConfigPasswordEnabled_Text {
            get {
                return ResourceManager.GetString("chkConfigPasswordEnabled_Text", resourceCulture);
            }
        }

        public static string chkConfigPasswordEnabledTooltip_Text {
            get {
                return ResourceManager.GetString("chkConfigPasswordEnabledTooltip_Text", resourceCulture);
            }
        }

        public static string chkCustomPasswordActsAsPin_Text {
            get {
                return ResourceManager.GetString("chkCustomPasswordActsAsPin_Text", resourceCulture);
            }
        }

        public static string chkCustomPasswordsEnabled_Text {
            get {
                return ResourceManager.GetString("chkCustomPasswordsEnabled_Text", resourceCulture);
            }
        }

        public static string chkCustomPasswordsEnabledTooltip_Text {
            get {
                return ResourceManager.GetString("chkCustomPasswordsEnabledTooltip_Text", resourceCulture);
            }
        }

        public static string chkDisconnectIfInactive_Text {
            get {
                return ResourceManager.GetString("chkDisconnectIfInactive_Text", resourceCulture);
            }
        }

        public static string chkEncryptIncomingConnectionsTraffic_Text {
            get {
                return ResourceManager.GetString("chkEncryptIncomingConnectionsTraffic_Text", resourceCulture);
            }
        }

        public static string chkHideUserName_Text {
            get {
                return ResourceManager.GetString("chkHideUserName_Text", resourceCulture);
            }
        }

        public static string chkIsEncryptionRequired_Text {
            get {
                return ResourceManager.GetString("chkIsEncryptionRequired_Text", resourceCulture);
            }
        }

        public static string chkIsRemoteEncryptionRequired_Text {
            get {
                return ResourceManager.GetString("chkIsRemoteEncryptionRequired_Text", resourceCulture);
            }
        }

        public static string chkMinimizeToSysTray_Text {
            get {
                return ResourceManager.GetString("chkMinimizeToSysTray_Text", resourceCulture);
            }
        }

        public static string chkPreferWebRtcRecorder_Text {
            get {
                return ResourceManager.GetString("chkPreferWebRtcRecorder_Text", resourceCulture);
            }
        }

        public static string chkPreventIncomingConnection_Text {
            get {
                return ResourceManager.GetString("chkPreventIncomingConnection_Text", resourceCulture);
            }
        }

        public static string chkPromptForInConnection_Text {
            get {
                return ResourceManager.GetString("chkPromptForInConnection_Text", resourceCulture);
            }
        }

        public static string chkProxyServerUseBasicAuth_Text {
            get {
                return ResourceManager.GetString("chkProxyServerUseBasicAuth_Text", resourceCulture);
            }
        }

        public static string chkResetComputerId_Text {
            get {
                return ResourceManager.GetString("chkResetComputerId_Text", resourceCulture);
            }
        }

        public static string chkResetPin_Text {
            get {
                return ResourceManager.GetString("chkResetPin_Text", resourceCulture);
            }
        }

        public static string chkSaveChat_Text {
            get {
                return ResourceManager.GetString("chkSaveChat_Text", resourceCulture);
            }
        }

        public static string chkShutdownIfInactive_Text {
            get {
                return ResourceManager.GetString("chkShutdownIfInactive_Text", resourceCulture);
            }
        }

        public static string chkStartMinimized_Text {
            get {
                return ResourceManager.GetString("chkStartMinimized_Text", resourceCulture);
            }
        }

        public static string CongifMigrationFileDialog_Filter {
            get {
                return ResourceManager.GetString("CongifMigrationFileDialog_Filter", resourceCulture);
            }
        }

        public static string dlgAdjustImageQuality_Title {
            get {
                return ResourceManager.GetString("dlgAdjustImageQuality_Title", resourceCulture);
            }
        }

        public static string EnterPasswordDialog_Title {
            get {
                return ResourceManager.GetString("EnterPasswordDialog_Title", resourceCulture);
            }
        }

        public static string IncomingConnectionDialog_Title {
            get {
                return ResourceManager.GetString("IncomingConnectionDialog_Title", resourceCulture);
            }
        }

        public static string InvitationLinkDialog_Title {
            get {
                return ResourceManager.GetString("InvitationLinkDialog_Title", resourceCulture);
            }
        }

        public static string lblApplyRkcMode_Text {
            get {
                return ResourceManager.GetString("lblApplyRkcMode_Text", resourceCulture);
            }
        }

        public static string lblBuild_Text {
            get {
                return ResourceManager.GetString("lblBuild_Text", resourceCulture);
            }
        }

        public static string lblColorDepth_Text {
            get {
                return ResourceManager.GetString("lblColorDepth_Text", resourceCulture);
            }
        }

        public static string lblCompany_Text {
            get {
                return ResourceManager.GetString("lblCompany_Text", resourceCulture);
            }
        }

        public static string lblDcLanListeningPort_Text {
            get {
                return ResourceManager.GetString("lblDcLanListeningPort_Text", resourceCulture);
            }
        }

        public static string lblDefaultAccessLevel_Text {
            get {
                return ResourceManager.GetString("lblDefaultAccessLevel_Text", resourceCulture);
            }
        }

        public static string lblDefaultInvitationLink_Text {
            get {
                return ResourceManager.GetString("lblDefaultInvitationLink_Text", resourceCulture);
            }
        }

        public static string lblDefaultSoundOption_Text {
            get {
                return ResourceManager.GetString("lblDefaultSoundOption_Text", resourceCulture);
            }
        }

        public static string lblDisplayComputerName_Text {
            get {
                return ResourceManager.GetString("lblDisplayComputerName_Text", resourceCulture);
            }
        }

        public static string lblEmail_Text {
            get {
                return ResourceManager.GetString("lblEmail_Text", resourceCulture);
            }
        }

        public static string lblEmail_Text2 {
            get {
                return ResourceManager.GetString("lblEmail_Text2", resourceCulture);
            }
        }

        public static string lblEmailRequired_Text {
            get {
                return ResourceManager.GetString("lblEmailRequired_Text", resourceCulture);
            }
        }

        public static string lblFrameRate_Text {
            get {
                return ResourceManager.GetString("lblFrameRate_Text", resourceCulture);
            }
        }

        public static string lblFrameRate_Tooltip {
            get {
                return ResourceManager.GetString("lblFrameRate_Tooltip", resourceCulture);
            }
        }

        public static string lblImageSize_Text {
            get {
                return ResourceManager.GetString("lblImageSize_Text", resourceCulture);
            }
        }

        public static string lblInvitationId_Text {
            get {
                return ResourceManager.GetString("lblInvitationId_Text", resourceCulture);
            }
        }

        public static string lblInvitationLink_Text {
            get {
                return ResourceManager.GetString("lblInvitationLink_Text", resourceCulture);
            }
        }

        public static string lblInvitationLinkLifetime_Text {
            get {
                return ResourceManager.GetString("lblInvitationLinkLifetime_Text", resourceCulture);
            }
        }

        public static string lblJoinSessionMode_Text {
            get {
                return ResourceManager.GetString("lblJoinSessionMode_Text", resourceCulture);
            }
        }

        public static string lblLevel_Text {
            get {
                return ResourceManager.GetString("lblLevel_Text", resourceCulture);
            }
        }

        public static string lblLicensedTo_Text {
            get {
                return ResourceManager.GetString("lblLicensedTo_Text", resourceCulture);
            }
        }

        public static string lblLicenseKey_Text {
            get {
                return ResourceManager.GetString("lblLicenseKey_Text", resourceCulture);
            }
        }

        public static string lblLicenseKey2_Text {
            get {
                return ResourceManager.GetString("lblLicenseKey2_Text", resourceCulture);
            }
        }

        public static string lblLocation_Text {
            get {
                return ResourceManager.GetString("lblLocation_Text", resourceCulture);
            }
        }

        public static string lblLogging_Text {
            get {
                return ResourceManager.GetString("lblLogging_Text", resourceCulture);
            }
        }

        public static string lblLogin_Text {
            get {
                return ResourceManager.GetString("lblLogin_Text", resourceCulture);
            }
        }

        public static string lblMsAuthorizePreface_Text {
            get {
                return ResourceManager.GetString("lblMsAuthorizePreface_Text", resourceCulture);
            }
        }

        public static string lblNote_Text {
            get {
                return ResourceManager.GetString("lblNote_Text", resourceCulture);
            }
        }

        public static string lblOwnerCompany_Text {
            get {
                return ResourceManager.GetString("lblOwnerCompany_Text", resourceCulture);
            }
        }

        public static string lblPassword_Text {
            get {
                return ResourceManager.GetString("lblPassword_Text", resourceCulture);
            }
        }

        public static string lblPreventInConnection_Text {
            get {
                return ResourceManager.GetString("lblPreventInConnection_Text", resourceCulture);
            }
        }

        public static string lblResetPIN_Text {
            get {
                return ResourceManager.GetString("lblResetPIN_Text", resourceCulture);
            }
        }

        public static string lblRestartRequired_Text {
            get {
                return ResourceManager.GetString("lblRestartRequired_Text", resourceCulture);
            }
        }

        public static string lblSelectControlLevel_Text {
            get {
                return ResourceManager.GetString("lblSelectControlLevel_Text", resourceCulture);
            }
        }

        public static string lblSessionRecording_Text {
            get {
                return ResourceManager.GetString("lblSessionRecording_Text", resourceCulture);
            }
        }

        public static string lblShareThePublicKey_Text {
            get {
                return ResourceManager.GetString("lblShareThePublicKey_Text", resourceCulture);
            }
        }

        public static string lblShutdownAppOnDisconnect_Text {
            get {
                return ResourceManager.GetString("lblShutdownAppOnDisconnect_Text", resourceCulture);
            }
        }

        public static string lblUserName_Text {
            get {
                return ResourceManager.GetString("lblUserName_Text", resourceCulture);
            }
        }

        public static string lnkConnectionWarning_LinkFirstPart {
            get {
                return ResourceManager.GetString("lnkConnectionWarning_LinkFirstPart", resourceCulture);
            }
        }

        public static string lnkConnectionWarning_LinkPart {
            get {
                return ResourceManager.GetString("lnkConnectionWarning_LinkPart", resourceCulture);
            }
        }

        public static string lnkConnectionWarning_LinkSecondPart {
            get {
                return ResourceManager.GetString("lnkConnectionWarning_LinkSecondPart", resourceCulture);
            }
        }

        public static string lnkEula_LinkFirstPart {
            get {
                return ResourceManager.GetString("lnkEula_LinkFirstPart", resourceCulture);
            }
        }

        public static string lnkEula_LinkPart {
            get {
                return ResourceManager.GetString("lnkEula_LinkPart", resourceCulture);
            }
        }

        public static string lnkEula_LinkSecondPart {
            get {
                return ResourceManager.GetString("lnkEula_LinkSecondPart", resourceCulture);
            }
        }

        public static string lnkGenerateInvitationLink_Text {
            get {
                return ResourceManager.GetString("lnkGenerateInvitationLink_Text", resourceCulture);
            }
        }

        public static string lnkHideAdvancedSecuritySettings_Text {
            get {
                return ResourceManager.GetString("lnkHideAdvancedSecuritySettings_Text", resourceCulture);
            }
        }

        public static string lnkHideAdvancedSettings_Text {
            get {
                return ResourceManager.GetString("lnkHideAdvancedSettings_Text", resourceCulture);
            }
        }

        public static string lnkHideRefusalMessage_Text {
            get {
                return ResourceManager.GetString("lnkHideRefusalMessage_Text", resourceCulture);
            }
        }

        public static string lnkMiscOptionsNotAvailable_LinkFirstPart {
            get {
                return ResourceManager.GetString("lnkMiscOptionsNotAvailable_LinkFirstPart", resourceCulture);
            }
        }

        public static string lnkMiscOptionsNotAvailable_LinkPart {
            get {
                return ResourceManager.GetString("lnkMiscOptionsNotAvailable_LinkPart", resourceCulture);
            }
        }

        public static string lnkMiscOptionsNotAvailable_LinkSecondPart {
            get {
                return ResourceManager.GetString("lnkMiscOptionsNotAvailable_LinkSecondPart", resourceCulture);
            }
        }

        public static string lnkShowAdvancedSecuritySettings_Text {
            get {
                return ResourceManager.GetString("lnkShowAdvancedSecuritySettings_Text", resourceCulture);
            }
        }

        public static string lnkShowAdvancedSettings_Text {
            get {
                return ResourceManager.GetString("lnkShowAdvancedSettings_Text", resourceCulture);
            }
        }

        public static string lnkShowRefusalMessage_Text {
            get {
                return ResourceManager.GetString("lnkShowRefusalMessage_Text", resourceCulture);
            }
        }

        public static string LoginAttemptsInfoDialog_Title {
            get {
                return ResourceManager.GetString("LoginAttemptsInfoDialog_Title", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon mainicon {
            get {
                object obj = ResourceManager.GetObject("mainicon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        public static string MeetingInvitationLinkDialog_Title {
            get {
                return ResourceManager.GetString("MeetingInvitationLinkDialog_Title", resourceCulture);
            }
        }

        public static string mnuAbout {
            get {
                return ResourceManager.GetString("mnuAbout", resourceCulture);
            }
        }

        public static string mnuActiveMonitorPrimary {
            get {
                return ResourceManager.GetString("mnuActiveMonitorPrimary", resourceCulture);
            }
        }

        public static string mnuActiveMonitorRegular {
            get {
                return ResourceManager.GetString("mnuActiveMonitorRegular", resourceCulture);
            }
        }

        public static string mnuAdjustUaDisconnectMode {
            get {
                return ResourceManager.GetString("mnuAdjustUaDisconnectMode", resourceCulture);
            }
        }

        public static string mnuBitmapQuality {
            get {
                return ResourceManager.GetString("mnuBitmapQuality", resourceCulture);
            }
        }

        public static string mnuBitmapSize {
            get {
                return ResourceManager.GetString("mnuBitmapSize", resourceCulture);
            }
        }

        public static string mnuChangeBackgroundColor {
            get {
                return ResourceManager.GetString("mnuChangeBackgroundColor", resourceCulture);
            }
        }

        public static string mnuChat {
            get {
                return ResourceManager.GetString("mnuChat", resourceCulture);
            }
        }

        public static string mnuCheckForUpdates {
            get {
                return ResourceManager.GetString("mnuCheckForUpdates", resourceCulture);
            }
        }

        public static string mnuCheckForUpdates_Header {
            get {
                return ResourceManager.GetString("mnuCheckForUpdates_Header", resourceCulture);
            }
        }

        public static string mnuClipboardSharingEnabled {
            get {
                return ResourceManager.GetString("mnuClipboardSharingEnabled", resourceCulture);
            }
        }

        public static string mnuConnectWithInvitationId_Header {
            get {
                return ResourceManager.GetString("mnuConnectWithInvitationId_Header", resourceCulture);
            }
        }

        public static string mnuCopyMeetingId {
            get {
                return ResourceManager.GetString("mnuCopyMeetingId", resourceCulture);
            }
        }

        public static string mnuCopyMeetingLink {
            get {
                return ResourceManager.GetString("mnuCopyMeetingLink", resourceCulture);
            }
        }

        public static string mnuCopyThisComputerIdAndPin {
            get {
                return ResourceManager.GetString("mnuCopyThisComputerIdAndPin", resourceCulture);
            }
        }

        public static string mnuDiagnostic {
            get {
                return ResourceManager.GetString("mnuDiagnostic", resourceCulture);
            }
        }

        public static string mnuDisableAero {
            get {
                return ResourceManager.GetString("mnuDisableAero", resourceCulture);
            }
        }

        public static string mnuDisableDesktopWallpaper {
            get {
                return ResourceManager.GetString("mnuDisableDesktopWallpaper", resourceCulture);
            }
        }

        public static string mnuDisconnect {
            get {
                return ResourceManager.GetString("mnuDisconnect", resourceCulture);
            }
        }

        public static string mnuDragDropFilesEnabled {
            get {
                return ResourceManager.GetString("mnuDragDropFilesEnabled", resourceCulture);
            }
        }

        public static string mnuDrawCursor {
            get {
                return ResourceManager.GetString("mnuDrawCursor", resourceCulture);
            }
        }

        public static string mnuExit {
            get {
                return ResourceManager.GetString("mnuExit", resourceCulture);
            }
        }

        public static string mnuFile {
            get {
                return ResourceManager.GetString("mnuFile", resourceCulture);
            }
        }

        public static string mnuFileTransfer {
            get {
                return ResourceManager.GetString("mnuFileTransfer", resourceCulture);
            }
        }

        public static string mnuForwardSoundOutClientSide {
            get {
                return ResourceManager.GetString("mnuForwardSoundOutClientSide", resourceCulture);
            }
        }

        public static string mnuForwardSoundOutServerSide {
            get {
                return ResourceManager.GetString("mnuForwardSoundOutServerSide", resourceCulture);
            }
        }

        public static string mnuFullControlOptions {
            get {
                return ResourceManager.GetString("mnuFullControlOptions", resourceCulture);
            }
        }

        public static string mnuGenerateInvitation_Header {
            get {
                return ResourceManager.GetString("mnuGenerateInvitation_Header", resourceCulture);
            }
        }

        public static string mnuGenerateInvitation_HeaderWODots {
            get {
                return ResourceManager.GetString("mnuGenerateInvitation_HeaderWODots", resourceCulture);
            }
        }

        public static string mnuHelp {
            get {
                return ResourceManager.GetString("mnuHelp", resourceCulture);
            }
        }

        public static string mnuImageQuality_Text {
            get {
                return ResourceManager.GetString("mnuImageQuality_Text", resourceCulture);
            }
        }

        public static string mnuJoinMeeting_Header {
            get {
                return ResourceManager.GetString("mnuJoinMeeting_Header", resourceCulture);
            }
        }

        public static string mnuManageConnections {
            get {
                return ResourceManager.GetString("mnuManageConnections", resourceCulture);
            }
        }

        public static string mnuManageLicense {
            get {
                return ResourceManager.GetString("mnuManageLicense", resourceCulture);
            }
        }

        public static string mnuManageOutgoingConnections {
            get {
                return ResourceManager.GetString("mnuManageOutgoingConnections", resourceCulture);
            }
        }

        public static string mnuMultipleMonitorsInOneWindow {
            get {
                return ResourceManager.GetString("mnuMultipleMonitorsInOneWindow", resourceCulture);
            }
        }

        public static string mnuMultipleMonitorsInSeparateWindows {
            get {
                return ResourceManager.GetString("mnuMultipleMonitorsInSeparateWindows", resourceCulture);
            }
        }

        public static string mnuMute {
            get {
                return ResourceManager.GetString("mnuMute", resourceCulture);
            }
        }

        public static string mnuOpenBackupLogsFolder {
            get {
                return ResourceManager.GetString("mnuOpenBackupLogsFolder", resourceCulture);
            }
        }

        public static string mnuOpenFolder {
            get {
                return ResourceManager.GetString("mnuOpenFolder", resourceCulture);
            }
        }

        public static string mnuOptions {
            get {
                return ResourceManager.GetString("mnuOptions", resourceCulture);
            }
        }

        public static string mnuPersonalize {
            get {
                return ResourceManager.GetString("mnuPersonalize", resourceCulture);
            }
        }

        public static string mnuReleaseLicense {
            get {
                return ResourceManager.GetString("mnuReleaseLicense", resourceCulture);
            }
        }

        public static string mnuRemoteBlackScreen {
            get {
                return ResourceManager.GetString("mnuRemoteBlackScreen", resourceCulture);
            }
        }

        public static string mnuResetPersonalization {
            get {
                return ResourceManager.GetString("mnuResetPersonalization", resourceCulture);
            }
        }

        public static string mnuRunVideoPlayer {
            get {
                return ResourceManager.GetString("mnuRunVideoPlayer", resourceCulture);
            }
        }

        public static string mnuScreenResolution {
            get {
                return ResourceManager.GetString("mnuScreenResolution", resourceCulture);
            }
        }

        public static string mnuScreenResolutionHeader {
            get {
                return ResourceManager.GetString("mnuScreenResolutionHeader", resourceCulture);
            }
        }

        public static string mnuSendClientControlRequest {
            get {
                return ResourceManager.GetString("mnuSendClientControlRequest", resourceCulture);
            }
        }

        public static string mnuSendCtrlAltDelCommand {
            get {
                return ResourceManager.GetString("mnuSendCtrlAltDelCommand", resourceCulture);
            }
        }

        public static string mnuSessionRecording {
            get {
                return ResourceManager.GetString("mnuSessionRecording", resourceCulture);
            }
        }

        public static string mnuShowConnectionInfo {
            get {
                return ResourceManager.GetString("mnuShowConnectionInfo", resourceCulture);
            }
        }

        public static string mnuStartSessionRecording {
            get {
                return ResourceManager.GetString("mnuStartSessionRecording", resourceCulture);
            }
        }

        public static string mnuStopSessionRecording {
            get {
                return ResourceManager.GetString("mnuStopSessionRecording", resourceCulture);
            }
        }

        public static string mnuSwitchRoles {
            get {
                return ResourceManager.GetString("mnuSwitchRoles", resourceCulture);
            }
        }

        public static string mnuToggleVdd {
            get {
                return ResourceManager.GetString("mnuToggleVdd", resourceCulture);
            }
        }

        public static string mnuTools {
            get {
                return ResourceManager.GetString("mnuTools", resourceCulture);
            }
        }

        public static string mnuUnmute {
            get {
                return ResourceManager.GetString("mnuUnmute", resourceCulture);
            }
        }

        public static string mnuViewOptions {
            get {
                return ResourceManager.GetString("mnuViewOptions", resourceCulture);
            }
        }

        public static string mnuWebsite {
            get {
                return ResourceManager.GetString("mnuWebsite", resourceCulture);
            }
        }

        public static string optConfigModeCustom_Text {
            get {
                return ResourceManager.GetString("optConfigModeCustom_Text", resourceCulture);
            }
        }

        public static string optConfigModeGraphics_Text {
            get {
                return ResourceManager.GetString("optConfigModeGraphics_Text", resourceCulture);
            }
        }

        public static string optConfigModeSpeed_Text {
            get {
                return ResourceManager.GetString("optConfigModeSpeed_Text", resourceCulture);
            }
        }

        public static string optConfigModeText_Text {
            get {
                return ResourceManager.GetString("optConfigModeText_Text", resourceCulture);
            }
        }

        public static string OptionsDialog_Title {
            get {
                return ResourceManager.GetString("OptionsDialog_Title", resourceCulture);
            }
        }

        public static string PasteOnRemoteComputer_Title {
            get {
                return ResourceManager.GetString("PasteOnRemoteComputer_Title", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap processAnimation {
            get {
                object obj = ResourceManager.GetObject("processAnimation", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static string rdbActivateFreeware_Text {
            get {
                return ResourceManager.GetString("rdbActivateFreeware_Text", resourceCulture);
            }
        }

        public static string rdbActivateTrail_Text {
            get {
                return ResourceManager.GetString("rdbActivateTrail_Text", resourceCulture);
            }
        }

        public static string rdbAllowControlYourComputer_Text {
            get {
                return ResourceManager.GetString("rdbAllowControlYourComputer_Text", resourceCulture);
            }
        }

        public static string rdbControlRemoteComputer_Text {
            get {
                return ResourceManager.GetString("rdbControlRemoteComputer_Text", resourceCulture);
            }
        }

        public static string rdbFullControl_Text {
            get {
                return ResourceManager.GetString("rdbFullControl_Text", resourceCulture);
            }
        }

        public static string rdbShareEntireScreen_Text {
            get {
                return ResourceManager.GetString("rdbShareEntireScreen_Text", resourceCulture);
            }
        }

        public static string rdbShareSpecificApplication_Text {
            get {
                return ResourceManager.GetString("rdbShareSpecificApplication_Text", resourceCulture);
            }
        }

        public static string rdbViewOnly_Text {
            get {
                return ResourceManager.GetString("rdbViewOnly_Text", resourceCulture);
            }
        }

        public static string ReadAddressBookFileDialog_Title {
            get {
                return ResourceManager.GetString("ReadAddressBookFileDialog_Title", resourceCulture);
            }
        }

        public static string ReadConfigMigrationFileDialog_Title {
            get {
                return ResourceManager.GetString("ReadConfigMigrationFileDialog_Title", resourceCulture);
            }
        }

        public static string SaveAddressBookFileDialog_Title {
            get {
                return ResourceManager.GetString("SaveAddressBookFileDialog_Title", resourceCulture);
            }
        }

        public static string SaveAltCodesFileDialog_Filter {
            get {
                return ResourceManager.GetString("SaveAltCodesFileDialog_Filter", resourceCulture);
            }
        }

        public static string SaveChatFileDialog_Filter {
            get {
                return ResourceManager.GetString("SaveChatFileDialog_Filter", resourceCulture);
            }
        }

        public static string SaveChatFileDialog_Title {
            get {
                return ResourceManager.GetString("SaveChatFileDialog_Title", resourceCulture);
            }
        }

        public static string SaveConfigMigrationFileDialog_Title {
            get {
                return ResourceManager.GetString("SaveConfigMigrationFileDialog_Title", resourceCulture);
            }
        }

        public static string SavePublicKeyFileDialog_Filter {
            get {
                return ResourceManager.GetString("SavePublicKeyFileDialog_Filter", resourceCulture);
            }
        }

        public static string SavePublicKeyFileDialog_Title {
            get {
                return ResourceManager.GetString("SavePublicKeyFileDialog_Title", resourceCulture);
            }
        }

        public static string SaveQrCodeFileDialog_Filter {
            get {
                return ResourceManager.GetString("SaveQrCodeFileDialog_Filter", resourceCulture);
            }
        }

        public static string str0IncomingConnections {
            get {
                return ResourceManager.GetString("str0IncomingConnections", resourceCulture);
            }
        }

        public static string str2Fa_Brief {
            get {
                return ResourceManager.GetString("str2Fa_Brief", resourceCulture);
            }
        }

        public static string str2Fa_Tooltip {
            get {
                return ResourceManager.GetString("str2Fa_Tooltip", resourceCulture);
            }
        }

        public static string str2FaAltCodesPreface_Text {
            get {
                return ResourceManager.GetString("str2FaAltCodesPreface_Text", resourceCulture);
            }
        }

        public static string str2FaAppInfo {
            get {
                return ResourceManager.GetString("str2FaAppInfo", resourceCulture);
            }
        }

        public static string str2FaAppInfo_Tooltip {
            get {
                return ResourceManager.GetString("str2FaAppInfo_Tooltip", resourceCulture);
            }
        }

        public static string str2FaCodeWatermark {
            get {
                return ResourceManager.GetString("str2FaCodeWatermark", resourceCulture);
            }
        }

        public static string str2FaQrCodePreface_Text {
            get {
                return ResourceManager.GetString("str2FaQrCodePreface_Text", resourceCulture);
            }
        }

        public static string strActivate {
            get {
                return ResourceManager.GetString("strActivate", resourceCulture);
            }
        }

        public static string strActivateLicenseDialog_Title {
            get {
                return ResourceManager.GetString("strActivateLicenseDialog_Title", resourceCulture);
            }
        }

        public static string strActivationDialog_Title {
            get {
                return ResourceManager.GetString("strActivationDialog_Title", resourceCulture);
            }
        }

        public static string strActivationFreeRestriction {
            get {
                return ResourceManager.GetString("strActivationFreeRestriction", resourceCulture);
            }
        }

        public static string strActiveMonitorDsc {
            get {
                return ResourceManager.GetString("strActiveMonitorDsc", resourceCulture);
            }
        }

        public static string strAddress_Label {
            get {
                return ResourceManager.GetString("strAddress_Label", resourceCulture);
            }
        }

        public static string strAddressBookFilePrefix {
            get {
                return ResourceManager.GetString("strAddressBookFilePrefix", resourceCulture);
            }
        }

        public static string strAddressBookItemAlreadyExists {
            get {
                return ResourceManager.GetString("strAddressBookItemAlreadyExists", resourceCulture);
            }
        }

        public static string strAddressBookNotSaved {
            get {
                return ResourceManager.GetString("strAddressBookNotSaved", resourceCulture);
            }
        }

        public static string strAddressBookTitle {
            get {
                return ResourceManager.GetString("strAddressBookTitle", resourceCulture);
            }
        }

        public static string strAddressCannotBeEmpty {
            get {
                return ResourceManager.GetString("strAddressCannotBeEmpty", resourceCulture);
            }
        }

        public static string strAdministratorOfCompany {
            get {
                return ResourceManager.GetString("strAdministratorOfCompany", resourceCulture);
            }
        }

        public static string strAllFiles {
            get {
                return ResourceManager.GetString("strAllFiles", resourceCulture);
            }
        }

        public static string strAllowCommandLineAccess {
            get {
                return ResourceManager.GetString("strAllowCommandLineAccess", resourceCulture);
            }
        }

        public static string strAllowRemoteControl {
            get {
                return ResourceManager.GetString("strAllowRemoteControl", resourceCulture);
            }
        }

        public static string strAllowRemoteControl_Menu {
            get {
                return ResourceManager.GetString("strAllowRemoteControl_Menu", resourceCulture);
            }
        }

        public static string strAllowRemoteControl2 {
            get {
                return ResourceManager.GetString("strAllowRemoteControl2", resourceCulture);
            }
        }

        public static string strAllowUnattendedAccess {
            get {
                return ResourceManager.GetString("strAllowUnattendedAccess", resourceCulture);
            }
        }

        public static string strAllowUnattendedAccess_ToolTip {
            get {
                return ResourceManager.GetString("strAllowUnattendedAccess_ToolTip", resourceCulture);
            }
        }

        public static string strAndroid {
            get {
                return ResourceManager.GetString("strAndroid", resourceCulture);
            }
        }

        public static string strAnotherUser {
            get {
                return ResourceManager.GetString("strAnotherUser", resourceCulture);
            }
        }

        public static string strAppIsInSysTray {
            get {
                return ResourceManager.GetString("strAppIsInSysTray", resourceCulture);
            }
        }

        public static string strAppIsNotSelected {
            get {
                return ResourceManager.GetString("strAppIsNotSelected", resourceCulture);
            }
        }

        public static string strAppIsStillRunning {
            get {
                return ResourceManager.GetString("strAppIsStillRunning", resourceCulture);
            }
        }

        public static string strApplicationIsAlreadyRunning {
            get {
                return ResourceManager.GetString("strApplicationIsAlreadyRunning", resourceCulture);
            }
        }

        public static string strAreTyping {
            get {
                return ResourceManager.GetString("strAreTyping", resourceCulture);
            }
        }

        public static string strAUTO {
            get {
                return ResourceManager.GetString("strAUTO", resourceCulture);
            }
        }

        public static string strAutoDetectProxySettings_Label {
            get {
                return ResourceManager.GetString("strAutoDetectProxySettings_Label", resourceCulture);
            }
        }

        public static string strBackTo {
            get {
                return ResourceManager.GetString("strBackTo", resourceCulture);
            }
        }

        public static string strBackToDefault {
            get {
                return ResourceManager.GetString("strBackToDefault", resourceCulture);
            }
        }

        public static string strBeforePasting {
            get {
                return ResourceManager.GetString("strBeforePasting", resourceCulture);
            }
        }

        public static string strBlackScreenOnRemoteComputer {
            get {
                return ResourceManager.GetString("strBlackScreenOnRemoteComputer", resourceCulture);
            }
        }

        public static string strBlackScreenWinSupportInfo {
            get {
                return ResourceManager.GetString("strBlackScreenWinSupportInfo", resourceCulture);
            }
        }

        public static string strBrowse {
            get {
                return ResourceManager.GetString("strBrowse", resourceCulture);
            }
        }

        public static string strByDefaultShareASpecificApplication {
            get {
                return ResourceManager.GetString("strByDefaultShareASpecificApplication", resourceCulture);
            }
        }

        public static string strBytesReceived {
            get {
                return ResourceManager.GetString("strBytesReceived", resourceCulture);
            }
        }

        public static string strBytesSent {
            get {
                return ResourceManager.GetString("strBytesSent", resourceCulture);
            }
        }

        public static string strCancelAllFiles {
            get {
                return ResourceManager.GetString("strCancelAllFiles", resourceCulture);
            }
        }

        public static string strCanceled {
            get {
                return ResourceManager.GetString("strCanceled", resourceCulture);
            }
        }

        public static string strCancelMeeting {
            get {
                return ResourceManager.GetString("strCancelMeeting", resourceCulture);
            }
        }

        public static string strCantConnectWithInvitation {
            get {
                return ResourceManager.GetString("strCantConnectWithInvitation", resourceCulture);
            }
        }

        public static string strCantEstablishMultipleConnections {
            get {
                return ResourceManager.GetString("strCantEstablishMultipleConnections", resourceCulture);
            }
        }

        public static string strCantEstablishOutConnWhenInExists {
            get {
                return ResourceManager.GetString("strCantEstablishOutConnWhenInExists", resourceCulture);
            }
        }

        public static string strCaptionQS {
            get {
                return ResourceManager.GetString("strCaptionQS", resourceCulture);
            }
        }

        public static string strChangeServerIdConfirmation {
            get {
                return ResourceManager.GetString("strChangeServerIdConfirmation", resourceCulture);
            }
        }

        public static string strChannelType {
            get {
                return ResourceManager.GetString("strChannelType", resourceCulture);
            }
        }

        public static string strChatSavedTo {
            get {
                return ResourceManager.GetString("strChatSavedTo", resourceCulture);
            }
        }

        public static string strChatTitle {
            get {
                return ResourceManager.GetString("strChatTitle", resourceCulture);
            }
        }

        public static string strCheckForUpdateInProgress {
            get {
                return ResourceManager.GetString("strCheckForUpdateInProgress", resourceCulture);
            }
        }

        public static string strClearAll {
            get {
                return ResourceManager.GetString("strClearAll", resourceCulture);
            }
        }

        public static string strClickHereToLeaveAReview {
            get {
                return ResourceManager.GetString("strClickHereToLeaveAReview", resourceCulture);
            }
        }

        public static string strClickHereToLeaveAReviewAndGetDiscount {
            get {
                return ResourceManager.GetString("strClickHereToLeaveAReviewAndGetDiscount", resourceCulture);
            }
        }

        public static string strClickToCopy {
            get {
                return ResourceManager.GetString("strClickToCopy", resourceCulture);
            }
        }

        public static string strClickToMute {
            get {
                return ResourceManager.GetString("strClickToMute", resourceCulture);
            }
        }

        public static string strClickToUnmute {
            get {
                return ResourceManager.GetString("strClickToUnmute", resourceCulture);
            }
        }

        public static string strClientControlRequestConfirmation {
            get {
                return ResourceManager.GetString("strClientControlRequestConfirmation", resourceCulture);
            }
        }

        public static string strClientDisconnectConfirmation {
            get {
                return ResourceManager.GetString("strClientDisconnectConfirmation", resourceCulture);
            }
        }

        public static string strClientScreenIsInIdleMode {
            get {
                return ResourceManager.GetString("strClientScreenIsInIdleMode", resourceCulture);
            }
        }

        public static string strClientScreenIsInIdleModeForReconnectionReason {
            get {
                return ResourceManager.GetString("strClientScreenIsInIdleModeForReconnectionReason", resourceCulture);
            }
        }

        public static string strClose {
            get {
                return ResourceManager.GetString("strClose", resourceCulture);
            }
        }

        public static string strCodecs {
            get {
                return ResourceManager.GetString("strCodecs", resourceCulture);
            }
        }

        public static string strComment {
            get {
                return ResourceManager.GetString("strComment", resourceCulture);
            }
        }

        public static string strComputerId {
            get {
                return ResourceManager.GetString("strComputerId", resourceCulture);
            }
        }

        public static string strComputerIDCopyToClipboard {
            get {
                return ResourceManager.GetString("strComputerIDCopyToClipboard", resourceCulture);
            }
        }

        public static string strComputerName {
            get {
                return ResourceManager.GetString("strComputerName", resourceCulture);
            }
        }

        public static string strConfigBitmapQuality_Tooltip {
            get {
                return ResourceManager.GetString("strConfigBitmapQuality_Tooltip", resourceCulture);
            }
        }

        public static string strConfigBitmapQualityDisabled_WebRtc {
            get {
                return ResourceManager.GetString("strConfigBitmapQualityDisabled_WebRtc", resourceCulture);
            }
        }

        public static string strConfigMigrationFileLoaded {
            get {
                return ResourceManager.GetString("strConfigMigrationFileLoaded", resourceCulture);
            }
        }

        public static string strConfigMigrationFilePrefix {
            get {
                return ResourceManager.GetString("strConfigMigrationFilePrefix", resourceCulture);
            }
        }

        public static string strConfigMigrationFileSaved {
            get {
                return ResourceManager.GetString("strConfigMigrationFileSaved", resourceCulture);
            }
        }

        public static string strConfigWillBeAppliedLater {
            get {
                return ResourceManager.GetString("strConfigWillBeAppliedLater", resourceCulture);
            }
        }

        public static string strConfirmClientControlRequestSend {
            get {
                return ResourceManager.GetString("strConfirmClientControlRequestSend", resourceCulture);
            }
        }

        public static string strConfirmPassword {
            get {
                return ResourceManager.GetString("strConfirmPassword", resourceCulture);
            }
        }

        public static string strConfirmVddUsage {
            get {
                return ResourceManager.GetString("strConfirmVddUsage", resourceCulture);
            }
        }

        public static string strConnectionMode {
            get {
                return ResourceManager.GetString("strConnectionMode", resourceCulture);
            }
        }

        public static string strConnectionToThisComputerAlreadyExists {
            get {
                return ResourceManager.GetString("strConnectionToThisComputerAlreadyExists", resourceCulture);
            }
        }

        public static string strConnectionWasLost {
            get {
                return ResourceManager.GetString("strConnectionWasLost", resourceCulture);
            }
        }

        public static string strConnectThisDevice {
            get {
                return ResourceManager.GetString("strConnectThisDevice", resourceCulture);
            }
        }

        public static string strConnectToMachineName {
            get {
                return ResourceManager.GetString("strConnectToMachineName", resourceCulture);
            }
        }

        public static string strConnectToManagementConsole {
            get {
                return ResourceManager.GetString("strConnectToManagementConsole", resourceCulture);
            }
        }

        public static string strConnectToRemoteComputerDialogTitle {
            get {
                return ResourceManager.GetString("strConnectToRemoteComputerDialogTitle", resourceCulture);
            }
        }

        public static string strContactAlreadyExists {
            get {
                return ResourceManager.GetString("strContactAlreadyExists", resourceCulture);
            }
        }

        public static string strContactName {
            get {
                return ResourceManager.GetString("strContactName", resourceCulture);
            }
        }

        public static string strControlJoinMeeting_Menu {
            get {
                return ResourceManager.GetString("strControlJoinMeeting_Menu", resourceCulture);
            }
        }

        public static string strControlMyMeetings_Menu {
            get {
                return ResourceManager.GetString("strControlMyMeetings_Menu", resourceCulture);
            }
        }

        public static string strControlOrganizeMeeting_Menu {
            get {
                return ResourceManager.GetString("strControlOrganizeMeeting_Menu", resourceCulture);
            }
        }

        public static string strControlRemoteComputer_Menu {
            get {
                return ResourceManager.GetString("strControlRemoteComputer_Menu", resourceCulture);
            }
        }

        public static string strControlSessionParticipantsTooltip {
            get {
                return ResourceManager.GetString("strControlSessionParticipantsTooltip", resourceCulture);
            }
        }

        public static string strCopied {
            get {
                return ResourceManager.GetString("strCopied", resourceCulture);
            }
        }

        public static string strCopy {
            get {
                return ResourceManager.GetString("strCopy", resourceCulture);
            }
        }

        public static string strCopyingFilesFrom {
            get {
                return ResourceManager.GetString("strCopyingFilesFrom", resourceCulture);
            }
        }

        public static string strCopyToClipboard {
            get {
                return ResourceManager.GetString("strCopyToClipboard", resourceCulture);
            }
        }

        public static string strCurrentlyConnected0Computers {
            get {
                return ResourceManager.GetString("strCurrentlyConnected0Computers", resourceCulture);
            }
        }

        public static string strCurrentPassword {
            get {
                return ResourceManager.GetString("strCurrentPassword", resourceCulture);
            }
        }

        public static string strCurrentPasswordDoNotMatch {
            get {
                return ResourceManager.GetString("strCurrentPasswordDoNotMatch", resourceCulture);
            }
        }

        public static string strCustomPassword {
            get {
                return ResourceManager.GetString("strCustomPassword", resourceCulture);
            }
        }

        public static string strDate_Text {
            get {
                return ResourceManager.GetString("strDate_Text", resourceCulture);
            }
        }

        public static string strDays {
            get {
                return ResourceManager.GetString("strDays", resourceCulture);
            }
        }

        public static string strDcLanListeningPortMustBeSpecified {
            get {
                return ResourceManager.GetString("strDcLanListeningPortMustBeSpecified", resourceCulture);
            }
        }

        public static string strDcLimit_Tooltip {
            get {
                return ResourceManager.GetString("strDcLimit_Tooltip", resourceCulture);
            }
        }

        public static string strDcLimitMustBeSpecified {
            get {
                return ResourceManager.GetString("strDcLimitMustBeSpecified", resourceCulture);
            }
        }

        public static string strDebugLevel {
            get {
                return ResourceManager.GetString("strDebugLevel", resourceCulture);
            }
        }

        public static string strDeleteActiveInvitations {
            get {
                return ResourceManager.GetString("strDeleteActiveInvitations", resourceCulture);
            }
        }

        public static string strDeleteFileSystemItemsConfirmationRemote {
            get {
                return ResourceManager.GetString("strDeleteFileSystemItemsConfirmationRemote", resourceCulture);
            }
        }

        public static string strDeleteFileSystemItemsConfirmationThis {
            get {
                return ResourceManager.GetString("strDeleteFileSystemItemsConfirmationThis", resourceCulture);
            }
        }

        public static string strDestination {
            get {
                return ResourceManager.GetString("strDestination", resourceCulture);
            }
        }

        public static string strDiagnostic_Title {
            get {
                return ResourceManager.GetString("strDiagnostic_Title", resourceCulture);
            }
        }

        public static string strDigits {
            get {
                return ResourceManager.GetString("strDigits", resourceCulture);
            }
        }

        public static string strDirectInternet {
            get {
                return ResourceManager.GetString("strDirectInternet", resourceCulture);
            }
        }

        public static string strDirectLAN {
            get {
                return ResourceManager.GetString("strDirectLAN", resourceCulture);
            }
        }

        public static string strDirectWebRtc {
            get {
                return ResourceManager.GetString("strDirectWebRtc", resourceCulture);
            }
        }

        public static string strDisconnectDetails {
            get {
                return ResourceManager.GetString("strDisconnectDetails", resourceCulture);
            }
        }

        public static string strDisconnectIfInactive_ToolTip {
            get {
                return ResourceManager.GetString("strDisconnectIfInactive_ToolTip", resourceCulture);
            }
        }

        public static string strDisconnectTooltip {
            get {
                return ResourceManager.GetString("strDisconnectTooltip", resourceCulture);
            }
        }

        public static string strDoNotShowDialogInFuture {
            get {
                return ResourceManager.GetString("strDoNotShowDialogInFuture", resourceCulture);
            }
        }

        public static string strDoNotShowWarningInFuture {
            get {
                return ResourceManager.GetString("strDoNotShowWarningInFuture", resourceCulture);
            }
        }

        public static string strDoNotUseProxy_Label {
            get {
                return ResourceManager.GetString("strDoNotUseProxy_Label", resourceCulture);
            }
        }

        public static string strDownloadCanceled {
            get {
                return ResourceManager.GetString("strDownloadCanceled", resourceCulture);
            }
        }

        public static string strDownloadCompleted {
            get {
                return ResourceManager.GetString("strDownloadCompleted", resourceCulture);
            }
        }

        public static string strDownloadFiles {
            get {
                return ResourceManager.GetString("strDownloadFiles", resourceCulture);
            }
        }

        public static string strDoYouAcceptInvitation {
            get {
                return ResourceManager.GetString("strDoYouAcceptInvitation", resourceCulture);
            }
        }

        public static string strDoYouWantToDeleteAddressBookItem {
            get {
                return ResourceManager.GetString("strDoYouWantToDeleteAddressBookItem", resourceCulture);
            }
        }

        public static string strDoYouWantToJoinMeeting {
            get {
                return ResourceManager.GetString("strDoYouWantToJoinMeeting", resourceCulture);
            }
        }

        public static string strDoYouWantToRestartApplication {
            get {
                return ResourceManager.GetString("strDoYouWantToRestartApplication", resourceCulture);
            }
        }

        public static string strDoYouWantToUpdateItNow {
            get {
                return ResourceManager.GetString("strDoYouWantToUpdateItNow", resourceCulture);
            }
        }

        public static string strDrive {
            get {
                return ResourceManager.GetString("strDrive", resourceCulture);
            }
        }

        public static string strEditServerDialog_Title {
            get {
                return ResourceManager.GetString("strEditServerDialog_Title", resourceCulture);
            }
        }

        public static string strEmptyFileOnReadAddressBook {
            get {
                return ResourceManager.GetString("strEmptyFileOnReadAddressBook", resourceCulture);
            }
        }

        public static string strEncrypt {
            get {
                return ResourceManager.GetString("strEncrypt", resourceCulture);
            }
        }

        public static string strEncryptionRequired {
            get {
                return ResourceManager.GetString("strEncryptionRequired", resourceCulture);
            }
        }

        public static string strEncryptionRequiredToolTip {
            get {
                return ResourceManager.GetString("strEncryptionRequiredToolTip", resourceCulture);
            }
        }

        public static string strEnterConfigPassword {
            get {
                return ResourceManager.GetString("strEnterConfigPassword", resourceCulture);
            }
        }

        public static string strEnterDisplayComputerName {
            get {
                return ResourceManager.GetString("strEnterDisplayComputerName", resourceCulture);
            }
        }

        public static string strEnterInvitationID {
            get {
                return ResourceManager.GetString("strEnterInvitationID", resourceCulture);
            }
        }

        public static string strEnterInvitationID_Title {
            get {
                return ResourceManager.GetString("strEnterInvitationID_Title", resourceCulture);
            }
        }

        public static string strEnterMeetingID {
            get {
                return ResourceManager.GetString("strEnterMeetingID", resourceCulture);
            }
        }

        public static string strEnterNewFolderName {
            get {
                return ResourceManager.GetString("strEnterNewFolderName", resourceCulture);
            }
        }

        public static string strEnterPasswordReceivedWatermark {
            get {
                return ResourceManager.GetString("strEnterPasswordReceivedWatermark", resourceCulture);
            }
        }

        public static string strEnterProblemDescription {
            get {
                return ResourceManager.GetString("strEnterProblemDescription", resourceCulture);
            }
        }

        public static string strEnterPublicKey {
            get {
                return ResourceManager.GetString("strEnterPublicKey", resourceCulture);
            }
        }

        public static string strEnterTextToPasteWatermark {
            get {
                return ResourceManager.GetString("strEnterTextToPasteWatermark", resourceCulture);
            }
        }

        public static string strEnterUserNameReceivedWatermark {
            get {
                return ResourceManager.GetString("strEnterUserNameReceivedWatermark", resourceCulture);
            }
        }

        public static string strErrorOccurred {
            get {
                return ResourceManager.GetString("strErrorOccurred", resourceCulture);
            }
        }

        public static string strErrorOnAccessingChatFolder {
            get {
                return ResourceManager.GetString("strErrorOnAccessingChatFolder", resourceCulture);
            }
        }

        public static string strErrorOnAccessingVideoRecorderFolder {
            get {
                return ResourceManager.GetString("strErrorOnAccessingVideoRecorderFolder", resourceCulture);
            }
        }

        public static string strErrorOnReadAddressBook {
            get {
                return ResourceManager.GetString("strErrorOnReadAddressBook", resourceCulture);
            }
        }

        public static string strErrorOnSaveChat {
            get {
                return ResourceManager.GetString("strErrorOnSaveChat", resourceCulture);
            }
        }

        public static string strErrorOnStartSessionRecording {
            get {
                return ResourceManager.GetString("strErrorOnStartSessionRecording", resourceCulture);
            }
        }

        public static string strErrorOnStopSessionRecording {
            get {
                return ResourceManager.GetString("strErrorOnStopSessionRecording", resourceCulture);
            }
        }

        public static string strErrorPortRange {
            get {
                return ResourceManager.GetString("strErrorPortRange", resourceCulture);
            }
        }

        public static string strErrorResettingLicense {
            get {
                return ResourceManager.GetString("strErrorResettingLicense", resourceCulture);
            }
        }

        public static string strEstimateConnectionQuality {
            get {
                return ResourceManager.GetString("strEstimateConnectionQuality", resourceCulture);
            }
        }

        public static string strEstimatingFileSize {
            get {
                return ResourceManager.GetString("strEstimatingFileSize", resourceCulture);
            }
        }

        public static string strExitConfirmation {
            get {
                return ResourceManager.GetString("strExitConfirmation", resourceCulture);
            }
        }

        public static string strExternalMaintenanceNotification {
            get {
                return ResourceManager.GetString("strExternalMaintenanceNotification", resourceCulture);
            }
        }

        public static string strExternalNotificationsCaption {
            get {
                return ResourceManager.GetString("strExternalNotificationsCaption", resourceCulture);
            }
        }

        public static string strExtraLoginAttemptsDetected {
            get {
                return ResourceManager.GetString("strExtraLoginAttemptsDetected", resourceCulture);
            }
        }

        public static string strFailedToSendDiagnosticReport {
            get {
                return ResourceManager.GetString("strFailedToSendDiagnosticReport", resourceCulture);
            }
        }

        public static string strFileTransfer_CantProcessExeFile {
            get {
                return ResourceManager.GetString("strFileTransfer_CantProcessExeFile", resourceCulture);
            }
        }

        public static string strFileTransfer_ConfirmDownloadAndOpen {
            get {
                return ResourceManager.GetString("strFileTransfer_ConfirmDownloadAndOpen", resourceCulture);
            }
        }

        public static string strFileTransferCollectingData {
            get {
                return ResourceManager.GetString("strFileTransferCollectingData", resourceCulture);
            }
        }

        public static string strFileTransferCompleted {
            get {
                return ResourceManager.GetString("strFileTransferCompleted", resourceCulture);
            }
        }

        public static string strFileTransferDownloadError {
            get {
                return ResourceManager.GetString("strFileTransferDownloadError", resourceCulture);
            }
        }

        public static string strFileTransferDownloadErrorList {
            get {
                return ResourceManager.GetString("strFileTransferDownloadErrorList", resourceCulture);
            }
        }

        public static string strFileTransferInvalidDstDirectory {
            get {
                return ResourceManager.GetString("strFileTransferInvalidDstDirectory", resourceCulture);
            }
        }

        public static string strFileTransferJournalDialog_Title {
            get {
                return ResourceManager.GetString("strFileTransferJournalDialog_Title", resourceCulture);
            }
        }

        public static string strFileTransferManagerDialog_Title {
            get {
                return ResourceManager.GetString("strFileTransferManagerDialog_Title", resourceCulture);
            }
        }

        public static string strFileTransferManagerMiniDialog_Title {
            get {
                return ResourceManager.GetString("strFileTransferManagerMiniDialog_Title", resourceCulture);
            }
        }

        public static string strFileTransferPrintDialog_Title {
            get {
                return ResourceManager.GetString("strFileTransferPrintDialog_Title", resourceCulture);
            }
        }

        public static string strFileTransferReceiveConfirmation {
            get {
                return ResourceManager.GetString("strFileTransferReceiveConfirmation", resourceCulture);
            }
        }

        public static string strFileTransferReceiverUpgradeRequired {
            get {
                return ResourceManager.GetString("strFileTransferReceiverUpgradeRequired", resourceCulture);
            }
        }

        public static string strFileTransferRequiresFullControl {
            get {
                return ResourceManager.GetString("strFileTransferRequiresFullControl", resourceCulture);
            }
        }

        public static string strFileTransferResult {
            get {
                return ResourceManager.GetString("strFileTransferResult", resourceCulture);
            }
        }

        public static string strFileTransferSendDialog_Title {
            get {
                return ResourceManager.GetString("strFileTransferSendDialog_Title", resourceCulture);
            }
        }

        public static string strFileTransferUploadError {
            get {
                return ResourceManager.GetString("strFileTransferUploadError", resourceCulture);
            }
        }

        public static string strFileTransferUploadErrorList {
            get {
                return ResourceManager.GetString("strFileTransferUploadErrorList", resourceCulture);
            }
        }

        public static string strFileType {
            get {
                return ResourceManager.GetString("strFileType", resourceCulture);
            }
        }

        public static string strFolder {
            get {
                return ResourceManager.GetString("strFolder", resourceCulture);
            }
        }

        public static string strForwardTo {
            get {
                return ResourceManager.GetString("strForwardTo", resourceCulture);
            }
        }

        public static string strForwardToDefault {
            get {
                return ResourceManager.GetString("strForwardToDefault", resourceCulture);
            }
        }

        public static string strFullControl {
            get {
                return ResourceManager.GetString("strFullControl", resourceCulture);
            }
        }

        public static string strFullScreenViewModeTooltip_Text {
            get {
                return ResourceManager.GetString("strFullScreenViewModeTooltip_Text", resourceCulture);
            }
        }

        public static string strGeneral {
            get {
                return ResourceManager.GetString("strGeneral", resourceCulture);
            }
        }

        public static string strGenerateNewInvitation {
            get {
                return ResourceManager.GetString("strGenerateNewInvitation", resourceCulture);
            }
        }

        public static string strGenerateNewKeypairDialog_Title {
            get {
                return ResourceManager.GetString("strGenerateNewKeypairDialog_Title", resourceCulture);
            }
        }

        public static string strGenerateNewKeypairWarningMessage {
            get {
                return ResourceManager.GetString("strGenerateNewKeypairWarningMessage", resourceCulture);
            }
        }

        public static string strGenerateServiceKey {
            get {
                return ResourceManager.GetString("strGenerateServiceKey", resourceCulture);
            }
        }

        public static string strHideDetails {
            get {
                return ResourceManager.GetString("strHideDetails", resourceCulture);
            }
        }

        public static string strHideToolbox {
            get {
                return ResourceManager.GetString("strHideToolbox", resourceCulture);
            }
        }

        public static string strHighLevel {
            get {
                return ResourceManager.GetString("strHighLevel", resourceCulture);
            }
        }

        public static string strHostRejectedClientControlRequest {
            get {
                return ResourceManager.GetString("strHostRejectedClientControlRequest", resourceCulture);
            }
        }

        public static string strHours {
            get {
                return ResourceManager.GetString("strHours", resourceCulture);
            }
        }

        public static string strIdoNoteHaveActivationCode {
            get {
                return ResourceManager.GetString("strIdoNoteHaveActivationCode", resourceCulture);
            }
        }

        public static string strIhaveActivationCode {
            get {
                return ResourceManager.GetString("strIhaveActivationCode", resourceCulture);
            }
        }

        public static string strInactivityIntervalMustBeSpecified {
            get {
                return ResourceManager.GetString("strInactivityIntervalMustBeSpecified", resourceCulture);
            }
        }

        public static string strInactivityTerminationCountdown {
            get {
                return ResourceManager.GetString("strInactivityTerminationCountdown", resourceCulture);
            }
        }

        public static string strInactivityTerminationWarning {
            get {
                return ResourceManager.GetString("strInactivityTerminationWarning", resourceCulture);
            }
        }

        public static string strIncomingCommandLineTitle {
            get {
                return ResourceManager.GetString("strIncomingCommandLineTitle", resourceCulture);
            }
        }

        public static string strIncomingConnectionFrom {
            get {
                return ResourceManager.GetString("strIncomingConnectionFrom", resourceCulture);
            }
        }

        public static string strIncomingConnections {
            get {
                return ResourceManager.GetString("strIncomingConnections", resourceCulture);
            }
        }

        public static string strIncomingConnectionsBlockedUntil {
            get {
                return ResourceManager.GetString("strIncomingConnectionsBlockedUntil", resourceCulture);
            }
        }

        public static string strIncomingConnectionsBlockedUntilDate {
            get {
                return ResourceManager.GetString("strIncomingConnectionsBlockedUntilDate", resourceCulture);
            }
        }

        public static string strIncomingConnectionsPrevented {
            get {
                return ResourceManager.GetString("strIncomingConnectionsPrevented", resourceCulture);
            }
        }

        public static string strIncomingConnectionsSecurityConfigurationDialog_Title {
            get {
                return ResourceManager.GetString("strIncomingConnectionsSecurityConfigurationDialog_Title", resourceCulture);
            }
        }

        public static string String1 {
            get {
                return ResourceManager.GetString("String1", resourceCulture);
            }
        }

        public static string strInvalidPathSpecified {
            get {
                return ResourceManager.GetString("strInvalidPathSpecified", resourceCulture);
            }
        }

        public static string strInvitationExpiration {
            get {
                return ResourceManager.GetString("strInvitationExpiration", resourceCulture);
            }
        }

        public static string strInvitationFrom {
            get {
                return ResourceManager.GetString("strInvitationFrom", resourceCulture);
            }
        }

        public static string strInvitationId {
            get {
                return ResourceManager.GetString("strInvitationId", resourceCulture);
            }
        }

        public static string strInvitationIdNotRecognized {
            get {
                return ResourceManager.GetString("strInvitationIdNotRecognized", resourceCulture);
            }
        }

        public static string strInvitationIsExpired {
            get {
                return ResourceManager.GetString("strInvitationIsExpired", resourceCulture);
            }
        }

        public static string strInvitationIsNotValidUntil {
            get {
                return ResourceManager.GetString("strInvitationIsNotValidUntil", resourceCulture);
            }
        }

        public static string strInvitationLifetimeMustBeSpecified {
            get {
                return ResourceManager.GetString("strInvitationLifetimeMustBeSpecified", resourceCulture);
            }
        }

        public static string strInvitationLinkIsInvalid {
            get {
                return ResourceManager.GetString("strInvitationLinkIsInvalid", resourceCulture);
            }
        }

        public static string strInvitationStart {
            get {
                return ResourceManager.GetString("strInvitationStart", resourceCulture);
            }
        }

        public static string strInvitationStartDateMustBeSpecified {
            get {
                return ResourceManager.GetString("strInvitationStartDateMustBeSpecified", resourceCulture);
            }
        }

        public static string strInvitingServerIdNotFound {
            get {
                return ResourceManager.GetString("strInvitingServerIdNotFound", resourceCulture);
            }
        }

        public static string strIos {
            get {
                return ResourceManager.GetString("strIos", resourceCulture);
            }
        }

        public static string strIp {
            get {
                return ResourceManager.GetString("strIp", resourceCulture);
            }
        }

        public static string strIsSharedWith {
            get {
                return ResourceManager.GetString("strIsSharedWith", resourceCulture);
            }
        }

        public static string strIsTyping {
            get {
                return ResourceManager.GetString("strIsTyping", resourceCulture);
            }
        }

        public static string strItemsCount {
            get {
                return ResourceManager.GetString("strItemsCount", resourceCulture);
            }
        }

        public static string strItemsCount2 {
            get {
                return ResourceManager.GetString("strItemsCount2", resourceCulture);
            }
        }

        public static string strItemsCountSelected {
            get {
                return ResourceManager.GetString("strItemsCountSelected", resourceCulture);
            }
        }

        public static string strJoin_Button {
            get {
                return ResourceManager.GetString("strJoin_Button", resourceCulture);
            }
        }

        public static string strJoinedMeeting {
            get {
                return ResourceManager.GetString("strJoinedMeeting", resourceCulture);
            }
        }

        public static string strJoinMeeting {
            get {
                return ResourceManager.GetString("strJoinMeeting", resourceCulture);
            }
        }

        public static string strJoinMeeting_Watermark {
            get {
                return ResourceManager.GetString("strJoinMeeting_Watermark", resourceCulture);
            }
        }

        public static string strJoinSession {
            get {
                return ResourceManager.GetString("strJoinSession", resourceCulture);
            }
        }

        public static string strJournal {
            get {
                return ResourceManager.GetString("strJournal", resourceCulture);
            }
        }

        public static string strLabelTrialExpiresOn {
            get {
                return ResourceManager.GetString("strLabelTrialExpiresOn", resourceCulture);
            }
        }

        public static string strLeftMeeting {
            get {
                return ResourceManager.GetString("strLeftMeeting", resourceCulture);
            }
        }

        public static string strLicenseReleasedSuccessfully {
            get {
                return ResourceManager.GetString("strLicenseReleasedSuccessfully", resourceCulture);
            }
        }

        public static string strLicensing_ActivationFailed {
            get {
                return ResourceManager.GetString("strLicensing_ActivationFailed", resourceCulture);
            }
        }

        public static string strLicensing_ActivationLicenseExpired {
            get {
                return ResourceManager.GetString("strLicensing_ActivationLicenseExpired", resourceCulture);
            }
        }

        public static string strLicensing_ContinueFreeware {
            get {
                return ResourceManager.GetString("strLicensing_ContinueFreeware", resourceCulture);
            }
        }

        public static string strLicensing_ContinueTrial {
            get {
                return ResourceManager.GetString("strLicensing_ContinueTrial", resourceCulture);
            }
        }

        public static string strLicensing_ContinueUsingFreeTrial {
            get {
                return ResourceManager.GetString("strLicensing_ContinueUsingFreeTrial", resourceCulture);
            }
        }

        public static string strLicensing_EmailHasInvalidFormat {
            get {
                return ResourceManager.GetString("strLicensing_EmailHasInvalidFormat", resourceCulture);
            }
        }

        public static string strLicensing_EmailIsNotSpecified {
            get {
                return ResourceManager.GetString("strLicensing_EmailIsNotSpecified", resourceCulture);
            }
        }

        public static string strLicensing_EnterCodeStartFreeware {
            get {
                return ResourceManager.GetString("strLicensing_EnterCodeStartFreeware", resourceCulture);
            }
        }

        public static string strLicensing_EnterCodeStartTrial {
            get {
                return ResourceManager.GetString("strLicensing_EnterCodeStartTrial", resourceCulture);
            }
        }

        public static string strLicensing_EnterEmailAndLicenseKeyAndClickActivate {
            get {
                return ResourceManager.GetString("strLicensing_EnterEmailAndLicenseKeyAndClickActivate", resourceCulture);
            }
        }

        public static string strLicensing_EnterEmailClickStartFreeware {
            get {
                return ResourceManager.GetString("strLicensing_EnterEmailClickStartFreeware", resourceCulture);
            }
        }

        public static string strLicensing_EnterEmailClickStartTrial {
            get {
                return ResourceManager.GetString("strLicensing_EnterEmailClickStartTrial", resourceCulture);
            }
        }

        public static string strLicensing_ErrorOccurredOnGettingLicense {
            get {
                return ResourceManager.GetString("strLicensing_ErrorOccurredOnGettingLicense", resourceCulture);
            }
        }

        public static string strLicensing_ErrorOnGettingEnvironmentDetails {
            get {
                return ResourceManager.GetString("strLicensing_ErrorOnGettingEnvironmentDetails", resourceCulture);
            }
        }

        public static string strLicensing_FailedActivateLicense {
            get {
                return ResourceManager.GetString("strLicensing_FailedActivateLicense", resourceCulture);
            }
        }

        public static string strLicensing_FailedActivateTrial {
            get {
                return ResourceManager.GetString("strLicensing_FailedActivateTrial", resourceCulture);
            }
        }

        public static string strLicensing_Free {
            get {
                return ResourceManager.GetString("strLicensing_Free", resourceCulture);
            }
        }

        public static string strLicensing_FreewareRequestFailed {
            get {
                return ResourceManager.GetString("strLicensing_FreewareRequestFailed", resourceCulture);
            }
        }

        public static string strLicensing_LabelEmail {
            get {
                return ResourceManager.GetString("strLicensing_LabelEmail", resourceCulture);
            }
        }

        public static string strLicensing_LicenseCheckFailed {
            get {
                return ResourceManager.GetString("strLicensing_LicenseCheckFailed", resourceCulture);
            }
        }

        public static string strLicensing_LicenseKeyHasInvalidFormat {
            get {
                return ResourceManager.GetString("strLicensing_LicenseKeyHasInvalidFormat", resourceCulture);
            }
        }

        public static string strLicensing_LicenseKeyIsNotSpecified {
            get {
                return ResourceManager.GetString("strLicensing_LicenseKeyIsNotSpecified", resourceCulture);
            }
        }

        public static string strLicensing_LinkActivationCode {
            get {
                return ResourceManager.GetString("strLicensing_LinkActivationCode", resourceCulture);
            }
        }

        public static string strLicensing_LinkDontHaveTrialActivationCode {
            get {
                return ResourceManager.GetString("strLicensing_LinkDontHaveTrialActivationCode", resourceCulture);
            }
        }

        public static string strLicensing_LinkHaveTrialActivationCode {
            get {
                return ResourceManager.GetString("strLicensing_LinkHaveTrialActivationCode", resourceCulture);
            }
        }

        public static string strLicensing_OfflineActivationActivateDescription {
            get {
                return ResourceManager.GetString("strLicensing_OfflineActivationActivateDescription", resourceCulture);
            }
        }

        public static string strLicensing_OfflineActivationServiceKeyDescription_LinkFirstPart {
            get {
                return ResourceManager.GetString("strLicensing_OfflineActivationServiceKeyDescription_LinkFirstPart", resourceCulture);
            }
        }

        public static string strLicensing_OfflineActivationServiceKeyDescription_LinkPart {
            get {
                return ResourceManager.GetString("strLicensing_OfflineActivationServiceKeyDescription_LinkPart", resourceCulture);
            }
        }

        public static string strLicensing_OfflineActivationServiceKeyDescription_LinkSecondPart {
            get {
                return ResourceManager.GetString("strLicensing_OfflineActivationServiceKeyDescription_LinkSecondPart", resourceCulture);
            }
        }

        public static string strLicensing_OfflineActivationSupportEmail_LinkFirstPart {
            get {
                return ResourceManager.GetString("strLicensing_OfflineActivationSupportEmail_LinkFirstPart", resourceCulture);
            }
        }

        public static string strLicensing_OfflineActivationSupportEmail_LinkSecondPart {
            get {
                return ResourceManager.GetString("strLicensing_OfflineActivationSupportEmail_LinkSecondPart", resourceCulture);
            }
        }

        public static string strLicensing_ProductActivated {
            get {
                return ResourceManager.GetString("strLicensing_ProductActivated", resourceCulture);
            }
        }

        public static string strLicensing_RadioButtonFree {
            get {
                return ResourceManager.GetString("strLicensing_RadioButtonFree", resourceCulture);
            }
        }

        public static string strLicensing_RadioButtonFree_Dsc {
            get {
                return ResourceManager.GetString("strLicensing_RadioButtonFree_Dsc", resourceCulture);
            }
        }

        public static string strLicensing_RadioButtonPro {
            get {
                return ResourceManager.GetString("strLicensing_RadioButtonPro", resourceCulture);
            }
        }

        public static string strLicensing_RadioButtonPro_Dsc {
            get {
                return ResourceManager.GetString("strLicensing_RadioButtonPro_Dsc", resourceCulture);
            }
        }

        public static string strLicensing_RadioButtonTrial {
            get {
                return ResourceManager.GetString("strLicensing_RadioButtonTrial", resourceCulture);
            }
        }

        public static string strLicensing_RadioButtonTrial_Dsc {
            get {
                return ResourceManager.GetString("strLicensing_RadioButtonTrial_Dsc", resourceCulture);
            }
        }

        public static string strLicensing_TrialActivationCodeHasInvalidFormat {
            get {
                return ResourceManager.GetString("strLicensing_TrialActivationCodeHasInvalidFormat", resourceCulture);
            }
        }

        public static string strLicensing_TrialActivationCodeIsNotSpecified {
            get {
                return ResourceManager.GetString("strLicensing_TrialActivationCodeIsNotSpecified", resourceCulture);
            }
        }

        public static string strLicensing_TrialPeriodExpired {
            get {
                return ResourceManager.GetString("strLicensing_TrialPeriodExpired", resourceCulture);
            }
        }

        public static string strLicensing_TrialRequestFailed {
            get {
                return ResourceManager.GetString("strLicensing_TrialRequestFailed", resourceCulture);
            }
        }

        public static string strLikeOurProduct {
            get {
                return ResourceManager.GetString("strLikeOurProduct", resourceCulture);
            }
        }

        public static string strLockInputOnRemoteComputer {
            get {
                return ResourceManager.GetString("strLockInputOnRemoteComputer", resourceCulture);
            }
        }

        public static string strLogDescription_Text {
            get {
                return ResourceManager.GetString("strLogDescription_Text", resourceCulture);
            }
        }

        public static string strLoggingOptions_Title {
            get {
                return ResourceManager.GetString("strLoggingOptions_Title", resourceCulture);
            }
        }

        public static string strLowLevel {
            get {
                return ResourceManager.GetString("strLowLevel", resourceCulture);
            }
        }

        public static string strMacOs {
            get {
                return ResourceManager.GetString("strMacOs", resourceCulture);
            }
        }

        public static string strManagedSystem_ConnectFailed {
            get {
                return ResourceManager.GetString("strManagedSystem_ConnectFailed", resourceCulture);
            }
        }

        public static string strManagedSystem_DisconnectFailed {
            get {
                return ResourceManager.GetString("strManagedSystem_DisconnectFailed", resourceCulture);
            }
        }

        public static string strManagedSystem_SpecifyCredentials {
            get {
                return ResourceManager.GetString("strManagedSystem_SpecifyCredentials", resourceCulture);
            }
        }

        public static string strManagedSystemDeactivatedOnPreventInConnSet {
            get {
                return ResourceManager.GetString("strManagedSystemDeactivatedOnPreventInConnSet", resourceCulture);
            }
        }

        public static string strManageLicense {
            get {
                return ResourceManager.GetString("strManageLicense", resourceCulture);
            }
        }

        public static string strManagementConsole {
            get {
                return ResourceManager.GetString("strManagementConsole", resourceCulture);
            }
        }

        public static string strManagementConsoleSignUpEnd {
            get {
                return ResourceManager.GetString("strManagementConsoleSignUpEnd", resourceCulture);
            }
        }

        public static string strManagementConsoleSignUpStart {
            get {
                return ResourceManager.GetString("strManagementConsoleSignUpStart", resourceCulture);
            }
        }

        public static string strManualProxyConfiguration_Label {
            get {
                return ResourceManager.GetString("strManualProxyConfiguration_Label", resourceCulture);
            }
        }

        public static string strMaximumAvailableContacts {
            get {
                return ResourceManager.GetString("strMaximumAvailableContacts", resourceCulture);
            }
        }

        public static string strMaximumAvailableContacts_Pro {
            get {
                return ResourceManager.GetString("strMaximumAvailableContacts_Pro", resourceCulture);
            }
        }

        public static string strMaxItemsMustBeSpecified {
            get {
                return ResourceManager.GetString("strMaxItemsMustBeSpecified", resourceCulture);
            }
        }

        public static string strMeeting {
            get {
                return ResourceManager.GetString("strMeeting", resourceCulture);
            }
        }

        public static string strMeetingDateInPast {
            get {
                return ResourceManager.GetString("strMeetingDateInPast", resourceCulture);
            }
        }

        public static string strMeetingInvitationIdIsInvalid {
            get {
                return ResourceManager.GetString("strMeetingInvitationIdIsInvalid", resourceCulture);
            }
        }

        public static string strMeetingInvitationIdNotRecognized {
            get {
                return ResourceManager.GetString("strMeetingInvitationIdNotRecognized", resourceCulture);
            }
        }

        public static string strMeetingInvitationIsExpired {
            get {
                return ResourceManager.GetString("strMeetingInvitationIsExpired", resourceCulture);
            }
        }

        public static string strMeetingInvitationIsNotValidUntil {
            get {
                return ResourceManager.GetString("strMeetingInvitationIsNotValidUntil", resourceCulture);
            }
        }

        public static string strMenuDisconnect {
            get {
                return ResourceManager.GetString("strMenuDisconnect", resourceCulture);
            }
        }

        public static string strMenuFullControl {
            get {
                return ResourceManager.GetString("strMenuFullControl", resourceCulture);
            }
        }

        public static string strMenuViewOnly {
            get {
                return ResourceManager.GetString("strMenuViewOnly", resourceCulture);
            }
        }

        public static string strMessageForYou {
            get {
                return ResourceManager.GetString("strMessageForYou", resourceCulture);
            }
        }

        public static string strMicrophoneIsOFF {
            get {
                return ResourceManager.GetString("strMicrophoneIsOFF", resourceCulture);
            }
        }

        public static string strMicrophoneIsON {
            get {
                return ResourceManager.GetString("strMicrophoneIsON", resourceCulture);
            }
        }

        public static string strMinutes {
            get {
                return ResourceManager.GetString("strMinutes", resourceCulture);
            }
        }

        public static string strModified {
            get {
                return ResourceManager.GetString("strModified", resourceCulture);
            }
        }

        public static string strMultiple {
            get {
                return ResourceManager.GetString("strMultiple", resourceCulture);
            }
        }

        public static string strMute {
            get {
                return ResourceManager.GetString("strMute", resourceCulture);
            }
        }

        public static string strMuted {
            get {
                return ResourceManager.GetString("strMuted", resourceCulture);
            }
        }

        public static string strName {
            get {
                return ResourceManager.GetString("strName", resourceCulture);
            }
        }

        public static string strNatDevice {
            get {
                return ResourceManager.GetString("strNatDevice", resourceCulture);
            }
        }

        public static string strNewerVersionAvailable {
            get {
                return ResourceManager.GetString("strNewerVersionAvailable", resourceCulture);
            }
        }

        public static string strNewerVersionAvailableUpgradeWinToInstall {
            get {
                return ResourceManager.GetString("strNewerVersionAvailableUpgradeWinToInstall", resourceCulture);
            }
        }

        public static string strNewPassword {
            get {
                return ResourceManager.GetString("strNewPassword", resourceCulture);
            }
        }

        public static string strNoActiveConnections {
            get {
                return ResourceManager.GetString("strNoActiveConnections", resourceCulture);
            }
        }

        public static string strNoIncomingConnections {
            get {
                return ResourceManager.GetString("strNoIncomingConnections", resourceCulture);
            }
        }

        public static string strNoLog {
            get {
                return ResourceManager.GetString("strNoLog", resourceCulture);
            }
        }

        public static string strNoOutgoingConnections {
            get {
                return ResourceManager.GetString("strNoOutgoingConnections", resourceCulture);
            }
        }

        public static string strNotAvailable {
            get {
                return ResourceManager.GetString("strNotAvailable", resourceCulture);
            }
        }

        public static string strNotFound {
            get {
                return ResourceManager.GetString("strNotFound", resourceCulture);
            }
        }

        public static string strNotRecommendedForCurrentRemoteResolution {
            get {
                return ResourceManager.GetString("strNotRecommendedForCurrentRemoteResolution", resourceCulture);
            }
        }

        public static string strOFF {
            get {
                return ResourceManager.GetString("strOFF", resourceCulture);
            }
        }

        public static string strOfflineActivation {
            get {
                return ResourceManager.GetString("strOfflineActivation", resourceCulture);
            }
        }

        public static string strOfflineActivation_Activate {
            get {
                return ResourceManager.GetString("strOfflineActivation_Activate", resourceCulture);
            }
        }

        public static string strOfflineActivation_SendRequest {
            get {
                return ResourceManager.GetString("strOfflineActivation_SendRequest", resourceCulture);
            }
        }

        public static string strOfflineActivationDialog_Title {
            get {
                return ResourceManager.GetString("strOfflineActivationDialog_Title", resourceCulture);
            }
        }

        public static string strOfflineActivationOptionMessage {
            get {
                return ResourceManager.GetString("strOfflineActivationOptionMessage", resourceCulture);
            }
        }

        public static string strOk {
            get {
                return ResourceManager.GetString("strOk", resourceCulture);
            }
        }

        public static string strON {
            get {
                return ResourceManager.GetString("strON", resourceCulture);
            }
        }

        public static string strOpenFolder {
            get {
                return ResourceManager.GetString("strOpenFolder", resourceCulture);
            }
        }

        public static string strOpenManagementConsole {
            get {
                return ResourceManager.GetString("strOpenManagementConsole", resourceCulture);
            }
        }

        public static string strOptionsTitle_Environment {
            get {
                return ResourceManager.GetString("strOptionsTitle_Environment", resourceCulture);
            }
        }

        public static string strOptionsTitle_IncomingConnection {
            get {
                return ResourceManager.GetString("strOptionsTitle_IncomingConnection", resourceCulture);
            }
        }

        public static string strOptionsTitle_Logging {
            get {
                return ResourceManager.GetString("strOptionsTitle_Logging", resourceCulture);
            }
        }

        public static string strOptionsTitle_Miscellaneous {
            get {
                return ResourceManager.GetString("strOptionsTitle_Miscellaneous", resourceCulture);
            }
        }

        public static string strOptionsTitle_OutgoingConnections {
            get {
                return ResourceManager.GetString("strOptionsTitle_OutgoingConnections", resourceCulture);
            }
        }

        public static string strOptionsTitle_ProxySetting {
            get {
                return ResourceManager.GetString("strOptionsTitle_ProxySetting", resourceCulture);
            }
        }

        public static string strOptionsTitle_Security {
            get {
                return ResourceManager.GetString("strOptionsTitle_Security", resourceCulture);
            }
        }

        public static string strOrWithOuterSpaces {
            get {
                return ResourceManager.GetString("strOrWithOuterSpaces", resourceCulture);
            }
        }

        public static string strOS {
            get {
                return ResourceManager.GetString("strOS", resourceCulture);
            }
        }

        public static string strOSPasswordWatermark {
            get {
                return ResourceManager.GetString("strOSPasswordWatermark", resourceCulture);
            }
        }

        public static string strOtherUser {
            get {
                return ResourceManager.GetString("strOtherUser", resourceCulture);
            }
        }

        public static string strOtherUsers {
            get {
                return ResourceManager.GetString("strOtherUsers", resourceCulture);
            }
        }

        public static string strPasswordAbbreviation {
            get {
                return ResourceManager.GetString("strPasswordAbbreviation", resourceCulture);
            }
        }

        public static string strPasswordAndConfirmDoNotMatch {
            get {
                return ResourceManager.GetString("strPasswordAndConfirmDoNotMatch", resourceCulture);
            }
        }

        public static string strPasswordCannotBeEmpty {
            get {
                return ResourceManager.GetString("strPasswordCannotBeEmpty", resourceCulture);
            }
        }

        public static string strPasswordIsInvalid {
            get {
                return ResourceManager.GetString("strPasswordIsInvalid", resourceCulture);
            }
        }

        public static string strPasswordLength {
            get {
                return ResourceManager.GetString("strPasswordLength", resourceCulture);
            }
        }

        public static string strPasswordLifetimeMustBeSpecified {
            get {
                return ResourceManager.GetString("strPasswordLifetimeMustBeSpecified", resourceCulture);
            }
        }

        public static string strPasswordWatermark {
            get {
                return ResourceManager.GetString("strPasswordWatermark", resourceCulture);
            }
        }

        public static string strPasteInvitationLinkHere {
            get {
                return ResourceManager.GetString("strPasteInvitationLinkHere", resourceCulture);
            }
        }

        public static string strPasteMBSinvitationLinkHere {
            get {
                return ResourceManager.GetString("strPasteMBSinvitationLinkHere", resourceCulture);
            }
        }

        public static string strPasteOnRemoteComputer {
            get {
                return ResourceManager.GetString("strPasteOnRemoteComputer", resourceCulture);
            }
        }

        public static string strPastePublicKeyFromClipboard {
            get {
                return ResourceManager.GetString("strPastePublicKeyFromClipboard", resourceCulture);
            }
        }

        public static string strPasteWindowsPassword {
            get {
                return ResourceManager.GetString("strPasteWindowsPassword", resourceCulture);
            }
        }

        public static string strPin {
            get {
                return ResourceManager.GetString("strPin", resourceCulture);
            }
        }

        public static string strPinCopied {
            get {
                return ResourceManager.GetString("strPinCopied", resourceCulture);
            }
        }

        public static string strPinCopyToClipboard {
            get {
                return ResourceManager.GetString("strPinCopyToClipboard", resourceCulture);
            }
        }

        public static string strPinWatermark {
            get {
                return ResourceManager.GetString("strPinWatermark", resourceCulture);
            }
        }

        public static string strPort_Label {
            get {
                return ResourceManager.GetString("strPort_Label", resourceCulture);
            }
        }

        public static string strPortCannotBeEmpty {
            get {
                return ResourceManager.GetString("strPortCannotBeEmpty", resourceCulture);
            }
        }

        public static string strPresenterMachineName {
            get {
                return ResourceManager.GetString("strPresenterMachineName", resourceCulture);
            }
        }

        public static string strPressEnterToCopy {
            get {
                return ResourceManager.GetString("strPressEnterToCopy", resourceCulture);
            }
        }

        public static string strPrintFile {
            get {
                return ResourceManager.GetString("strPrintFile", resourceCulture);
            }
        }

        public static string strProgress {
            get {
                return ResourceManager.GetString("strProgress", resourceCulture);
            }
        }

        public static string strProgressInParts {
            get {
                return ResourceManager.GetString("strProgressInParts", resourceCulture);
            }
        }

        public static string strProVersionRequiredForUnattendedAccess {
            get {
                return ResourceManager.GetString("strProVersionRequiredForUnattendedAccess", resourceCulture);
            }
        }

        public static string strProxySetting_Label {
            get {
                return ResourceManager.GetString("strProxySetting_Label", resourceCulture);
            }
        }

        public static string strProxySetting_Title {
            get {
                return ResourceManager.GetString("strProxySetting_Title", resourceCulture);
            }
        }

        public static string strPublicKeyIsSaved {
            get {
                return ResourceManager.GetString("strPublicKeyIsSaved", resourceCulture);
            }
        }

        public static string strQueue {
            get {
                return ResourceManager.GetString("strQueue", resourceCulture);
            }
        }

        public static string strQuickSupport {
            get {
                return ResourceManager.GetString("strQuickSupport", resourceCulture);
            }
        }

        public static string strReadPublicKeyFromFileFilterString {
            get {
                return ResourceManager.GetString("strReadPublicKeyFromFileFilterString", resourceCulture);
            }
        }

        public static string strRecentLocations {
            get {
                return ResourceManager.GetString("strRecentLocations", resourceCulture);
            }
        }

        public static string strRecording {
            get {
                return ResourceManager.GetString("strRecording", resourceCulture);
            }
        }

        public static string strRecordingON {
            get {
                return ResourceManager.GetString("strRecordingON", resourceCulture);
            }
        }

        public static string strRefreshSmth {
            get {
                return ResourceManager.GetString("strRefreshSmth", resourceCulture);
            }
        }

        public static string strRegisteredTo {
            get {
                return ResourceManager.GetString("strRegisteredTo", resourceCulture);
            }
        }

        public static string strReleaseLicenseMessage {
            get {
                return ResourceManager.GetString("strReleaseLicenseMessage", resourceCulture);
            }
        }

        public static string strReleasingLicenseCaption {
            get {
                return ResourceManager.GetString("strReleasingLicenseCaption", resourceCulture);
            }
        }

        public static string strReleasingLicenseError {
            get {
                return ResourceManager.GetString("strReleasingLicenseError", resourceCulture);
            }
        }

        public static string strRemoteControlAllowed {
            get {
                return ResourceManager.GetString("strRemoteControlAllowed", resourceCulture);
            }
        }

        public static string strRemoteControlDisabled {
            get {
                return ResourceManager.GetString("strRemoteControlDisabled", resourceCulture);
            }
        }

        public static string strRemoteUserRefusedConnection {
            get {
                return ResourceManager.GetString("strRemoteUserRefusedConnection", resourceCulture);
            }
        }

        public static string strRemoteUserRejectedSwitchRolesGeneralRequest {
            get {
                return ResourceManager.GetString("strRemoteUserRejectedSwitchRolesGeneralRequest", resourceCulture);
            }
        }

        public static string strRemoteVersionIsOutOfDate {
            get {
                return ResourceManager.GetString("strRemoteVersionIsOutOfDate", resourceCulture);
            }
        }

        public static string strRemoteVersionIsOutOfDateV2 {
            get {
                return ResourceManager.GetString("strRemoteVersionIsOutOfDateV2", resourceCulture);
            }
        }

        public static string strRemoveComputerIDFromSavedList {
            get {
                return ResourceManager.GetString("strRemoveComputerIDFromSavedList", resourceCulture);
            }
        }

        public static string strRemoveThisComputerID {
            get {
                return ResourceManager.GetString("strRemoveThisComputerID", resourceCulture);
            }
        }

        public static string strReportIssue {
            get {
                return ResourceManager.GetString("strReportIssue", resourceCulture);
            }
        }

        public static string strRequestTrialDialog_Title {
            get {
                return ResourceManager.GetString("strRequestTrialDialog_Title", resourceCulture);
            }
        }

        public static string strResetPinMustBeSpecified {
            get {
                return ResourceManager.GetString("strResetPinMustBeSpecified", resourceCulture);
            }
        }

        public static string strResetPreventInConnOnUaEnabledSet {
            get {
                return ResourceManager.GetString("strResetPreventInConnOnUaEnabledSet", resourceCulture);
            }
        }

        public static string strResetUaEnabledOnPreventInConnSet {
            get {
                return ResourceManager.GetString("strResetUaEnabledOnPreventInConnSet", resourceCulture);
            }
        }

        public static string strRkcModeConfirmation_Text1 {
            get {
                return ResourceManager.GetString("strRkcModeConfirmation_Text1", resourceCulture);
            }
        }

        public static string strRkcModeConfirmation_Text2 {
            get {
                return ResourceManager.GetString("strRkcModeConfirmation_Text2", resourceCulture);
            }
        }

        public static string strRkcModeConfirmation_Text3 {
            get {
                return ResourceManager.GetString("strRkcModeConfirmation_Text3", resourceCulture);
            }
        }

        public static string strRkcModeConfirmation_Text4 {
            get {
                return ResourceManager.GetString("strRkcModeConfirmation_Text4", resourceCulture);
            }
        }

        public static string strRtt {
            get {
                return ResourceManager.GetString("strRtt", resourceCulture);
            }
        }

        public static string strSave {
            get {
                return ResourceManager.GetString("strSave", resourceCulture);
            }
        }

        public static string strSaveAltCodesFileDialog_Title {
            get {
                return ResourceManager.GetString("strSaveAltCodesFileDialog_Title", resourceCulture);
            }
        }

        public static string strSaveQrCodeFileDialog_Title {
            get {
                return ResourceManager.GetString("strSaveQrCodeFileDialog_Title", resourceCulture);
            }
        }

        public static string strSaveScreenResolutionConfirmation {
            get {
                return ResourceManager.GetString("strSaveScreenResolutionConfirmation", resourceCulture);
            }
        }

        public static string strSaveVddStateConfirmation {
            get {
                return ResourceManager.GetString("strSaveVddStateConfirmation", resourceCulture);
            }
        }

        public static string strScaledViewModeTooltip_Text {
            get {
                return ResourceManager.GetString("strScaledViewModeTooltip_Text", resourceCulture);
            }
        }

        public static string strScreenIsSharedWith {
            get {
                return ResourceManager.GetString("strScreenIsSharedWith", resourceCulture);
            }
        }

        public static string strScreenRedrawIsInProgress {
            get {
                return ResourceManager.GetString("strScreenRedrawIsInProgress", resourceCulture);
            }
        }

        public static string strSelectCompany {
            get {
                return ResourceManager.GetString("strSelectCompany", resourceCulture);
            }
        }

        public static string strSend {
            get {
                return ResourceManager.GetString("strSend", resourceCulture);
            }
        }

        public static string strSendingInProgress {
            get {
                return ResourceManager.GetString("strSendingInProgress", resourceCulture);
            }
        }

        public static string strSendRkcToRemoteComputer {
            get {
                return ResourceManager.GetString("strSendRkcToRemoteComputer", resourceCulture);
            }
        }

        public static string strServerInputControlSave {
            get {
                return ResourceManager.GetString("strServerInputControlSave", resourceCulture);
            }
        }

        public static string strServiceKey {
            get {
                return ResourceManager.GetString("strServiceKey", resourceCulture);
            }
        }

        public static string strSessionRecordingTurnedOnOff {
            get {
                return ResourceManager.GetString("strSessionRecordingTurnedOnOff", resourceCulture);
            }
        }

        public static string strSessionRecordingWOParticipants {
            get {
                return ResourceManager.GetString("strSessionRecordingWOParticipants", resourceCulture);
            }
        }

        public static string strSetRemoteServerPublicKeyDescription {
            get {
                return ResourceManager.GetString("strSetRemoteServerPublicKeyDescription", resourceCulture);
            }
        }

        public static string strSetup2FaAltCodesDialog_Title {
            get {
                return ResourceManager.GetString("strSetup2FaAltCodesDialog_Title", resourceCulture);
            }
        }

        public static string strSetup2FaDialog_Title {
            get {
                return ResourceManager.GetString("strSetup2FaDialog_Title", resourceCulture);
            }
        }

        public static string strSetupDownloadInProgress {
            get {
                return ResourceManager.GetString("strSetupDownloadInProgress", resourceCulture);
            }
        }

        public static string strShowAlwaysOnTop {
            get {
                return ResourceManager.GetString("strShowAlwaysOnTop", resourceCulture);
            }
        }

        public static string strShowChatTooltip {
            get {
                return ResourceManager.GetString("strShowChatTooltip", resourceCulture);
            }
        }

        public static string strShowErrors {
            get {
                return ResourceManager.GetString("strShowErrors", resourceCulture);
            }
        }

        public static string strShowNextError {
            get {
                return ResourceManager.GetString("strShowNextError", resourceCulture);
            }
        }

        public static string strShowToolbox {
            get {
                return ResourceManager.GetString("strShowToolbox", resourceCulture);
            }
        }

        public static string strSignUp {
            get {
                return ResourceManager.GetString("strSignUp", resourceCulture);
            }
        }

        public static string strSize {
            get {
                return ResourceManager.GetString("strSize", resourceCulture);
            }
        }

        public static string strSomeoneEnteredPinTooManyTimes {
            get {
                return ResourceManager.GetString("strSomeoneEnteredPinTooManyTimes", resourceCulture);
            }
        }

        public static string strSound_Title {
            get {
                return ResourceManager.GetString("strSound_Title", resourceCulture);
            }
        }

        public static string strSoundOutMuted {
            get {
                return ResourceManager.GetString("strSoundOutMuted", resourceCulture);
            }
        }

        public static string strSpecifyMeeting_WaterMark {
            get {
                return ResourceManager.GetString("strSpecifyMeeting_WaterMark", resourceCulture);
            }
        }

        public static string strStartFreewareDialog_Title {
            get {
                return ResourceManager.GetString("strStartFreewareDialog_Title", resourceCulture);
            }
        }

        public static string strStartMeeting_Button {
            get {
                return ResourceManager.GetString("strStartMeeting_Button", resourceCulture);
            }
        }

        public static string strStartMeetingNow {
            get {
                return ResourceManager.GetString("strStartMeetingNow", resourceCulture);
            }
        }

        public static string strStartNewOutConnection {
            get {
                return ResourceManager.GetString("strStartNewOutConnection", resourceCulture);
            }
        }

        public static string strStateClientCommandLineAccess {
            get {
                return ResourceManager.GetString("strStateClientCommandLineAccess", resourceCulture);
            }
        }

        public static string strStateClientCommandLineAccessRequestInProgress {
            get {
                return ResourceManager.GetString("strStateClientCommandLineAccessRequestInProgress", resourceCulture);
            }
        }

        public static string strStateClientCommandLineAccessStarted {
            get {
                return ResourceManager.GetString("strStateClientCommandLineAccessStarted", resourceCulture);
            }
        }

        public static string strStateClientConnected {
            get {
                return ResourceManager.GetString("strStateClientConnected", resourceCulture);
            }
        }

        public static string strStateClientConnectionInProgress {
            get {
                return ResourceManager.GetString("strStateClientConnectionInProgress", resourceCulture);
            }
        }

        public static string strStateClientConnectionRetry {
            get {
                return ResourceManager.GetString("strStateClientConnectionRetry", resourceCulture);
            }
        }

        public static string strStateClientControlStateConnectionInProgress {
            get {
                return ResourceManager.GetString("strStateClientControlStateConnectionInProgress", resourceCulture);
            }
        }

        public static string strStateClientControlStateConnectionPaused {
            get {
                return ResourceManager.GetString("strStateClientControlStateConnectionPaused", resourceCulture);
            }
        }

        public static string strStateClientControlStateDisconnected {
            get {
                return ResourceManager.GetString("strStateClientControlStateDisconnected", resourceCulture);
            }
        }

        public static string strStateClientControlStateFullControl {
            get {
                return ResourceManager.GetString("strStateClientControlStateFullControl", resourceCulture);
            }
        }

        public static string strStateClientControlStateViewOnly {
            get {
                return ResourceManager.GetString("strStateClientControlStateViewOnly", resourceCulture);
            }
        }

        public static string strStateClientKeyAccepted {
            get {
                return ResourceManager.GetString("strStateClientKeyAccepted", resourceCulture);
            }
        }

        public static string strStateClientKeyRequestInProgress {
            get {
                return ResourceManager.GetString("strStateClientKeyRequestInProgress", resourceCulture);
            }
        }

        public static string strStateClientLoggedIn {
            get {
                return ResourceManager.GetString("strStateClientLoggedIn", resourceCulture);
            }
        }

        public static string strStateClientLoginInProgress {
            get {
                return ResourceManager.GetString("strStateClientLoginInProgress", resourceCulture);
            }
        }

        public static string strStateClientPaused {
            get {
                return ResourceManager.GetString("strStateClientPaused", resourceCulture);
            }
        }

        public static string strStateClientRedirectionInProgress {
            get {
                return ResourceManager.GetString("strStateClientRedirectionInProgress", resourceCulture);
            }
        }

        public static string strStateClientRegistered {
            get {
                return ResourceManager.GetString("strStateClientRegistered", resourceCulture);
            }
        }

        public static string strStateClientStarted {
            get {
                return ResourceManager.GetString("strStateClientStarted", resourceCulture);
            }
        }

        public static string strStateClientUnattendedAccessRemoteStarted {
            get {
                return ResourceManager.GetString("strStateClientUnattendedAccessRemoteStarted", resourceCulture);
            }
        }

        public static string strStateClientUnattendedAccessRemoteStartInProgress {
            get {
                return ResourceManager.GetString("strStateClientUnattendedAccessRemoteStartInProgress", resourceCulture);
            }
        }

        public static string strStateClientUnattendedAccessRequestInProgress {
            get {
                return ResourceManager.GetString("strStateClientUnattendedAccessRequestInProgress", resourceCulture);
            }
        }

        public static string strStateClientUnattendedRegisterAfterSrvShutdownInProgress {
            get {
                return ResourceManager.GetString("strStateClientUnattendedRegisterAfterSrvShutdownInProgress", resourceCulture);
            }
        }

        public static string strStateClientWaitingForDirectConnection {
            get {
                return ResourceManager.GetString("strStateClientWaitingForDirectConnection", resourceCulture);
            }
        }

        public static string strStateConnected {
            get {
                return ResourceManager.GetString("strStateConnected", resourceCulture);
            }
        }

        public static string strStateConnectionInProgress {
            get {
                return ResourceManager.GetString("strStateConnectionInProgress", resourceCulture);
            }
        }

        public static string strStateDisconnected {
            get {
                return ResourceManager.GetString("strStateDisconnected", resourceCulture);
            }
        }

        public static string strStateRegistering {
            get {
                return ResourceManager.GetString("strStateRegistering", resourceCulture);
            }
        }

        public static string strStopMeetingByClientsWarning {
            get {
                return ResourceManager.GetString("strStopMeetingByClientsWarning", resourceCulture);
            }
        }

        public static string strStopMeetingByServerWarning {
            get {
                return ResourceManager.GetString("strStopMeetingByServerWarning", resourceCulture);
            }
        }

        public static string strStopMeetingConfirmation {
            get {
                return ResourceManager.GetString("strStopMeetingConfirmation", resourceCulture);
            }
        }

        public static string strSwitchedToFullControl {
            get {
                return ResourceManager.GetString("strSwitchedToFullControl", resourceCulture);
            }
        }

        public static string strSwitchedToViewOnly {
            get {
                return ResourceManager.GetString("strSwitchedToViewOnly", resourceCulture);
            }
        }

        public static string strSwitchRolesClientConfirmation {
            get {
                return ResourceManager.GetString("strSwitchRolesClientConfirmation", resourceCulture);
            }
        }

        public static string strSwitchRolesServerConfirmation {
            get {
                return ResourceManager.GetString("strSwitchRolesServerConfirmation", resourceCulture);
            }
        }

        public static string strTellPinToAllowConn {
            get {
                return ResourceManager.GetString("strTellPinToAllowConn", resourceCulture);
            }
        }

        public static string strThankYouForFeedback {
            get {
                return ResourceManager.GetString("strThankYouForFeedback", resourceCulture);
            }
        }

        public static string strThis {
            get {
                return ResourceManager.GetString("strThis", resourceCulture);
            }
        }

        public static string strThisPC {
            get {
                return ResourceManager.GetString("strThisPC", resourceCulture);
            }
        }

        public static string strThisVersionIsOutOfDate {
            get {
                return ResourceManager.GetString("strThisVersionIsOutOfDate", resourceCulture);
            }
        }

        public static string strTicket {
            get {
                return ResourceManager.GetString("strTicket", resourceCulture);
            }
        }

        public static string strToggleAlienCanHearButtonTooltip {
            get {
                return ResourceManager.GetString("strToggleAlienCanHearButtonTooltip", resourceCulture);
            }
        }

        public static string strToggleAlienCanSpeakButtonTooltip {
            get {
                return ResourceManager.GetString("strToggleAlienCanSpeakButtonTooltip", resourceCulture);
            }
        }

        public static string strToggleControlEnabledToolTip {
            get {
                return ResourceManager.GetString("strToggleControlEnabledToolTip", resourceCulture);
            }
        }

        public static string strToggleMonitorTooltip {
            get {
                return ResourceManager.GetString("strToggleMonitorTooltip", resourceCulture);
            }
        }

        public static string strTogglePlaybackDeviceMenuTitle {
            get {
                return ResourceManager.GetString("strTogglePlaybackDeviceMenuTitle", resourceCulture);
            }
        }

        public static string strToggleRecordingDeviceMenuTitle {
            get {
                return ResourceManager.GetString("strToggleRecordingDeviceMenuTitle", resourceCulture);
            }
        }

        public static string strTotal {
            get {
                return ResourceManager.GetString("strTotal", resourceCulture);
            }
        }

        public static string strTrialExpiresMessage {
            get {
                return ResourceManager.GetString("strTrialExpiresMessage", resourceCulture);
            }
        }

        public static string strTryToReconnect {
            get {
                return ResourceManager.GetString("strTryToReconnect", resourceCulture);
            }
        }

        public static string strTurnOnCustomPassword {
            get {
                return ResourceManager.GetString("strTurnOnCustomPassword", resourceCulture);
            }
        }

        public static string strType {
            get {
                return ResourceManager.GetString("strType", resourceCulture);
            }
        }

        public static string strTyping {
            get {
                return ResourceManager.GetString("strTyping", resourceCulture);
            }
        }

        public static string strUaDisconnCnf_ConfigPreface {
            get {
                return ResourceManager.GetString("strUaDisconnCnf_ConfigPreface", resourceCulture);
            }
        }

        public static string strUaDisconnCnf_ConfirmPreface {
            get {
                return ResourceManager.GetString("strUaDisconnCnf_ConfirmPreface", resourceCulture);
            }
        }

        public static string strUaDisconnCnf_Text2 {
            get {
                return ResourceManager.GetString("strUaDisconnCnf_Text2", resourceCulture);
            }
        }

        public static string strUaDisconnCnf_Text3 {
            get {
                return ResourceManager.GetString("strUaDisconnCnf_Text3", resourceCulture);
            }
        }

        public static string strUnableCloseApplicationAutomatically {
            get {
                return ResourceManager.GetString("strUnableCloseApplicationAutomatically", resourceCulture);
            }
        }

        public static string strUnattendedAccess {
            get {
                return ResourceManager.GetString("strUnattendedAccess", resourceCulture);
            }
        }

        public static string strUnattendedRequiresEncyptionWarningText {
            get {
                return ResourceManager.GetString("strUnattendedRequiresEncyptionWarningText", resourceCulture);
            }
        }

        public static string strUnix {
            get {
                return ResourceManager.GetString("strUnix", resourceCulture);
            }
        }

        public static string strUnknownOs {
            get {
                return ResourceManager.GetString("strUnknownOs", resourceCulture);
            }
        }

        public static string strUnmute {
            get {
                return ResourceManager.GetString("strUnmute", resourceCulture);
            }
        }

        public static string strUnmuted {
            get {
                return ResourceManager.GetString("strUnmuted", resourceCulture);
            }
        }

        public static string strUntil {
            get {
                return ResourceManager.GetString("strUntil", resourceCulture);
            }
        }

        public static string strUpdateRemoteComputerInViewOnlyMode {
            get {
                return ResourceManager.GetString("strUpdateRemoteComputerInViewOnlyMode", resourceCulture);
            }
        }

        public static string strUploadCanceled {
            get {
                return ResourceManager.GetString("strUploadCanceled", resourceCulture);
            }
        }

        public static string strUploadCompleted {
            get {
                return ResourceManager.GetString("strUploadCompleted", resourceCulture);
            }
        }

        public static string strUploadFiles {
            get {
                return ResourceManager.GetString("strUploadFiles", resourceCulture);
            }
        }

        public static string strUpTo {
            get {
                return ResourceManager.GetString("strUpTo", resourceCulture);
            }
        }

        public static string strUpToDefault {
            get {
                return ResourceManager.GetString("strUpToDefault", resourceCulture);
            }
        }

        public static string strUrlTooltip {
            get {
                return ResourceManager.GetString("strUrlTooltip", resourceCulture);
            }
        }

        public static string strUseAltPauseToControlAccessLevel {
            get {
                return ResourceManager.GetString("strUseAltPauseToControlAccessLevel", resourceCulture);
            }
        }

        public static string strUseCustomPasswordWithUnattendedAccess {
            get {
                return ResourceManager.GetString("strUseCustomPasswordWithUnattendedAccess", resourceCulture);
            }
        }

        public static string strUserEmailMustBeSpecified {
            get {
                return ResourceManager.GetString("strUserEmailMustBeSpecified", resourceCulture);
            }
        }

        public static string strUseRkcLocally {
            get {
                return ResourceManager.GetString("strUseRkcLocally", resourceCulture);
            }
        }

        public static string strUserNameCannotBeEmpty {
            get {
                return ResourceManager.GetString("strUserNameCannotBeEmpty", resourceCulture);
            }
        }

        public static string strUserNameMustBeSpecified {
            get {
                return ResourceManager.GetString("strUserNameMustBeSpecified", resourceCulture);
            }
        }

        public static string strUserNameWatermark {
            get {
                return ResourceManager.GetString("strUserNameWatermark", resourceCulture);
            }
        }

        public static string strUsingManagementConsole {
            get {
                return ResourceManager.GetString("strUsingManagementConsole", resourceCulture);
            }
        }

        public static string strVddTurnedOff {
            get {
                return ResourceManager.GetString("strVddTurnedOff", resourceCulture);
            }
        }

        public static string strVddTurnedOn {
            get {
                return ResourceManager.GetString("strVddTurnedOn", resourceCulture);
            }
        }

        public static string strVeryBad {
            get {
                return ResourceManager.GetString("strVeryBad", resourceCulture);
            }
        }

        public static string strVeryGood {
            get {
                return ResourceManager.GetString("strVeryGood", resourceCulture);
            }
        }

        public static string strVideoPlayerSelectFileDialog_Title {
            get {
                return ResourceManager.GetString("strVideoPlayerSelectFileDialog_Title", resourceCulture);
            }
        }

        public static string strVideoPlayerTitle {
            get {
                return ResourceManager.GetString("strVideoPlayerTitle", resourceCulture);
            }
        }

        public static string strViewCommandLine {
            get {
                return ResourceManager.GetString("strViewCommandLine", resourceCulture);
            }
        }

        public static string strViewOnly {
            get {
                return ResourceManager.GetString("strViewOnly", resourceCulture);
            }
        }

        public static string strWantsToConnect {
            get {
                return ResourceManager.GetString("strWantsToConnect", resourceCulture);
            }
        }

        public static string strWatermarkProblemDescription {
            get {
                return ResourceManager.GetString("strWatermarkProblemDescription", resourceCulture);
            }
        }

        public static string strWebBrowser {
            get {
                return ResourceManager.GetString("strWebBrowser", resourceCulture);
            }
        }

        public static string strWhatIsNew {
            get {
                return ResourceManager.GetString("strWhatIsNew", resourceCulture);
            }
        }

        public static string strWhatManagementConsole {
            get {
                return ResourceManager.GetString("strWhatManagementConsole", resourceCulture);
            }
        }

        public static string strWhatToDo {
            get {
                return ResourceManager.GetString("strWhatToDo", resourceCulture);
            }
        }

        public static string strWindows {
            get {
                return ResourceManager.GetString("strWindows", resourceCulture);
            }
        }

        public static string strWindowsSessionInfo {
            get {
                return ResourceManager.GetString("strWindowsSessionInfo", resourceCulture);
            }
        }

        public static string strWindowsSessionsInfo {
            get {
                return ResourceManager.GetString("strWindowsSessionsInfo", resourceCulture);
            }
        }

        public static string strWindowsSessionWithRaConnectionInfo {
            get {
                return ResourceManager.GetString("strWindowsSessionWithRaConnectionInfo", resourceCulture);
            }
        }

        public static string strWindowsSessionWithRaConnectionInfo_NoUserName {
            get {
                return ResourceManager.GetString("strWindowsSessionWithRaConnectionInfo_NoUserName", resourceCulture);
            }
        }

        public static string strYouAreCurrentlyConnected {
            get {
                return ResourceManager.GetString("strYouAreCurrentlyConnected", resourceCulture);
            }
        }

        public static string strYouCanUnblockConnections {
            get {
                return ResourceManager.GetString("strYouCanUnblockConnections", resourceCulture);
            }
        }

        public static string strYouHaveBeenInvitedForMeeting {
            get {
                return ResourceManager.GetString("strYouHaveBeenInvitedForMeeting", resourceCulture);
            }
        }

        public static string strYouHaveBeenInvitedForSessionWith {
            get {
                return ResourceManager.GetString("strYouHaveBeenInvitedForSessionWith", resourceCulture);
            }
        }

        public static string strYouHaveLatestVersion {
            get {
                return ResourceManager.GetString("strYouHaveLatestVersion", resourceCulture);
            }
        }

        public static string strYourMachineName {
            get {
                return ResourceManager.GetString("strYourMachineName", resourceCulture);
            }
        }

        public static string tbConfigMode_Text {
            get {
                return ResourceManager.GetString("tbConfigMode_Text", resourceCulture);
            }
        }

        public static string tbDontForgetToShareComputerId_Text {
            get {
                return ResourceManager.GetString("tbDontForgetToShareComputerId_Text", resourceCulture);
            }
        }

        public static string tbShareEntireScreen_Text {
            get {
                return ResourceManager.GetString("tbShareEntireScreen_Text", resourceCulture);
            }
        }

        public static string tbShareSpecificApplication_Text {
            get {
                return ResourceManager.GetString("tbShareSpecificApplication_Text", resourceCulture);
            }
        }

        public static string tooltipActivateConnectionWindow {
            get {
                return ResourceManager.GetString("tooltipActivateConnectionWindow", resourceCulture);
            }
        }

        public static string tooltipSelectMonitorToShare {
            get {
                return ResourceManager.GetString("tooltipSelectMonitorToShare", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap warn {
            get {
                object obj = ResourceManager.GetObject("warn", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static string watermarkEmailAddress {
            get {
                return ResourceManager.GetString("watermarkEmailAddress", resourceCulture);
            }
        }

        public static string watermarkNoMessagesYet {
            get {
                return ResourceManager.GetString("watermarkNoMessagesYet", resourceCulture);
            }
        }

        public static string watermarkTypeCommandHere {
            get {
                return ResourceManager.GetString("watermarkTypeCommandHere", resourceCulture);
            }
        }

        public static string watermarkTypeMessageHere {
            get {
                return ResourceManager.GetString("watermarkTypeMessageHere", resourceCulture);
            }
        }
    }
}

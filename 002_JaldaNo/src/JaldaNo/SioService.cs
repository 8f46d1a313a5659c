#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalroLio.Common;
using GalroLio.Common.ManagedSystem;
using GalroLio.CommonHelpers;
using Newtonsoft.Json.Linq;
using GalroLio.Common.Properties;
using GalroLio.WinApi;
using Quobject.SocketIoClientDotNet.Client;
using Quobject.EngineIoClientDotNet.Client;
using Quobject.EngineIoClientDotNet.ComponentEmitter;

#endregion

namespace JaldaNo
{
    public class SioService : RaSioBase
    {
        #region Class properties and fields

        private const string                ClsName             = "SioService";
        private readonly SioServiceIdentity _identity           = new SioServiceIdentity();
        private readonly ServiceIncomingConnections
                                            _incomingConnections= new ServiceIncomingConnections();
        private ISioServiceEventsHandler    _eventsHandler;
        private RaReconnectionControl       _reconnectionControl;
        private readonly SioConnectDataControl
                                            _connectDataControl;

        private bool                        _disposed;

        public ServiceIncomingConnection    IncomingConnection      => _incomingConnections.GetActive();
        public bool                         IncomingConnectionsExist=> _incomingConnections.Exist;

        #endregion
        
        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        private readonly SysCmdInterfaceControl _sysCmdControl = new(); // remote Command Line "interface"

        #region Public
        public SioService() : base(false, ClsName)
        {
            _connectDataControl = new SioConnectDataControl(this);
            SioEncryption.SetManualMode();
            InitReconnectionControl();
        }

        public void SetEventsHandler(ISioServiceEventsHandler eventsHandler )
        {
            _eventsHandler = eventsHandler;
            if (eventsHandler == null) return;
            _connectDataControl.UseServiceConnectData();
        }

        #endregion

        #region Public socket io methods

        private void InitReconnectionControl()
        {
            _reconnectionControl = new RaReconnectionControl(true, () =>
                                                                   {
                                                                       Logger.Notice("Service reconnection attempt...");
                                                                       EnsureRegister();
                                                                   }, ClsName);
        }

        public void OnPowerResume()
        {
            _reconnectionControl?.OnPowerResume();
        }

        public void EnsureRegister()
        {
            try
            {
                if (State != SioState.Initial) return; // already connected/connecting
                SetState(SioState.Connecting, string.Empty);
                Connect();
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(EnsureRegister)}", e);
            }
        }

        public void Terminate()
        {
            // Exit Sys Command Line "interface"
            if(OperatingSystem.IsWindows()) _sysCmdControl.Exit();
            _reconnectionControl.Stop();
            Disconnect();
        }

        #endregion

        #region Private socket io methods
        protected override void IoSocketEventHandlersInit()
        {
            try
            {
                base.IoSocketEventHandlersInit();
                IoSocket.On("SCREGSRV"      , OnRegisterService);
                IoSocket.On("SCKEYREQ"      , OnKeyRequest);
                IoSocket.On("SCCLDISCONN"   , OnClientDisconnect);
                // Unattended Remote Access
                IoSocket.On("SCUAREQ"       , OnUnattendedAccessRequest);
                IoSocket.On("SCUALOGRESP"   , OnUnattendedAccessLogin);
                IoSocket.On("SCUALOG2FARESP", OnUnattendedAccessLogin2Fa);
                IoSocket.On("SCUACRED"      , OnUnattendedAccessCredentials);
                // Remote Command Line "interface"
                IoSocket.On("SCCLREQ"       , OnCommandLineAccessRequest);
                IoSocket.On("SCCLCMD"       , OnCommandLineCommand);
                IoSocket.On("SCCLCANCELCMD" , OnCommandLineCancelCommand);
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(IoSocketEventHandlersInit)}", e);
            }
        }

        
        protected override void OnSocketConnect()
        {
            _reconnectionControl.OnConnect();
            SetState(SioState.Connected, string.Empty);
            if(OperatingSystem.IsMacOS()) SetPreventPingTimeoutMode(true);
            SendRegistrationRequest();
        }
        
        protected override void OnSocketConnectError(object data)
        {
            OnDisconnect(data);
        }

        protected override void OnSocketDisconnect(object data)
        {
            OnDisconnect(data);
        }


        private void OnDisconnect(object data)
        {
            try
            {
                if(State == SioState.Registered) _connectDataControl.FreeServiceConnectData();
                SetState(SioState.Initial, data == null ? string.Empty : data.ToString());
                _incomingConnections.Terminate(null);
                SioEncryption.Clear();
                _reconnectionControl.OnDisconnect();
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(OnDisconnect)}", e);
            }
        }


        protected override void OnSocketExpectingPingTimeout() 
        {
            ReplaceSocket();    // on SioService - drop entire socket and reconnect completely 
        }

        #endregion

        #region Event handlers
        private void OnRegisterService(object data)
        {
            try
            {
                var jData    = (JObject)data;
                var siteUri  = new RaNodeLocation((JObject)jData["location"]);
                if (siteUri.IsValid())
                {
                    Logger.Notice($"{nameof(OnRegisterService)} located at {siteUri}");
                    siteUri.RenamePublicIp(ConfigServerHostName);
                    UpdateServerUri(siteUri);
                    _connectDataControl.SetServiceConnectData();
                }
                
                if (!(bool)jData["result"])
                {
                    var (errorCode, errMsg) = SioError.Parse(jData, Resources.strRegError_Unspecified);
                    Logger.Notice($"{nameof(OnRegisterService)} got error {errorCode}: {errMsg}");
                    if (errorCode == SioErrorCode.NODE_NOT_FOUND)
                    {
                        RaConfig.Instance.ServerConfig.GenerateNewId();
                        RaConfig.Instance.Save();
                        SendRegistrationRequest();
                        return;
                    }
                    
                    Disconnect(string.Format(Resources.strServiceRegistrationFailed, errMsg));
                    return;
                }
                SetState(SioState.Registered, string.Empty);
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(OnRegisterService)}", e);
                Disconnect(string.Format(Resources.strServiceRegistrationFailed, e.Message));
            }
        }

        private void OnKeyRequest(object data)
        {
            var    result      = true;
            var    uaErrorCode = RaUaErrorCode.Success;

            string clientId    = null;
            try
            {
                var byteDataEx  = new ByteArrayExtractor((byte[])data);
                clientId        = byteDataEx.GetString(typeof(byte));
                var encryptionKey = byteDataEx.GetBytes(typeof(int));
                var encryptionKeyRequired = encryptionKey.Length != 0;

                var region      = byteDataEx.CanExtract(sizeof(byte))
                                                  ? byteDataEx.GetString(typeof(byte)) : string.Empty;


                Logger.Notice($"{nameof(SioService)}.{nameof(OnKeyRequest)} from {clientId}");
                if (encryptionKeyRequired != RaConfig.Instance.ServerConfig.IsEncryptionRequired)
                {
                    result      = false;
                    uaErrorCode = encryptionKeyRequired ? RaUaErrorCode.EncryptionRequired : RaUaErrorCode.NoValidEncryptionKey;
                }
                else
                {
                    SioEncryption.Enabled = false;
                    byte[] clientKey = null;
                    if (encryptionKeyRequired)
                    {
                        clientKey = RaRsaEncryptions.Instance.Decrypt(encryptionKey);
                        if (clientKey == null || clientKey.Length == 0) 
                        {
                            result   = false;
                            uaErrorCode = RaUaErrorCode.NoValidEncryptionKey;
                        }
                    }
                    if (uaErrorCode == RaUaErrorCode.Success)
                    {
                        var incomingConnection = _incomingConnections.StartNew(clientId, region);
                        if (encryptionKeyRequired)
                        {
                            SioEncryption.Enabled = true;
                            incomingConnection.EncryptionKeyIndex = SioEncryption.AddKey(clientKey);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(OnKeyRequest)}", e);
                uaErrorCode = RaUaErrorCode.Unhandled;
            }
            if(!string.IsNullOrEmpty(clientId))SendKeyResponse(clientId, result, uaErrorCode);
        }


        private void OnLoginRequestProcessAttempts(ServiceIncomingConnection incomingConnection, string procName, bool result, out bool banned)
        {
            banned = false;
            var loginAttempts = RaConfig.Instance.ServerConfig.Password.LoginAttempts;
            if (result)
            {
                loginAttempts.OnSuccess();
            }
            else
            {
                loginAttempts.OnFail(procName + ", from " + incomingConnection.ClientId);
                banned = loginAttempts.AreBanned();
            }

            RaConfig.Instance.Save();
        }

        private void OnClientDisconnect(object data)
        {
            try
            {
                var jData    = (JObject)data;
                var clientId = jData["clientId"].ToString();
                Logger.Notice($"{nameof(SioService)}.{nameof(OnClientDisconnect)} {clientId}");

                var connection = _incomingConnections.GetByClientId(clientId);
                if (connection == null) return;
                
                _incomingConnections.Remove(connection);

                if (!_incomingConnections.Exist) // Last connection finished
                {
                    SioEncryption.Clear();
                    // Exit Sys Command Line "interface"
                    if(OperatingSystem.IsWindows()) _sysCmdControl.Exit();
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(OnClientDisconnect)}", e);
            }
        }

        private void OnUnattendedAccessRequest(object data)
        {
            try
            {
                if (!ValidateUnattendedAccessRequest(data, out var byteDataEx, out var clientId, out var incomingConnection))
                {
                    Logger.Notice($"{nameof(SioService)}.{nameof(OnUnattendedAccessRequest)} from {clientId}, request is invalid");
                    return;
                }

                Logger.Notice($"{nameof(SioService)}.{nameof(OnUnattendedAccessRequest)} from {clientId}");

                var sysInfo               = byteDataEx.GetString(typeof(short));
                incomingConnection.ClientIdentity = new SioClientIdentity()
                {
                    SystemInfo            = RaSystemInfo  .FromStringNoNull(sysInfo, true),
                };
                byteDataEx.GetString(typeof(short)); // Off. Version/Build (Ignored, see incomingConnection.ClientIdentity.VersionInfo)
                incomingConnection.ClientIdentity.VersionInfo = RaVersionInfo .FromString(byteDataEx.GetString(typeof(short)));
                incomingConnection.ClientIdentity.MibeLorUserIdentity = MibeLorUserIdentity.FromStringNoNull(byteDataEx.GetString(typeof(short)), true);
                if (byteDataEx.CanExtract(sizeof(short)))
                {
                    incomingConnection.ClientIdentity.ProviderInfo = ProviderInfo.FromString(byteDataEx.GetString(typeof(short)));
                    incomingConnection.IsManaged =  incomingConnection.ClientIdentity.ProviderInfo.IsSet;
                }
                
                var reasonCode = ValidateIncomingConnection(incomingConnection);
                if (reasonCode != RaUaErrorCode.Success)
                {
                    SendUnattendedAccessDecline(clientId, reasonCode);
                    return;
                }

                
                incomingConnection.CustomPasswordEntered = !RaConfig.Instance.ServerConfig.CustomPasswords.IsSet;
                incomingConnection.Code2FaEntered        = !RaConfig.Instance.ServerConfig.TwoFa.EnabledExt;
                if (!incomingConnection.CustomPasswordEntered || !incomingConnection.Code2FaEntered)
                {
                    // Check ban state
                    if (RaConfig.Instance.ServerConfig.Password.LoginAttempts.AreBanned())
                    {
                        SendUnattendedAccessDecline(clientId, RaUaErrorCode.TooManyInvalidLoginAttempts);
                        return;
                    }
                }
                
                OnUnattendedAccessPrimaryHandshakeCompleted(incomingConnection);
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(OnUnattendedAccessRequest)}", e);
            }
        }

        private RaUaErrorCode ValidateIncomingConnection(ServiceIncomingConnection incomingConnection)
        {
            var result = RaUaErrorCode.Success;
            if (RaConfig.Instance.ServerConfig.CustomPasswords.IsSet &&
                incomingConnection.ClientIdentity.VersionInfo == null)
            {
                return RaUaErrorCode.LoginCredentialsRequiredButNotSupportedByClient;
            }

            if (RaConfig.Instance.ServerConfig.TwoFa.EnabledExt)
            {
                if (incomingConnection.ClientIdentity.VersionInfo == null ||
                    !incomingConnection.ClientIdentity.VersionInfo
                                       .Supports2Fa(incomingConnection.ClientIdentity.SystemInfo.SystemId))
                {
                    return RaUaErrorCode.Unsupported2FaRequiredButNotSupportedByClient;
                }
            }

            if (incomingConnection.IsManaged)
            {
                switch (incomingConnection.ClientIdentity.ValidateManagedInvokeTokenExistence())
                {
                    case RaConnectionErrorCode.ManagedInvokeTokenNotFound:
                        return RaUaErrorCode.ManagedInvokeTokenNotFound;
                    case RaConnectionErrorCode.ManagedInvokeTokenExpired:
                        return RaUaErrorCode.ManagedInvokeTokenExpired;
                }
                incomingConnection.ClientIdentity.ValidateManagedInvokeTokenConfig
                                   (ConnectionsState.Instance.Unattended.MsInvokeTokens.Validate);
            }

            return result;
        }

        private void OnUnattendedAccessCredentials(object data)
        {
            var procName = $"{nameof(SioService)}.{nameof(OnUnattendedAccessCredentials)}";
            try
            {
                var isValid = ValidateUnattendedAccessRequest(data, out var byteDataEx, out var clientId, out var incomingConnection);
                var logMsg  = procName + " from " + clientId;
                if (!isValid)
                {
                    Logger.Notice(logMsg + ": request is invalid");
                    return;
                }

                if (!byteDataEx.GetBool())
                {
                    Logger.Notice(logMsg + ": cancellation");
                    // do nothing just exit
                    return;
                }

                Logger.Notice(logMsg + ": processing");
                var userName          = byteDataEx.GetString(typeof(int));
                var userPassword      = byteDataEx.GetString(typeof(int));
                if (byteDataEx.CanExtract(sizeof(byte)))
                {
                    incomingConnection.JoinSessionMode.IsSet = byteDataEx.GetBool();
                    if (incomingConnection.JoinSessionMode.IsSet)
                    {
                        incomingConnection.CustomPasswordEntered = true; // OS login credentials are entering in join mode
                    }
                }

                var result = _eventsHandler.OnUnattendedAccessCredentials(incomingConnection.CommandLineMode, incomingConnection.JoinSessionMode.IsSet, userName, userPassword);
                if (result == RaUaErrorCode.Success)
                {
                    OnUnattendedAccessCredentialsSuccess(incomingConnection);
                }
                else
                {
                    if (!incomingConnection.CommandLineMode)
                    {
                        SendUnattendedAccessDecline(clientId, result);
                    }
                    else
                    {
                        SendCommandLineAccessResponse(clientId, false, result);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(procName, e);
            }
        }


        private void OnUnattendedAccessLogin(object data)
        {
            try
            {
                if (!ValidateUnattendedAccessRequest(data, out var byteDataEx, out var clientId, out var incomingConnection))
                {
                    Logger.Notice($"{nameof(SioService)}.{nameof(OnUnattendedAccessLogin)} from {clientId}: request is invalid");
                    return;
                }

                var customPassword    = byteDataEx.GetString(typeof(byte));
                var reason            = RaUaErrorCode.Success;
                var isValid           = RaConfig.Instance.ServerConfig.CustomPasswords.Validate(customPassword);
                OnLoginRequestProcessAttempts(incomingConnection, $"{nameof(SioService)}.{nameof(OnUnattendedAccessLogin)}", isValid, out var banned);
                if (!isValid)
                {
                    reason            = banned ? RaUaErrorCode.TooManyInvalidLoginAttempts : RaUaErrorCode.PasswordNonExistent;
                }
                
                if (isValid)
                {
                    incomingConnection.CustomPasswordEntered = true;
                    if (!incomingConnection.Code2FaEntered)
                    {
                        SendUnattendedAccessLogin2FaRequest(clientId);
                        return;
                    }
                    OnLoginSuccess(incomingConnection);
                }
                else
                {
                    OnLoginFailure(incomingConnection, reason);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(OnUnattendedAccessLogin)}", e);
            }
        }

        private void OnUnattendedAccessLogin2Fa(object data)
        {
            try
            {
                if (!ValidateUnattendedAccessRequest(data, out var byteDataEx, out var clientId, out var incomingConnection))
                {
                    Logger.Notice($"{nameof(SioService)}.{nameof(OnUnattendedAccessLogin2Fa)} from {clientId}: request is invalid");
                    return;
                }

                var isValid   = RaGoogleAuthenticator.Validate(byteDataEx.GetString(typeof(byte)), out var error);
                var banned    = false;
                if (!string.IsNullOrEmpty(error))
                {
                    Logger.Notice($"{nameof(SioService)}.{nameof(OnUnattendedAccessLogin2Fa)} validation error: {error}");
                }
                else
                {
                    OnLoginRequestProcessAttempts(incomingConnection, $"{nameof(SioService)}.{nameof(OnUnattendedAccessLogin2Fa)}", isValid, out banned);
                }

                if (isValid)
                {
                    incomingConnection.Code2FaEntered = true;
                    OnLoginSuccess(incomingConnection);
                }
                else
                {
                    OnLoginFailure(incomingConnection, banned
                                                               ? RaUaErrorCode.TooManyInvalidLoginAttempts
                                                               : RaUaErrorCode.Invalid2FaCode);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(OnUnattendedAccessLogin2Fa)}", e);
            }
        }


        private void OnLoginSuccess(ServiceIncomingConnection incomingConnection)
        {
            incomingConnection.LoggedIn = true;
            if (!incomingConnection.CommandLineMode)
            {
                SendUnattendedAccessConfirmation(incomingConnection);
                return;
            }

            if (OperatingSystem.IsWindows())
            {
                DeactivateConnection(_incomingConnections.GetActive());
                var errorCode = RaUaErrorCode.Success;
                var result = _sysCmdControl.EnsureStart(incomingConnection.SysCmdApplication,
                                                        SendCommandLineOutput, 
                                                        incomingConnection.ClientIdentity.SystemInfo,
                                                        ref errorCode);
                SendCommandLineAccessResponse(incomingConnection.ClientId, result, errorCode);
                return;
            }
            SendUnattendedAccessDecline(incomingConnection.ClientId, RaUaErrorCode.RemoteCmdUnsupported);
        }


        private void OnLoginFailure(ServiceIncomingConnection incomingConnection, RaUaErrorCode uaErrorCode)
        {
            if (!incomingConnection.CommandLineMode)
            {
                SendUnattendedAccessDecline(incomingConnection.ClientId, uaErrorCode);
                return;
            }
            SendCommandLineAccessResponse(incomingConnection.ClientId, false, uaErrorCode);
        }

        private void OnCommandLineAccessRequest(object data)
        {
            string clientId = null;
            try
            {
                var byteDataEx = new ByteArrayExtractor(SioEncryption.Decrypt((byte[])data));
                clientId       = byteDataEx.GetString(typeof(byte));
                if (!OperatingSystem.IsWindows())
                {
                    SendCommandLineAccessResponse(clientId, false, RaUaErrorCode.RemoteCmdUnsupported);
                    return;
                }

                var  incomingConnection = _incomingConnections.GetByClientId(clientId);
                if (incomingConnection == null)
                {
                    SendCommandLineAccessResponse(clientId, false, RaUaErrorCode.ConnectionNotExistOnService);
                    return;
                } 

                if (!Enum.TryParse(byteDataEx.GetShort().ToString(), out SysCmdApplication application))
                {
                    application = SysCmdApplication.Default;
                }

                Logger.Notice($"{nameof(SioService)}.{nameof(OnCommandLineAccessRequest)} for {clientId}, app={application}");

                var sysInfo           = byteDataEx.GetString(typeof(short));
                var sioIdentity = new SioClientIdentity
                             {
                                 SystemInfo    = RaSystemInfo  .FromStringNoNull(sysInfo, true),
                             };
                var versionInfo       = byteDataEx.GetString(typeof(short));
                sioIdentity.VersionInfo = RaVersionInfo .FromStringWithFeaturesResolve(
                                                                                       versionInfo, 
                                                                                       sioIdentity.SystemInfo.SystemId
                                                      );
                sioIdentity.MibeLorUserIdentity = MibeLorUserIdentity.FromStringNoNull(byteDataEx.GetString(typeof(short)), true);
                sioIdentity.ProviderInfo = ProviderInfo.FromString(byteDataEx.GetString(typeof(short)));
                byteDataEx.GetBool();               // invokeTokenPresent - ignore - check will be done if IsManaged
                       
                incomingConnection.IsManaged           =  sioIdentity.ProviderInfo.IsSet;
           
                if (!RaConfig.Instance.ServerConfig.CommandLineAccessEnabledExt)
                {
                    SendCommandLineAccessResponse(clientId, false, RaUaErrorCode.RemoteCmdDisabled);
                    return;
                }

                incomingConnection.ClientIdentity = sioIdentity;
                
                incomingConnection.CommandLineMode    = true;
                incomingConnection.SysCmdApplication  = application;
                    
                var reasonCode = ValidateIncomingConnection(incomingConnection);
                if (reasonCode != RaUaErrorCode.Success)
                {
                    SendCommandLineAccessResponse(clientId, false, reasonCode);
                    return;
                }
                
                incomingConnection.CustomPasswordEntered = !RaConfig.Instance.ServerConfig.CustomPasswords.IsSet;
                incomingConnection.Code2FaEntered        = !RaConfig.Instance.ServerConfig.TwoFa.EnabledExt; // ignore 2fa if Cmd Line feature is disabled
                if (!incomingConnection.CustomPasswordEntered || !incomingConnection.Code2FaEntered)
                {
                    // Check ban state
                    if (RaConfig.Instance.ServerConfig.Password.LoginAttempts.AreBanned())
                    {
                        SendCommandLineAccessResponse(clientId, false, RaUaErrorCode.TooManyInvalidLoginAttempts);
                        return;
                    }
                }
                    
                SendUnattendedAccessLoggedOnUsers(incomingConnection, new List<string>());
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(OnCommandLineAccessRequest)}", e);
                SendCommandLineAccessResponse(clientId, false, RaUaErrorCode.Unhandled);
            }
        }

        private void OnCommandLineCommand(object data)
        {
            if (!OperatingSystem.IsWindows()) return;
            try
            {
                if (!ValidateCommandLineCommand(data, out var byteDataEx)) return;

                var command   = byteDataEx.GetString(typeof(int));
                _sysCmdControl.Execute(command);
                _sysCmdControl.OnCommandLineUpdate(command);
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(OnCommandLineCommand)}", e);
            }
        }

        private void OnCommandLineCancelCommand(object data)
        {
            if (!OperatingSystem.IsWindows()) return;
            try
            {
                if (!ValidateCommandLineCommand(data, out _)) return;
                _sysCmdControl.Break();
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(OnCommandLineCancelCommand)}", e);
            }
        }
        #endregion

        #region Private
        private void SendRegistrationRequest()
        {
            try
            {
                _identity.ServerId        = RaConfig.Instance.ServerConfig.Id; 
                var result                = new JObject
                                            {
                                                ["serverId"]      = _identity.ServerId,
                                                ["hardwareId"]    = _identity.MibeLorUserIdentity.HardwareId,
                                                ["eMail"]         = _identity.MibeLorUserIdentity.EMail,
                                                ["systemInfo"]    = _identity.SystemInfo    .ToJObject(),
                                                ["versionInfo"]   = _identity.VersionInfo   .ToJObject()
                                            };
                IoSocket.EmitExt("SCREGSRV", result);
                SetState(SioState.Registering, string.Empty);
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(SendRegistrationRequest)}", e);
            }
        }

        private void SendKeyResponse(string clientId, bool result, RaUaErrorCode uaErrorCode)
        {
            try
            {
                var byteDataBlder   = new ByteArrayBuilder();
                byteDataBlder       .AppendBool(result);
                var errorDescription= result ? String.Empty 
                                       : RaUaErrors.GetDsc(uaErrorCode);
                byteDataBlder       .AppendString(errorDescription, typeof(int));
                byteDataBlder       .AppendInt((int)uaErrorCode);
                byteDataBlder       .AppendString((new RaSystemInfo(false)).ToString(), typeof(short));
                byteDataBlder       .AppendString(_identity.VersionInfo.ToString(), typeof(short));

                var resp            = new JObject
                                      {
                                          ["clientId"]= clientId,
                                          ["data"]    = byteDataBlder.Data()
                                      };
                IoSocket.EmitExt("SCKEYRESP", resp);
                var errorLogInfo    = result ? null : ", " + errorDescription;
                Logger.Notice($"{nameof(SioService)}.{nameof(SendKeyResponse)} for {clientId}: {result}{errorLogInfo}");
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(SendKeyResponse)}", e);
            }
        }

        private void SendUnattendedAccessLoginRequest(string clientId)
        {
            var request            = new JObject
                                     {
                                         ["clientId"] = clientId,
                                     };

            IoSocket.EmitExt("SCUALOGREQ", request);
            Logger.Notice($"{nameof(SioService)}.{nameof(SendUnattendedAccessLoginRequest)} for {clientId}");
        }
        private void SendUnattendedAccessLogin2FaRequest(string clientId)
        {
            var request            = new JObject
                                     {
                                         ["clientId"] = clientId,
                                     };

            IoSocket.EmitExt("SCUALOG2FAREQ", request);
            Logger.Notice($"{nameof(SioService)}.{nameof(SendUnattendedAccessLogin2FaRequest)} for {clientId}");
        }



        private void SendUnattendedAccessDecline(string clientId, RaUaErrorCode uaErrorCode)
        {
            try
            {
                SendUnattendedAccessResponse(clientId, false, null, uaErrorCode);
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(SendUnattendedAccessDecline)}", e);
            }
        }
        
        private void SendUnattendedAccessConfirmation(ServiceIncomingConnection incomingConnection)
        {
            try
            {
                DeactivateConnection(_incomingConnections.GetActive());
                incomingConnection.IsActive = true;
                if (_eventsHandler.CaseForceJoinSessionMode()) 
                {
                    incomingConnection.JoinSessionMode.Update(true, RaConfig.Instance.ServerConfig.JoinSessionMode);
                }
                SendUnattendedAccessResponse(incomingConnection.ClientId, true, incomingConnection.JoinSessionMode, RaUaErrorCode.Success);
                _eventsHandler.OnUnattendedAccessConfirmed(incomingConnection.ClientId, incomingConnection.JoinSessionMode.IsSet);
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(SendUnattendedAccessConfirmation)}", e);
            }
        }

        private void SendUnattendedAccessResponse(string clientId, bool result, 
                                                  UnattendedJoinSessionMode joinSessionMode,
                                                  RaUaErrorCode uaErrorCode)
        {
            var byteDataBlder = new ByteArrayBuilder();
            byteDataBlder.AppendBool(result);
            byteDataBlder.AppendInt((int)uaErrorCode);
            joinSessionMode ??= UnattendedJoinSessionMode.FromString(null);
            byteDataBlder.AppendBool(joinSessionMode.IsSet);
            byteDataBlder.AppendByte((byte)joinSessionMode.Mode);   // JoinSessionMode
            var resp      = new JObject
                            {
                                ["clientId"] = clientId,
                                ["data"]     = ConditionalEncrypt(_incomingConnections.GetByClientId(clientId), byteDataBlder.Data()),
                            };
            IoSocket.EmitExt("SCUARESP", resp);
            Logger.Notice($"{ClsName}.{nameof(SendUnattendedAccessResponse)} for {clientId}: {result}{(!result ? $", {uaErrorCode.ToString()}" : string.Empty)}");
        }

        private void OnUnattendedAccessPrimaryHandshakeCompleted(ServiceIncomingConnection incomingConnection)
        {
            const string procName = $"{nameof(SioService)}.{nameof(OnUnattendedAccessPrimaryHandshakeCompleted)}";
            new Thread(() =>
                       {
                           try
                           {
                               _eventsHandler.OnUnattendedAccessRequest(incomingConnection, out var loggedOnUserNames, out var loggedOnUserWithRaInConnectionIndex, out var winAutologon);
                               var procNameWithClientId = procName + "(" + incomingConnection.ClientId + ")";
                               if (!(loggedOnUserNames?.Count > 0))
                               {
                                   OnUnattendedAccessCredentialsSuccess(incomingConnection);
                                   return;
                               }

                               var jointForceMode = false;
                               if (winAutologon && OperatingSystem.IsWindows())
                               {
                                   jointForceMode = true;
                                   Logger.Notice(procNameWithClientId + ": Windows Autologon mode detected");
                               }

                               if (incomingConnection.IsManaged &&
                                   incomingConnection.ClientIdentity.ProviderInfo.Config.JoinSessionWithoutConfirmation)
                               {
                                   jointForceMode = true;
                                   incomingConnection.JoinSessionMode.Mode = JoinSessionMode.MonitorAndControl;
                                   Logger.Notice(procNameWithClientId + ": privileged join mode detected");
                               }

                               if (jointForceMode)
                               {
                                   var clientVersionSupportsForceJoin = true;
                                   switch (incomingConnection.ClientIdentity.SystemInfo.SystemId)
                                   {
                                       case RaSystemId.Linux:
                                       case RaSystemId.Linux32Bit:
                                       case RaSystemId.FreeBsd:
                                       case RaSystemId.FreeBsd32Bit:
                                           clientVersionSupportsForceJoin = incomingConnection.ClientIdentity.VersionInfo.Supports(VersionFeatures.ForceJoinSessionModeOsCheck);
                                           break;
                                   }

                                   if (!clientVersionSupportsForceJoin)
                                   {
                                       Logger.Notice(procNameWithClientId + ": client does not support forced join mode");
                                       SendUnattendedAccessDecline(incomingConnection.ClientId, RaUaErrorCode.ManagedModeUnsupportedByClient);
                                       return;
                                   }

                                   if (loggedOnUserNames.Count > 1 &&
                                       loggedOnUserWithRaInConnectionIndex < 0 &&
                                       incomingConnection.ClientIdentity.VersionInfo.Supports(VersionFeatures.UnattendedAccessLoggedOnUsersExt))
                                   {
                                       SendUnattendedAccessLoggedOnUsers(incomingConnection, loggedOnUserNames);
                                       return;
                                   }


                                   incomingConnection.JoinSessionMode.IsSet = true;
                                   var userName      = loggedOnUserWithRaInConnectionIndex >= 0 
                                                           ? loggedOnUserNames[loggedOnUserWithRaInConnectionIndex] 
                                                           : null;
                                   var uaErrorCode = _eventsHandler.OnUnattendedAccessCredentials(false, true, userName, null);
                                   if (uaErrorCode == RaUaErrorCode.Success)
                                   {
                                       OnLoginSuccess(incomingConnection);
                                   }
                                   else
                                   {
                                       SendUnattendedAccessDecline(incomingConnection.ClientId, uaErrorCode);
                                   }

                                   return;
                               }

                               SendUnattendedAccessLoggedOnUsers(incomingConnection, loggedOnUserNames, loggedOnUserWithRaInConnectionIndex);
                           }
                           catch (Exception e)
                           {
                               Logger.Error(procName, e);
                           }
                       }).Start();
        }

        public  void SendUnattendedAccessLoggedOnUsers(ServiceIncomingConnection incomingConnection, List<string> loggedOnUserNames, int loggedOnUserWithRaInConnectionIndex = -1)
        {
            try
            {
                var byteDataBlder = new ByteArrayBuilder();
                var masked        = !incomingConnection.IsManaged;

                var loggedOnUserNamesString = String.Join(";", masked ? loggedOnUserNames.Select(item => "#") : loggedOnUserNames);
                byteDataBlder      .AppendString(loggedOnUserNamesString, typeof(int));
                byteDataBlder      .AppendInt(loggedOnUserWithRaInConnectionIndex);
                var resp           = new JObject
                                     {
                                         ["clientId"] = incomingConnection.ClientId,
                                         ["data"]     = ConditionalEncrypt(incomingConnection, byteDataBlder.Data()),
                                     };
                IoSocket.EmitExt("SCUAUSERS", resp);
                Logger.Notice($"{nameof(SioService)}.{nameof(SendUnattendedAccessLoggedOnUsers)} for {incomingConnection.ClientId}: {loggedOnUserNamesString}, userWithRaInConnIndex={loggedOnUserWithRaInConnectionIndex}");
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(SendUnattendedAccessLoggedOnUsers)}", e);
            }
        }

        private void OnUnattendedAccessCredentialsSuccess(ServiceIncomingConnection incomingConnection)
        {
            if (!incomingConnection.CustomPasswordEntered)
            {
                // login required
                SendUnattendedAccessLoginRequest(incomingConnection.ClientId);
                return;
            }

            if (!incomingConnection.Code2FaEntered)
            {
                // 2FA required
                SendUnattendedAccessLogin2FaRequest(incomingConnection.ClientId);
                return;
            }

            OnLoginSuccess(incomingConnection);
        }

        public void SendUnattendedAccessStartResult(string clientId, bool result, RaUaErrorCode uaErrorCode)
        {
            var incomingConn = _incomingConnections.GetActive();
            if (incomingConn == null || incomingConn.ClientId != clientId) return;
            
            SendUnattendedAccessStartResult(result, uaErrorCode);
        }
        public void SendUnattendedAccessStartResult(bool result, RaUaErrorCode uaErrorCode)
        {
            try
            {
                var incomingConn = _incomingConnections.GetActive();
                if (incomingConn == null) return;
                var byteDataBlder = new ByteArrayBuilder();
                byteDataBlder.AppendBool(result);
                byteDataBlder.AppendInt((int)uaErrorCode);
                var resp      = new JObject
                                {
                                    ["clientId"]  = incomingConn.ClientId,
                                    ["data"]      = ConditionalEncrypt(incomingConn, byteDataBlder.Data()),
                                };
                IoSocket.EmitExt("SCUASTART", resp);
                Logger.Notice($"{nameof(SioService)}.{nameof(SendUnattendedAccessStartResult)} for {incomingConn.ClientId}: result={result}");
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(SendUnattendedAccessStartResult)}", e);
            }
        }

        public void SendServerDisconnectCommand()
        {
            try
            {
                var req           = new JObject
                                    {
                                        ["serverId"] = _identity.ServerId,
                                    };
                IoSocket.EmitExt("SCSRVDISCONN", req);
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(SendServerDisconnectCommand)}", e);
            }
        }
        
        public void SendClientDisconnect(bool shutdownContext)
        {
            try
            {
                if(!_incomingConnections.Exist) return;
                foreach (var conn in _incomingConnections.GetAll())
                {
                    var req           = new JObject
                                        {
                                            ["clientId"] = conn.ClientId,
                                            ["shutdown"] = shutdownContext
                                        };
                    IoSocket.EmitExt("SCCLDISCONN", req);
                    Logger.Notice($"{nameof(SioService)}.{nameof(SendClientDisconnect)} for {conn.ClientId}");
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(SendClientDisconnect)}", e);
            }
        }
        
        public void SendServerStartFailureNotification()
        {
            try
            {
                var req           = new JObject
                                    {
                                        ["serverId"] = _identity.ServerId,
                                    };
                IoSocket.EmitExt("SCSRVRESTARTF", req);
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(SendServerStartFailureNotification)}", e);
            }
        }

        private void SendCommandLineAccessResponse(string clientId, bool result, RaUaErrorCode uaErrorCode)
        {
            try
            {
                var targetIncomConnection = _incomingConnections.GetByClientId(clientId);
                if (result && targetIncomConnection != null) targetIncomConnection.IsActive = true;
                var byteDataBlder = new ByteArrayBuilder();
                byteDataBlder.AppendBool(result);
                byteDataBlder.AppendString((result ? _identity.SystemInfo : new RaSystemInfo(false)).ToString(), typeof(short));
                byteDataBlder.AppendString(_identity.VersionInfo.ToString(), typeof(short));
                byteDataBlder.AppendInt((int)uaErrorCode);
                var resp      = new JObject
                                {
                                    ["clientId"] = clientId,
                                    ["data"]     = ConditionalEncrypt(targetIncomConnection, byteDataBlder.Data()),
                                };
                IoSocket.EmitExt("SCCLRESP", resp);
                Logger.Notice($"{nameof(SioService)}.{nameof(SendCommandLineAccessResponse)} for {clientId}: {result}, {uaErrorCode}");
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(SendCommandLineAccessResponse)}", e);
            }
        }

        private void SendCommandLineOutput(string output)
        {
            if (!OperatingSystem.IsWindows()) return;
            try
            {
                if (String.IsNullOrEmpty( output)) return;


                _sysCmdControl.OnCommandLineUpdate(output);
                var left      = output;
                const int maxLen = 1024;

                while (left.Length > 0)
                {
                    string chunk;
                    if (left.Length > maxLen)
                    {
                        chunk = left.Substring(0, maxLen);
                        left  = left.Substring(maxLen);
                    }
                    else
                    {
                        chunk = left;
                        left  = string.Empty;
                    }
                    var byteDataBlder = new ByteArrayBuilder();
                    byteDataBlder.AppendString(chunk, typeof(int));
                    byteDataBlder.AppendBool(left.Length == 0);
                    var targetIncomConnection = _incomingConnections.GetActive();
                    if(targetIncomConnection == null) return;
                    var resp      = new JObject
                                    {
                                        ["clientId"] = targetIncomConnection.ClientId,
                                        ["data"]     = ConditionalEncrypt(targetIncomConnection, byteDataBlder.Data())
                                    };
                    IoSocket.EmitExt("SCCLCMDRESP", resp);
                }
            }
            catch (Exception e)
            {
                Logger.Error($"{nameof(SioService)}.{nameof(SendCommandLineOutput)}", e);
            }
        }

        private bool ValidateUnattendedAccessRequest(object                   data,
                                                     out ByteArrayExtractor byteArrayExtractor,
                                                     out string               clientId,
                                                     out ServiceIncomingConnection incomingConnection)
        {
            var reasonCode        = RaUaErrorCode.Success;

            byteArrayExtractor    = new ByteArrayExtractor(SioEncryption.Decrypt((byte[])data));
            clientId              = byteArrayExtractor.GetString(typeof(byte));
            incomingConnection    = _incomingConnections.GetByClientId(clientId);
            
            if (incomingConnection == null)
            {
                reasonCode        = RaUaErrorCode.ConnectionNotExistOnService;
            }
            else if (!RaConfig.Instance.ServerConfig.UnattendedAccessEnabled)
            {
                reasonCode        = RaUaErrorCode.UnattendedAccessDisabled;
            }
            else if (_eventsHandler == null)
            {
                reasonCode        = RaUaErrorCode.EventHandlerNotExist;
            }

            bool isSuccess;
            if (reasonCode != RaUaErrorCode.Success)
            {
                isSuccess = false;
                SendUnattendedAccessDecline(clientId, reasonCode);
            }
            else
            {
                isSuccess = true;
            }

            return isSuccess;
        }

        private bool ValidateCommandLineCommand(object data, out ByteArrayExtractor byteArrayExtractor)
        {
            byteArrayExtractor = new ByteArrayExtractor(SioEncryption.Decrypt((byte[])data));
            var clientId       = byteArrayExtractor.GetString(typeof(byte));
            var incomingConn   = _incomingConnections.GetByClientId(clientId);
            bool isSuccess;
            if (incomingConn is { LoggedIn: true })
            {
                isSuccess = true;
            }
            else
            {
                isSuccess = false;
                SendCommandLineAccessResponse(clientId, false, RaUaErrorCode.NotInCmdLineMode);
            }

            return isSuccess;
        }
    
        private byte[] ConditionalEncrypt(ServiceIncomingConnection incomingConnection, byte[] data)
        {
            return incomingConnection == null || incomingConnection.EncryptionKeyIndex < 0 ? data : SioEncryption.Encrypt(data, incomingConnection.EncryptionKeyIndex);
        }

        private void DeactivateConnection(ServiceIncomingConnection incomingConnection)
        {
            if (incomingConnection == null) return;
            incomingConnection.IsActive = false;

            if (incomingConnection.CommandLineMode)
            {
                // Exit Sys Command Line "interface"
                if(OperatingSystem.IsWindows()) _sysCmdControl.Exit(); 
                SendCommandLineAccessResponse(incomingConnection.ClientId, false, RaUaErrorCode.DisconnectedByAnotherConnection);
                return;
            }
            
            SendUnattendedAccessDecline(incomingConnection.ClientId, RaUaErrorCode.DisconnectedByAnotherConnection);
        }

        private void SetState(SioState state, string error)
        {
            base    .SetState(state, error);
            Logger  .Notice($"Service {_identity.ServerId}: {state}");
        }

        #endregion

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            if (_disposed) return;

            _disposed = true;
            base.Dispose(disposing);
            _reconnectionControl?.Dispose();
        }

        #endregion
    }
}

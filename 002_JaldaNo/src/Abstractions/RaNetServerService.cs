/*
 * A single net server instance that receives local commands by their text name and dispatches
 * them. Most handlers read a reply id first, then their arguments, call RaServiceController, and
 * send a result payload back to the sender's channel through SendCommand. Names the switch does
 * not handle go to commandDispatcher only if C.Cc.A accepts them. The "OnWinShutdownReq" command
 * makes the controller raise its event, which OnControllerChanged forwards to the handlers added
 * through AddChanged.
 */
using System;
using System.IO;
using System.Threading;

namespace Abstractions;


public class RaNetServerService : global::D.DR
{
    public static RaNetServerService GetInstance()
    {
        // The instance is created on the first call and reused after that.
        if (instance == null)
        {
            instance = new RaNetServerService();
        }

        return instance;
    }


    #region Changed handlers
    private EventHandler requestStop;

    public void AddChanged(EventHandler value)
    {
        // Compare-and-swap loop: if another thread changes the delegate between the read and the
        // exchange, the loop retries with the new value, so no concurrent add is lost.
        EventHandler original, current = requestStop;
        do
        {
            original = current;
            EventHandler desiredValue = (EventHandler)Delegate.Combine(original, value);
            current = Interlocked.CompareExchange(ref requestStop, desiredValue, original);
        } while (current != original);
    }

    public void RemoveChanged(EventHandler value)
    {
        EventHandler original, current = requestStop;
        do
        {
            original = current;
            EventHandler desiredValue = (EventHandler)Delegate.Remove(original, value);
            current = Interlocked.CompareExchange(ref requestStop, desiredValue, original);
        } while (current != original);
    }
    #endregion
    private static RaNetServerService instance;
    private readonly RaServiceController controller = new RaServiceController();
    private readonly global::C.CC commandDispatcher;



    private RaNetServerService() : base(GalroLio.Common.RaConfigStatic.ServiceNetObjectsServerId,
                                    GalroLio.Common.RaConfigStatic.ServiceNetObjectsMainPrefix,
                                    new global::D.ChannelMessage(GalroLio.DirectConnection.RaChannelConnectionType.SrvLocal),
                                    "RaServiceAsNetServer")
    {
        // SendCommand is passed as the dispatcher's send callback, so forwarded commands reply
        // through the same path as the handlers below.
        this.commandDispatcher = new global::C.CC(ZD, new global::C.Cc.A(this.SendCommand));
        // Controller events reach requestStop through OnControllerChanged.
        controller.AddChanged(this.OnControllerChanged);
    }



    /// <summary>
    /// Starts listening local and Direct net connections.
    /// Must be called before connections will be accepted.
    /// </summary>
    public void StartService()
    {
        try
        {
            ((global::E.SessionCollection)global::G.GR.A()).a();
            // A path named "srv-m" under the directory from SystemEnvironment.e() is passed to the
            // base class.
            base.A(Path.Combine(global::e.SystemEnvironment.e(), "srv-m"));

            if (OperatingSystem.IsWindows())
            {
                ((global::E.SessionCollection)global::G.GR.A()).A(base.C());
            }
        }
        catch (Exception obj)
        {
            // Failures are only logged, so the caller gets no sign that the start failed.
            Log.Trace(ZD + ".OnStart", obj);
        }
    }


    public void StopService()
    {
        try
        {
            // The dispatcher is stopped before the base server.
            this.commandDispatcher.A();
            base.a();
        }
        catch (Exception obj)
        {
            Log.Trace(ZD + ".OnStop", obj);
        }
    }


    public void OnPause()
    {
    }


    protected override void OnNetCommand2(object sender, global::D.DJ args)
    {
        string text = ((global::D.DE)args.Yw.Yy).YR;

        try
        {
            switch (text)
            {
                #region RaService
                case "StartAsUsr" /* Start service command */:
                    this.HandleStartAsUser(args.Yw);
                    return;

                case "UpdAndStartAsUsr" /* Update and start service command */:
                    this.HandleUpdateAndStartAsUser(args.Yw);
                    return;

                case "SaveRegStr":
                    this.HandleSaveRegistryString(args.Yw);
                    return;

                case "DelRegKey":
                    this.HandleDeleteRegistryKey(args.Yw);
                    return;

                case "DelRegVal":
                    this.HandleDeleteRegistryValue(args.Yw);
                    return;

                case "CopyFile":
                    this.HandleCopyFile(args.Yw);
                    return;

                case "OnWinShutdownReq":
                    this.HandleWindowsShutdownRequest(args.Yw);
                    return;

				case "TermInConn":
                    controller.TerminateIncomingConnection();
                    return;

                case "GetDefUDM":
                    this.HandleGetConnectionInfo(args.Yw);
                    return;

                case "MsUpdAcc":
                    this.HandleAuthorize(args.Yw);
                    return;

                case "MsCancelOp":
                    this.controller.CancelAuthorization();
                    return;

                case "MsIsAuthorized":
                    this.HandleIsAuthorized(args.Yw);
                    return;
                case "AddSdMmf":
                    this.HandleAddSharedMemoryFile(args.Yw);
                    return;
                case "RemSdMmf":
                    this.HandleRemoveSharedMemoryFile(args.Yw);
                    return;
                case "GetRaSrvPort":
                    this.HandleGetRaServerPort(args.Yw);
                    return;
                case "Stop":
                    this.controller.RunInBackground();
                    return;
				case "GetCmdLineConnInf":
                    this.HandleGetCommandLineConnectionInfo(args.Yw);
                    return;

                default:
                #endregion
                {
                    // Names outside the switch are forwarded only when C.Cc.A accepts them. Any
                    // other name is ignored and gets no reply.
                    if (global::C.Cc.A(text))
                    {
                        this.commandDispatcher.A(text, ((global::D.DE)args.Yw.Yy).Yr);
                    }
                    return;
                }
            }
        }
        catch (Exception T)
        {
            // An exception from any handler is logged with the command name, and no reply is sent.
            Log.Trace(ZD + ".OnNetCommand(" + text + ")", T);
        }
    }  // OnNetCommand2



    /// <summary>
    /// Starts user process.
    /// </summary>
    /// <param name="command"></param>
    private void HandleStartAsUser(global::D.DK command)
    {
        global::b.MessageReader reader = new global::b.MessageReader(((global::D.DE)command.Yy).Yr);
        // Fields must be read in the order the sender wrote them. The reply id always comes first.
        string replyId = reader.a(typeof(byte));

        global::c.EventPayload payload = new global::c.EventPayload();
        payload.A(this.controller.QueryStatus(reader.b()));

        this.SendCommand(replyId, payload.a(), command);
    }  // HandleStartAsUser


    /// <summary>
    /// 
    /// </summary>
    /// <param name="command"></param>
    private void HandleUpdateAndStartAsUser(global::D.DK command)
    {
        global::b.MessageReader reader = new global::b.MessageReader(((global::D.DE)command.Yy).Yr);
        // C# evaluates arguments left to right, so the reads happen in the order link, then port,
        // then service.
        this.controller.UpdateAndStartAsUser(reader.a(typeof(short)), reader.b(), reader.a(typeof(short)));
    }  // HandleUpdateAndStartAsUser


    private void HandleSaveRegistryString(global::D.DK command)
    {
        global::b.MessageReader reader = new global::b.MessageReader(((global::D.DE)command.Yy).Yr);
        string replyId = reader.a(typeof(byte));

        global::c.EventPayload payload = new global::c.EventPayload();

        if (System.OperatingSystem.IsWindows())
        {
            // The root name is parsed with Enum.Parse. An unknown name throws, the exception is
            // caught in OnNetCommand2, and the sender gets no reply.
            payload.A(this.controller.SaveRegistryString((GalroLio.CommonHelpers.WinApi.AltHRegistryKey.Key)Enum.Parse(typeof(GalroLio.CommonHelpers.WinApi.AltHRegistryKey.Key), reader.a().ToString()), reader.a(typeof(short)), reader.a(typeof(short)), reader.a(typeof(int))));
        } else
        {
            // On non-Windows systems the reply is false and the remaining fields are not read.
            payload.A(false);
        }

        this.SendCommand(replyId, payload.a(), command);
    }


    private void HandleDeleteRegistryKey(global::D.DK command)
    {
        global::b.MessageReader reader = new global::b.MessageReader(((global::D.DE)command.Yy).Yr);
        string replyId = reader.a(typeof(byte));

        global::c.EventPayload payload = new global::c.EventPayload();
        if (System.OperatingSystem.IsWindows())
        {
            payload.A(this.controller.DeleteRegistryKey((GalroLio.CommonHelpers.WinApi.AltHRegistryKey.Key)Enum.Parse(typeof(GalroLio.CommonHelpers.WinApi.AltHRegistryKey.Key), reader.a().ToString()), reader.a(typeof(short))));
        } else
        {
            payload.A(false);
        }

        this.SendCommand(replyId, payload.a(), command);
    }


    private void HandleDeleteRegistryValue(global::D.DK command)
    {
        global::b.MessageReader reader = new global::b.MessageReader(((global::D.DE)command.Yy).Yr);
        string replyId = reader.a(typeof(byte));

        global::c.EventPayload payload = new global::c.EventPayload();
        if (System.OperatingSystem.IsWindows())
        {
            payload.A(this.controller.DeleteRegistryValue((GalroLio.CommonHelpers.WinApi.AltHRegistryKey.Key)Enum.Parse(typeof(GalroLio.CommonHelpers.WinApi.AltHRegistryKey.Key), reader.a().ToString()), reader.a(typeof(short)), reader.a(typeof(short))));
        } else
        {
            payload.A(false);
        }

        this.SendCommand(replyId, payload.a(), command);
    }


    private void HandleCopyFile(global::D.DK command)
    {
        global::b.MessageReader reader = new global::b.MessageReader(((global::D.DE)command.Yy).Yr);
        string replyId = reader.a(typeof(byte));

        bool copied = false;
        if (System.OperatingSystem.IsWindows())
        {
            string source = reader.a(typeof(int));
            string target = reader.a(typeof(int));

            try
            {
                // The target is overwritten if it exists. The reply is false when the copy throws
                // or when the system is not Windows.
                File.Copy(source, target, true);
                copied = true;
            }
            catch(Exception T)
            {
                Log.Trace(ZD + ".InCmd_CopyFile", T);
            }
        }

        global::c.EventPayload payload = new global::c.EventPayload();
        payload.A(copied);
        this.SendCommand(replyId, payload.a(), command);
    }


    private void HandleWindowsShutdownRequest(global::D.DK command)
    {
        // No reply is sent. The controller's event reaches AppServiceControl through
        // OnControllerChanged.
        this.controller.RaiseChanged();
    }


    private void HandleGetConnectionInfo(global::D.DK command)
    {
        global::b.MessageReader reader = new global::b.MessageReader(((global::D.DE)command.Yy).Yr);
        string replyId = reader.a(typeof(byte));

        global::c.EventPayload payload = new global::c.EventPayload();
        payload.A(this.controller.GetConnectionInfo(), typeof(byte));
        this.SendCommand(replyId, payload.a(), command);
    }


    private void HandleAuthorize(global::D.DK command)
    {
        global::b.MessageReader reader = new global::b.MessageReader(((global::D.DE)command.Yy).Yr);
        string replyId = reader.a(typeof(byte));

        global::c.EventPayload payload = new global::c.EventPayload();
        string userName;
        // Login and then password are read in that order. The reply carries the result first and
        // the user name second.
        payload.A(this.controller.TryAuthorize(reader.a(typeof(byte)), reader.a(typeof(byte)), out userName));
        payload.A(userName, typeof(int));

        this.SendCommand(replyId, payload.a(), command);
    }


    private void HandleIsAuthorized(global::D.DK command)
    {
        string replyId = new global::b.MessageReader(((global::D.DE)command.Yy).Yr).a(typeof(byte));

        global::c.EventPayload payload = new global::c.EventPayload();
        payload.A(this.controller.IsAuthorized());
        this.SendCommand(replyId, payload.a(), command);
    }


    private void HandleAddSharedMemoryFile(global::D.DK command)
    {
        global::b.MessageReader reader = new global::b.MessageReader(((global::D.DE)command.Yy).Yr);
        string replyId = reader.a(typeof(byte));

        this.controller.AddSharedMemoryFile(reader.b(), reader.b());
        // The reply has no data and only acknowledges the request.
        this.SendCommand(replyId, null, command);
    }


    private void HandleRemoveSharedMemoryFile(global::D.DK command)
    {
        global::b.MessageReader reader = new global::b.MessageReader(((global::D.DE)command.Yy).Yr);
        string replyId = reader.a(typeof(byte));

        this.controller.RemoveSharedMemoryFile(reader.b(), reader.b());
        this.SendCommand(replyId, null, command);
    }


    private void HandleGetRaServerPort(global::D.DK command)
    {
        string replyId = new global::b.MessageReader(((global::D.DE)command.Yy).Yr).a(typeof(byte));

        global::c.EventPayload payload = new global::c.EventPayload();
        payload.A(this.controller.GetRaServerPort());
        this.SendCommand(replyId, payload.a(), command);
    }


    private void HandleGetCommandLineConnectionInfo(global::D.DK command)
    {
        string replyId = new global::b.MessageReader(((global::D.DE)command.Yy).Yr).a(typeof(byte));

        global::c.EventPayload payload = new global::c.EventPayload();
        payload.A(this.controller.GetCommandLineConnectionInfo(), typeof(int));
        this.SendCommand(replyId, payload.a(), command);
    }

    protected override void OnIdle()
    {
    }


    /// <summary>
    /// In and out commands. 
    /// </summary>
    /// <param name="command">Command.</param>
    /// <param name="data">Info object, in and out.</param>
    /// <param name="replyTo">If not null, overrides default connection to send reply (for example temp udm of sender).</param>
    /// <returns></returns>
    private bool SendCommand(string command, byte[] data = null, object replyTo = null)
    {
        global::D.ChannelMessage message;
        string replyId = null;
        // With no request given, a new SrvLocal message is built and no reply id is sent.
        // Otherwise the request's own channel message and id are reused, so the answer goes back
        // to that sender.
        if (replyTo == null)
        {
            message = new global::D.ChannelMessage();
            message.A(GalroLio.DirectConnection.RaChannelConnectionType.SrvLocal);
        }
        else
        {
            global::D.DK request = replyTo as global::D.DK;
            message = request.YY;
            replyId = request.Yx;
        }

        return base.A(command, data, message, replyId, null);
    }  // SendCommand


    private void OnControllerChanged(object s, EventArgs e)
    {
        // The handler is copied to a local first, so a concurrent RemoveChanged between the null
        // check and the call cannot cause a null call.
        EventHandler handler = this.requestStop;
        if (handler != null) handler(s, e);
    }


} // RaNetServerService

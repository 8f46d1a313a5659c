using GalroLio.Common;
using GalroLio.Common.Server;
using GalroLio.CommonHelpers;
using System;

namespace JaldaNo.Server
{
    /// <summary>
    /// Forwards one sound item's events to the server as OUT-SND-* commands. Holds at most one item
    /// at a time.
    /// </summary>
    public class ServerAudioEventsHandler : ServerProxyBase, IAudioEventsHandler
	{
        private ISoundItem _soundItem;

        public ServerAudioEventsHandler(ServerProxyBase.SendCommandDelegate sendCommand) : base(sendCommand)
        {
        }

        public void AddSoundItem(ISoundItem soundItem)
        {
            var previous = _soundItem;
            DetachSoundItem();
            if (previous != null && previous != soundItem)
                previous.Disconnect();

            _soundItem = soundItem;

            // Any previous item is detached above, so only the current item raises data and
            // disconnect commands.
            _soundItem.IncomingSoundDataEventHandler += SoundItem_IncomingDataEventHandler;
            _soundItem.SoundDisconnectEventHandler += SoundItem_SoundDisconnectEventHandler;

            // The server is told about the new key only after the handlers are attached, so data
            // raised from then on is forwarded.
            SendSoundItemCommand("OUT-SND-ADD", soundItem.Key);
        }

        public void RemoveSoundItem(string soundKey)
        {
            // Only the item of this key is detached, disconnected and dropped.
            if (_soundItem?.Key == soundKey)
            {
                DetachSoundItem();
                _soundItem.Disconnect();
                _soundItem = null;
            }

            SendSoundItemCommand("OUT-SND-RM", soundKey);
        }

        private void DetachSoundItem()
        {
            if (_soundItem == null)
                return;

            _soundItem.IncomingSoundDataEventHandler -= SoundItem_IncomingDataEventHandler;
            _soundItem.SoundDisconnectEventHandler -= SoundItem_SoundDisconnectEventHandler;
        }

        private void SendSoundItemCommand(string command, string soundKey)
        {
            var args = new ByteArrayBuilder();
            // The key is written with a byte-sized length prefix.
            args.AppendString(soundKey, typeof(byte));

            SendCommand.Invoke(command, args.Data(), null);
        }

        public void UpdateExternalAudioParameters(string soundKey, RaAudioParameters parameters)
        {
            // soundKey is not checked, so the parameters go to whichever item is current. Nothing
            // happens when there is none.
            _soundItem?.UpdateExternalAudioParameters(parameters);
        }

        public void SetForwardedSoundOutEnabled(bool value)
        {
            var args = new ByteArrayBuilder();
            args.AppendBool(value);

            SendCommand.Invoke("OUT-SND-FWD", args.Data(), null);
        }

        private void SoundItem_SoundDisconnectEventHandler(object sender, EventArgs e)
        {
            SendCommand.Invoke("OUT-SND-DISCONN", null, null);
        }

        private void SoundItem_IncomingDataEventHandler(ISoundItem sender, SoundItemDataEventArgs e)
        {
            SendCommand.Invoke("OUT-SND-DATA", e.BinaryBuild(), null);
        }
        
        public void Connect()
        {
            _soundItem?.Connect();
        }

        public void Disconnect()
        {
            // The field is cleared after Disconnect, so calling Disconnect again does nothing.
            if (_soundItem != null)
            {
                _soundItem.Disconnect();
                _soundItem = null;
            }
        }

        public void SendData(byte[] data)
        {
            _soundItem?.SendData(SoundItemDataEventArgs.BinaryParse(data));
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalroLio.CommonHelpers;

namespace GalroLio.Common
{
    /// <summary>
    /// A chat is named by the server's id, and by the meeting's id too in a meeting: "id" or
    /// "id:meetingId".
    /// </summary>
    public static class RaChatId
    {
        public static string Encode(string serverId, string meetingId) =>
            string.IsNullOrEmpty(meetingId) ? serverId : serverId + ":" + meetingId;

        public static string GetServerId(string chatId) => chatId?.Split(':')[0];

        public static string GetMeetingId(string chatId)
        {
            var parts = chatId?.Split(':');
            return parts != null && parts.Length > 1 ? parts[1] : null;
        }
    }

    [Serializable]
    public class RaChatMessage : ToAndFromString<RaChatMessage>
    {
        public string ChatId;
        public string ClientId;
        public string ComputerName;
        public string Text;
        public DateTime Time = DateTime.Now;
        public bool IsOutgoing;
    }

    [Serializable]
    public class RaChatTypeNotification : ToAndFromString<RaChatTypeNotification>
    {
        public string ChatId;
        public string ClientId;
        public string ComputerName;

        /// <summary>
        /// True when typing started, false when it stopped.
        /// </summary>
        public bool StartedButStopped;
    }

    /// <summary>
    /// A chat message or typing notice on its way; the chat id names the server it goes to.
    /// </summary>
    public class ChatDataEventArgs : EventArgs
    {
        public RaChatMessage ChatMessage;
        public RaChatTypeNotification ChatTypeNotification;

        public string GetServerId() => RaChatId.GetServerId(ChatMessage?.ChatId ?? ChatTypeNotification?.ChatId);
    }

    public class ShowChatRequestEventArgs : EventArgs
    {
        public string ChatId;
        public bool CloseChat;
    }

    /// <summary>
    /// One chat: its messages and who is typing in it.
    /// </summary>
    public class RaChat
    {
        public RaChat(string id)
        {
            Id = id;
        }

        public string Id { get; }
        public string ServerId => RaChatId.GetServerId(Id);
        public string MeetingId => RaChatId.GetMeetingId(Id);
        public List<RaChatMessage> Messages { get; } = new List<RaChatMessage>();
        public HashSet<string> TypingComputerNames { get; } = new HashSet<string>();
        internal int SavedCount;
    }

    /// <summary>
    /// The chats of this app: those with the clients of this machine's server and those with the
    /// servers it is connected to. Messages typed here leave through OnOutgoingMessage; those that
    /// arrive are kept in their chat and reported through OnIncomingData.
    /// </summary>
    public class RaChats
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, RaChat> _chats = new Dictionary<string, RaChat>();

        public event EventHandler<ChatDataEventArgs> OnOutgoingMessage;
        public event EventHandler<ChatDataEventArgs> OnOutgoingTypeNotification;

        /// <summary>
        /// A message or typing notice kept in a chat (incoming or outgoing), for the chat's view.
        /// </summary>
        public event EventHandler<ChatDataEventArgs> OnChatChanged;

        /// <summary>
        /// The folder where ConditionalSaveChat writes a chat's history.
        /// </summary>
        public static string HistoryPath() => Path.Combine(RaFolders.DataPath(), "chats");

        public RaChat AddChat(string chatId)
        {
            lock (_lock)
            {
                if (!_chats.TryGetValue(chatId, out var chat))
                    _chats.Add(chatId, chat = new RaChat(chatId));
                return chat;
            }
        }

        public bool ChatExists(string chatId)
        {
            lock (_lock)
            {
                return chatId != null && _chats.ContainsKey(chatId);
            }
        }

        public RaChat GetChat(string chatId)
        {
            lock (_lock)
            {
                return chatId != null && _chats.TryGetValue(chatId, out var chat) ? chat : null;
            }
        }

        public void DeleteChat(string chatId)
        {
            lock (_lock)
            {
                if (chatId != null)
                    _chats.Remove(chatId);
            }
        }

        public void AddIncomingMessage(RaChatMessage message)
        {
            message.IsOutgoing = false;
            lock (_lock)
            {
                var chat = AddChat(message.ChatId);
                chat.Messages.Add(message);
                chat.TypingComputerNames.Remove(message.ComputerName);
            }
            OnChatChanged?.Invoke(this, new ChatDataEventArgs { ChatMessage = message });
        }

        /// <summary>
        /// Keeps the text typed here in its chat and sends it; computerName is the name the other
        /// side shows for this side.
        /// </summary>
        public RaChatMessage AddOutgoingMessage(string chatId, string computerName, string text)
        {
            var message = new RaChatMessage { ChatId = chatId, ComputerName = computerName, Text = text, IsOutgoing = true };
            lock (_lock)
            {
                AddChat(chatId).Messages.Add(message);
            }
            var args = new ChatDataEventArgs { ChatMessage = message };
            OnChatChanged?.Invoke(this, args);
            OnOutgoingMessage?.Invoke(this, args);
            return message;
        }

        public void OnTypeNotification(RaChatTypeNotification notification)
        {
            lock (_lock)
            {
                var chat = AddChat(notification.ChatId);
                if (notification.StartedButStopped)
                    chat.TypingComputerNames.Add(notification.ComputerName);
                else
                    chat.TypingComputerNames.Remove(notification.ComputerName);
            }
            OnChatChanged?.Invoke(this, new ChatDataEventArgs { ChatTypeNotification = notification });
        }

        public void SendTypeNotification(string chatId, string computerName, bool startedButStopped) =>
            OnOutgoingTypeNotification?.Invoke(this, new ChatDataEventArgs
            {
                ChatTypeNotification = new RaChatTypeNotification { ChatId = chatId, ComputerName = computerName, StartedButStopped = startedButStopped }
            });

        /// <summary>
        /// Appends the chat's messages not yet saved to its history file; nothing when there are none.
        /// </summary>
        public void ConditionalSaveChat(string chatId)
        {
            List<RaChatMessage> messages;
            lock (_lock)
            {
                var chat = GetChat(chatId);
                if (chat == null || chat.SavedCount == chat.Messages.Count)
                    return;
                messages = chat.Messages.Skip(chat.SavedCount).ToList();
                chat.SavedCount = chat.Messages.Count;
            }
            try
            {
                Directory.CreateDirectory(HistoryPath());
                var file = Path.Combine(HistoryPath(), string.Join("_", chatId.Split(Path.GetInvalidFileNameChars())) + ".txt");
                File.AppendAllLines(file, messages.Select(m => $"{m.Time:yyyy-MM-dd HH:mm:ss} {(m.IsOutgoing ? ">" : "<")} {m.ComputerName}: {m.Text}"));
            }
            catch (Exception e)
            {
                Log.AppLog.Instance.Error("RA_CHAT", "RaChats.ConditionalSaveChat", e);
            }
        }

        public void ConditionalSaveChats()
        {
            List<string> ids;
            lock (_lock)
            {
                ids = _chats.Keys.ToList();
            }
            foreach (var id in ids)
                ConditionalSaveChat(id);
        }
    }
}

using System;
using System.Linq;
using GalroLio.Common;
using TorbeRo.Shared;

namespace GalroLio.Wpf.ViewModel
{
    /// <summary>
    /// The chat view: the selected chat's messages and who types in it; what is typed here goes out
    /// through the chats (RaChats), named as the owner names this side for that chat.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class ChatControlVM : DialogWindowVM
    {
        private RaChats _chats;
        private string _chatId;
        private bool _selfTyping;

        public override string Title => Properties.Resources.strChatTitle;

        public IChatControlVmOwner Owner { get; set; }

        public RaChats Chats
        {
            get => _chats;
            set
            {
                if (_chats != null)
                    _chats.OnChatChanged -= OnChatChanged;
                _chats = value;
                if (_chats != null)
                    _chats.OnChatChanged += OnChatChanged;
                Refresh();
            }
        }

        /// <summary>
        /// The selected chat's messages, one "name: text" line each.
        /// </summary>
        public string ChatText { get; private set; } = string.Empty;

        public string TypingText { get; private set; } = string.Empty;

        /// <summary>
        /// An empty id keeps the chat selected before.
        /// </summary>
        public void SelectChat(string chatId)
        {
            if (!string.IsNullOrEmpty(chatId))
                _chatId = chatId;
            Refresh();
        }

        /// <summary>
        /// The chat's data is gone from the chats; the view shows what is left.
        /// </summary>
        public void ClearChat(string chatId)
        {
            if (chatId == _chatId)
                Refresh();
        }

        public bool SendMessage(string text)
        {
            var chat = _chats?.GetChat(_chatId);
            if (chat == null)
                return false;
            _selfTyping = false;
            _chats.AddOutgoingMessage(_chatId, Owner?.GetChatComputerName(chat), text);
            return true;
        }

        public void OnSelfTypingDetected(bool typing)
        {
            var chat = _chats?.GetChat(_chatId);
            if (chat == null || typing == _selfTyping)
                return;
            _selfTyping = typing;
            _chats.SendTypeNotification(_chatId, Owner?.GetChatComputerName(chat), typing);
        }

        private void OnChatChanged(object sender, ChatDataEventArgs e)
        {
            var chatId = e.ChatMessage?.ChatId ?? e.ChatTypeNotification?.ChatId;
            if (string.IsNullOrEmpty(_chatId))
                _chatId = chatId;
            if (chatId == _chatId)
                WpfHelper.InvokeMethod(Refresh);
        }

        private void Refresh()
        {
            var chat = _chats?.GetChat(_chatId);
            ChatText = chat == null
                ? string.Empty
                : string.Join(Environment.NewLine, chat.Messages.ToList().Select(m => $"{m.ComputerName}: {m.Text}"));
            TypingText = chat == null || chat.TypingComputerNames.Count == 0
                ? string.Empty
                : string.Join(", ", chat.TypingComputerNames) + " " + Properties.Resources.strTyping;
            OnPropertyChanged(nameof(ChatText));
            OnPropertyChanged(nameof(TypingText));
        }
    }
}

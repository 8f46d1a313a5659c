/*
 * Code-behind for a chat panel that passes chat selection, clearing and sending to a ChatControlVM
 * taken from its DataContext. The view model's ChatText is copied into the chat document whenever
 * it changes. In the message box, Shift+Enter inserts a line break and plain Enter sends. Every
 * text change tells the view model whether the user is currently typing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using GalroLio.Wpf.ViewModel;

namespace GalroLio.Wpf.Controls
{
	/// <summary>
	/// Interaction logic for ChatControl.xaml
	/// </summary>
[System.Reflection.Obfuscation]
	public partial class ChatControl
	{
		private readonly ChatControlVM _chatControlVM;

		#region Constructor - Destructors

		public ChatControl()
		{
			InitializeComponent();
			// The DataContext must already be a ChatControlVM once InitializeComponent has run. If
			// it is another type, the cast throws; if it is null, subscribing on the next line
			// throws.
			_chatControlVM = (ChatControlVM)DataContext;
			// The document isn't bindable: the selected chat's text is put in it when it changes.
			_chatControlVM.PropertyChanged += (sender, e) =>
			{
				if (e.PropertyName == nameof(ChatControlVM.ChatText))
				{
					// Clearing first makes the paragraph show only the current ChatText instead of
					// adding it after the previous chat.
					chatParagraph.Inlines.Clear();
					chatParagraph.Inlines.Add(new Run(_chatControlVM.ChatText));
				}
			};
		}
		#endregion Constructor - Destructors

		#region Private methods or functions
		public void SelectChat(string chatId)
		{ _chatControlVM.SelectChat(chatId); }

		public void ClearChat(string chatId)
		{ _chatControlVM.ClearChat(chatId); }

		/// <summary>
		/// The text is trimmed, so a message of only whitespace is never sent. The box is emptied
		/// only when the view model reports success, so an unsent message stays for another try.
		/// </summary>
		private void SendMessage()
		{
			string messageToSend = txtMessage.Text.Trim();
			if (string.IsNullOrEmpty(messageToSend))
			{ return; }

			if (_chatControlVM.SendMessage(messageToSend))
				txtMessage.Text = string.Empty;

			txtMessage.Focus();
		}

		#endregion Private methods or functions

		#region Private Event Handling Functions

		private void TextBox_OnPreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Shift + Enter
			if (e.IsDown && e.Key == Key.Enter)
			{
				if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift))
				{
					// Example: text "ab" with the caret at 1 becomes "a\rb" with the caret at 2,
					// just after the inserted break.
					int carretIndex = txtMessage.CaretIndex;
					txtMessage.Text = txtMessage.Text.Insert(carretIndex, "\r");
					txtMessage.CaretIndex = carretIndex + 1;

					// Marking the key handled stops the TextBox from also processing the Enter.
					e.Handled = true;
					return;
				}
			}

			//pressing enter for sending the message
			if (Keyboard.IsKeyDown(Key.Enter))
			{
				// This branch checks the live keyboard state, not e.Key. Marking it handled stops
				// the TextBox from inserting a newline before the message is sent.
				e.Handled = true;
				SendMessage();
				return;
			}
		}

		private void TextBox_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			// Text made only of whitespace is reported as not typing.
			_chatControlVM.OnSelfTypingDetected(!string.IsNullOrEmpty(txtMessage.Text.Trim()));
		}

		private void BtnSend_OnClick(object sender, RoutedEventArgs e)
		{
			SendMessage();
		}

		private void TxtChat_OnTextChanged(object sender, TextChangedEventArgs e)
		{
			// Keeps the newest chat line in view.
			txtChat.ScrollToEnd();
		}
		#endregion Private Event Handling Functions
	}
}

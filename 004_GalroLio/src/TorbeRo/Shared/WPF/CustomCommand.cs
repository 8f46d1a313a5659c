#region Using directives

using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;

#endregion

namespace TorbeRo.Shared.WPF {
	[Obfuscation(Exclude = true)]
	public class CustomCommand : ICommand {
		private readonly Func<object, bool> _canExecuteMethod;
		public Action<object> ExecuteMethod { get; set; }
		public KeyGesture Gesture { get; set; }
		/// <summary>
		/// Empty when no shortcut was given, so bindings always get a string.
		/// </summary>
		public string GestureText => (Gesture != null) ? Gesture.GetDisplayStringForCulture(CultureInfo.CurrentUICulture) : String.Empty;
		public bool CanExecute(object parameter) {
			// With no predicate the command is always enabled.
			return _canExecuteMethod == null || _canExecuteMethod(parameter);
		}

		/// <summary>
		/// Routed through CommandManager, so WPF re-queries CanExecute on its own input and focus
		/// changes; no manual raise exists here.
		/// </summary>
		public event EventHandler CanExecuteChanged {
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}
		public void Execute(object parameter) {
			// A missing action makes the command a silent no-op rather than throwing.
			if (ExecuteMethod == null) return;
			ExecuteMethod(parameter);
		}

		/// <summary>
		/// Creates instance of the command handler
		/// </summary>
		/// <param name="executeMethod">Action to be executed by the command</param>
		public CustomCommand(Action<object> executeMethod) : this(new CustomCommandParameters {
			ExecuteMethod = executeMethod
		}) {
		}

		/// <summary>
		/// Creates instance of the command handler
		/// </summary>
		/// <param name="executeMethod">Action to be executed by the command</param>
		/// <param name="shortcutKey">Key to execute event</param>
		/// <param name="shortcutModifierKeys">Modifier key to execute event</param>
		public CustomCommand(Action<object> executeMethod, Key shortcutKey, ModifierKeys shortcutModifierKeys) : this(new CustomCommandParameters {
			ExecuteMethod = executeMethod,
			ShortcutKey = shortcutKey,
			ShortcutModifierKeys = shortcutModifierKeys
		}) {
		}

		/// <summary>
		/// Creates instance of the command handler
		/// </summary>
		/// <param name="parameters">Combined arguments for creating new command</param>
		public CustomCommand(CustomCommandParameters parameters) {
			ExecuteMethod = parameters.ExecuteMethod;
			// Key value zero means no shortcut, so no gesture is created and GestureText stays
			// empty.
			if (parameters.ShortcutKey != 0) {
				Gesture = new KeyGesture(parameters.ShortcutKey, parameters.ShortcutModifierKeys);
			}

			if (parameters.CanExecuteMethod != null) {
				_canExecuteMethod = parameters.CanExecuteMethod;
			}
		}
	}
}

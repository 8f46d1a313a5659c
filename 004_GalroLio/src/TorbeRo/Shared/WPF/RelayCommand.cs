/*
 * ICommand built from a ParamCommand. It runs the action, asks the parameterless check (a missing
 * check means always enabled) and exposes a key gesture when a shortcut key is set.
 */
#region Using directives

using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Input;

#endregion

namespace TorbeRo.Shared.WPF {
	[Obfuscation(Exclude = true)]
	public class RelayCommand : ICommand {
		private readonly Func<bool> canExecuteEvaluator;

		#region ICommand Members


		public Action<object> ExecuteMethod { get; set; }
		public KeyGesture Gesture { get; set; }
		public string GestureText => (Gesture != null) ? Gesture.GetDisplayStringForCulture(CultureInfo.CurrentUICulture) : String.Empty;

		/// <summary>
		/// Re-evaluation is driven by WPF's CommandManager.RequerySuggested, so this class never
		/// raises the event itself.
		/// </summary>
		public event EventHandler CanExecuteChanged {
			add => CommandManager.RequerySuggested += value;
			remove => CommandManager.RequerySuggested -= value;
		}

		#endregion

		public RelayCommand(ParamCommand paramCommand) {
			// The lambda reads paramCommand.Execute at every call, so later changes to that
			// property take effect.
			ExecuteMethod = p => paramCommand.Execute(p);

			if (paramCommand.CanExecute != null)
				canExecuteEvaluator = paramCommand.CanExecute;

			if (paramCommand.ShortcutKey != 0) {
				Gesture = new KeyGesture(paramCommand.ShortcutKey, paramCommand.ShortcutModifierKeys);
			}
		}

		/// <summary>
		/// The command parameter is ignored because the check takes no arguments.
		/// </summary>
		public bool CanExecute(object parameter) {
			return canExecuteEvaluator == null || canExecuteEvaluator();
		}

		public void Execute(object parameter) {
			if (ExecuteMethod == null)
				return;

			ExecuteMethod(parameter);
		}
	}
}

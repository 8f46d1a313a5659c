/*
 * Input for RelayCommand: action, parameterless can-execute check, and shortcut key with
 * modifiers; zero key means no gesture.
 */
#region Using directives

using System;
using System.Reflection;
using System.Windows.Input;

#endregion

namespace TorbeRo.Shared.WPF {
	[Obfuscation(Exclude = true)]
	public class ParamCommand {
		public Action<object> Execute { get; set; }
		public Func<bool> CanExecute;
		public Key ShortcutKey;
		public ModifierKeys ShortcutModifierKeys;
	}
}

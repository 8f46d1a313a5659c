/*
 * Settings for building a CustomCommand: its action, an optional shortcut key and modifiers (zero
 * key means no gesture), and an optional can-execute check.
 */
#region Using directives

using System;
using System.Reflection;
using System.Windows.Input;

#endregion

namespace TorbeRo.Shared.WPF {
	[Obfuscation(Exclude = true)]
	public class CustomCommandParameters {
		public Action<object> ExecuteMethod { get; set; }
		public Key ShortcutKey { get; set; }
		public ModifierKeys ShortcutModifierKeys { get; set; }
		public Func<object, bool> CanExecuteMethod { get; set; }
	}
}

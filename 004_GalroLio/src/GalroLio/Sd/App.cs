/*
 * Program entry point on an STA thread; returns whatever exit code
 * EntryPointImplementation.EntryPoint gives for the arguments.
 */
using System;
using System.Windows;

namespace GalroLio.Sd {
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application {
		[STAThread]
		[System.Reflection.Obfuscation(Exclude = true)]
		public static int Main(string[] args) {
			return EntryPointImplementation.EntryPoint(args);
		}
	}
}

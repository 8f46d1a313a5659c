/*
 * Accepts only "run" followed by a value; SecureMode is that value parsed as a bool, else false.
 */
using System;

namespace GalroLio.Sd;

public class AppStartArgs {
	public bool SecureMode;

	public bool Parse(string[] args) {
		if (args.Length < 2) {
			return false;
		}

		if (args[0] != "run") {
			return false;
		}

		Boolean.TryParse(args[1], out SecureMode);
		return true;
	}

	public string LogString => $"secure: {SecureMode}";
}

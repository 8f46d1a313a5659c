using System.Globalization;

namespace GalroLio.Sd;

/// <summary>
/// The helper's texts and formats follow the session user's language, on every thread.
/// </summary>
public static class LanguageHelper {
	public static void SetThreadCulture() {
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture;
		CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.InstalledUICulture;
	}
}

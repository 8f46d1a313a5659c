/*
 * Carries the priority that sets a notification's timeout and stacking.
 */
namespace GalroLio.Wpf.Dialogs
{
	[System.Reflection.Obfuscation]
	public class NotificationWindowParameters
	{
		public NotificationWindowPriority Priority;
	}
}

/*
 * Adapter that prefixes each message with a tag and forwards it to Logger. Exceptions given to
 * Error keep the whole object, while Warn reduces them to type name and message. String errors and
 * warnings go to Logger.Notice, and Debug goes to Logger.Error.
 */
namespace App.SystemEvents
{
    public class ErrorLogger {
        public static void Error(string tag, System.Exception e) {
            Logger.Error(tag, e);
        }
        
        public static void Error(string tag, string s) {
            Logger.Notice(tag + ": " + s);
        }

        public static void Warn(string tag, System.Exception e) {
            Logger.Notice($"{tag} warn: {e.GetType().Name}, {e.Message}");
        }
        
        public static void Warn(string tag, string s) {
            Logger.Notice(tag + " warn: " + s);
        }

        public static void Info(string tag, string s) {
            Logger.Info(tag + ": " + s);
        }
        
        public static void Debug(string tag, string s) {
            Logger.Error(tag + ": " + s);
        }
    }
}

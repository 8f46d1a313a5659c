 namespace CoreFoundation
{
    /// <summary>
    /// These are uniform type identifier strings used as pasteboard types.
    /// </summary>
    public class PasteboardTypes
    {
        // Some NSPasteboard types:
        // http://stackoverflow.com/questions/9596663/standard-nspasteboard-types
        public const string Utf8PlainText = "public.utf8-plain-text";
        public const string Url = "public.url";
        public const string FileUrl = "public.file-url";
    }
}

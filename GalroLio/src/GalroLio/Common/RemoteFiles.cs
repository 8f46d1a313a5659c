using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace GalroLio.Common
{
    /// <summary>
    /// Asks for files of the other side to be copied into a local folder: isServerSource when they
    /// come from the remote computer, sourceId names the side that holds them, sourceFiles is their
    /// list as SerializeFiles wrote it.
    /// </summary>
    public delegate void PasteRemoteFilesRequestHandler(bool isServerSource, string sourceId, string sourceFiles, string dstDirectory);

    /// <summary>
    /// Files that one side offers the other (copied to its clipboard, or dragged out of its desktop):
    /// their list travels as a JSON array of full paths, and a paste or drop on the other side asks
    /// for them through OnPasteRemoteFilesRequest.
    /// </summary>
    public abstract class ClipboardFilesBase
    {
        private static System.Drawing.Point? _desktopPastePoint;

        /// <summary>
        /// Where on the desktop the user pasted or dropped the files last, for placing them there.
        /// </summary>
        public static void SetDesktopPastePoint(System.Drawing.Point point) => _desktopPastePoint = point;

        public static void ResetDesktopPastePoint() => _desktopPastePoint = null;

        public static bool GetDesktopPastePoint(out System.Drawing.Point point)
        {
            point = _desktopPastePoint ?? default;
            return _desktopPastePoint.HasValue;
        }

        public PasteRemoteFilesRequestHandler OnPasteRemoteFilesRequest { get; set; }

        public string SerializeFiles(List<string> files) => JsonConvert.SerializeObject(files ?? new List<string>());

        /// <summary>
        /// Empty for an empty or unreadable text.
        /// </summary>
        public List<string> DeserializeFiles(string files)
        {
            if (string.IsNullOrEmpty(files))
                return new List<string>();
            try
            {
                return JsonConvert.DeserializeObject<List<string>>(files) ?? new List<string>();
            }
            catch (JsonException)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Ends the session's file offers: the request handler is dropped.
        /// </summary>
        public virtual void Terminate()
        {
            OnPasteRemoteFilesRequest = null;
        }
    }

    public class ClipboardFiles : ClipboardFilesBase
    {
        public static ClipboardFiles Instance { get; } = new ClipboardFiles();

        private ClipboardFiles()
        {
        }
    }

    /// <summary>
    /// Files dragged on the remote desktop: while the remote side drags them (SetFiles), a local drag
    /// can carry them out as a placeholder file (TempFile), whose drop asks for the real ones.
    /// </summary>
    public class DragDropFiles : ClipboardFilesBase
    {
        public static DragDropFiles Instance { get; } = new DragDropFiles();

        private List<string> _files = new List<string>();

        private DragDropFiles()
        {
        }

        public bool ContainsData => _files.Count > 0;

        /// <summary>
        /// The placeholder file named as the first dragged file, in a temp folder; null without files.
        /// </summary>
        public string TempFile { get; private set; }

        /// <summary>
        /// The files that the remote side drags (its OUT-DD-FILES list).
        /// </summary>
        public void SetFiles(string files)
        {
            ClearTempFile();
            _files = DeserializeFiles(files);
            if (_files.Count == 0)
                return;
            var folder = Path.Combine(Path.GetTempPath(), "galrolio-dd-" + System.Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            TempFile = Path.Combine(folder, Path.GetFileName(_files[0]));
            File.WriteAllBytes(TempFile, new byte[0]);
        }

        public override void Terminate()
        {
            base.Terminate();
            ClearTempFile();
            _files = new List<string>();
        }

        private void ClearTempFile()
        {
            if (TempFile != null && Directory.Exists(Path.GetDirectoryName(TempFile)))
                Directory.Delete(Path.GetDirectoryName(TempFile), true);
            TempFile = null;
        }
    }
}

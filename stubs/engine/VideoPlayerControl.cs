// Stand-in for the engine's session record decoder (it reads a .ras record's frames, sound and timing and
// draws them into the player): it is part of the product's native engine, which no package provides and
// which can't run here. It opens the
// record file and reports its length and position to the player; with no decoder it reads no frames, so the
// length is 0 s, playing reaches the end at once, and it shows no picture.
using System;
using System.IO;
using GalroLio.Log;

namespace GalroLio.Video
{
    public class VideoPlayerControl
    {
        private readonly IVideoPlayerGui _gui;
        private FileStream _file;
        private VideoFileInfo _fileInfo;
        private long _positionMs;

        public VideoPlayerControl(IVideoPlayerGui gui)
        {
            _gui = gui;
        }

        /// <summary>
        /// Throws VideoFileOpenException for a file that can't be opened.
        /// </summary>
        public VideoFileInfo Init(string fileName)
        {
            Terminate();
            try
            {
                _file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            }
            catch (Exception e) when (e is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
            {
                throw new VideoFileOpenException(e.Message, e);
            }
            _fileInfo = new VideoFileInfo();
            _positionMs = 0;
            Logger.Notice($"VideoPlayerControl.Init({fileName}): {_file.Length} bytes, no decoder: 0 s");
            _gui.SetSourceConfig(true);
            return _fileInfo;
        }

        public bool Initialized() => _file != null;

        /// <summary>
        /// Plays from timeCode, or from the current position when it is null.
        /// </summary>
        public void PlayFrom(TimeCode timeCode)
        {
            if (!Initialized())
                return;
            SetCurrentTimeCode(timeCode ?? new TimeCode(_positionMs));
            _gui.SetPlaybackInProgress(true);
            // No frames to decode: the end of the record is reached at once.
            SetCurrentTimeCode(new TimeCode(_fileInfo.DurationSeconds * 1000));
            _gui.SetPlaybackInProgress(false);
        }

        public void Pause()
        {
            _gui.SetPlaybackInProgress(false);
        }

        public void SetCurrentTimeCode(TimeCode timeCode)
        {
            if (!Initialized())
                return;
            _positionMs = Math.Clamp(timeCode.Ms, 0, _fileInfo.DurationSeconds * 1000);
            _gui.SetTimeCode(new TimeCode(_positionMs));
        }

        public void SetMuted(bool muted)
        {
        }

        public void Terminate()
        {
            _file?.Dispose();
            _file = null;
            _fileInfo = null;
        }
    }
}

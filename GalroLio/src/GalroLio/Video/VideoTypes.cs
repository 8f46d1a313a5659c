using System;

namespace GalroLio.Video
{
    /// <summary>
    /// A position in a session record, in milliseconds.
    /// </summary>
    public class TimeCode
    {
        public long Ms;

        public TimeCode()
        {
        }

        public TimeCode(long ms)
        {
            Ms = ms;
        }

        public override string ToString() => TimeSpan.FromMilliseconds(Ms).ToString(@"hh\:mm\:ss");
    }

    public class VideoFileInfo
    {
        public long DurationSeconds;

        public string DurationFormatted => new TimeCode(DurationSeconds * 1000).ToString();
    }

    /// <summary>
    /// A record file that can't be opened or read; the message is shown to the user.
    /// </summary>
    public class VideoFileOpenException : Exception
    {
        public VideoFileOpenException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// The record player's window as its decoder drives it.
    /// </summary>
    public interface IVideoPlayerGui
    {
        void SetSourceConfig(bool restartRequired);
        void SetTimeCode(TimeCode timeCode);
        void SetPlaybackInProgress(bool value);
    }
}

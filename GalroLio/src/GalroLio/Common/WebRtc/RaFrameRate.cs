using System;
using System.Collections.Generic;
using System.Linq;

namespace GalroLio.Common.WebRtc
{
    /// <summary>
    /// Frames per second of the screen picture.
    /// </summary>
    public enum FrameRateMode : byte
    {
        Fps5 = 5,
        Fps10 = 10,
        Fps15 = 15,
        Fps30 = 30
    }

    public class RaFrameRate
    {
        public FrameRateMode Mode { get; }

        public string Dsc => $"{(int)Mode} fps";

        public RaFrameRate(FrameRateMode mode)
        {
            Mode = mode;
        }

        public static List<FrameRateMode> GetValidModes() => Enum.GetValues<FrameRateMode>().ToList();
    }
}

using System;

namespace GalroLio.Common.Screen
{
    /// <summary>
    /// The remote cursor: a standard cursor by its index, or (index below 0) the image in CustomData.
    /// </summary>
    [Serializable]
    public class CursorInfo
    {
        public int CursorIndex;
        public byte[] CustomData;
    }
}

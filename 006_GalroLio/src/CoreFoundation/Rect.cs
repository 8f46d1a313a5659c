namespace CoreFoundation
{
    /// <summary>
    /// Fields are doubles in origin then size order, matching the native rectangle layout.
    /// </summary>
    public struct Rect
    {
        public Point Origin;
        public Dimensions Size;
    }

    public struct Point
    {
        public double X;
        public double Y;
    }
    public struct Dimensions
    {
        public double Width;
        public double Height;
    }
}

namespace Rectangles
{
    /// <summary>
    /// Edges are absolute, so width is Right minus Left, for example 50 - 10 = 40.
    /// </summary>
    public struct Bounds
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}

/*
 * Describes a frame by its origin handles, width, height and a native-sized context value.
 */
namespace Frames
{
    public struct FrameInfo
    {
        public Placement.NativeHandles Origin;
        public int Width;
        public int Height;
        public nint Context;
    }
}

/*
 * Pairs a native handle with its parent handle and an integer depth.
 */
namespace Placement
{
    public struct NativeHandles
    {
        public nint Handle;
        public nint Parent;
        public int Depth;
    }
}

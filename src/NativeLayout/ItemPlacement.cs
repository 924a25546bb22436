/*
 * Locates an item by handles, index, bounds, row and column, with a parameter handle and user
 * data.
 */
namespace NativeLayout
{
    public struct ItemPlacement
    {
        public Placement.NativeHandles Position;
        public int Index;
        public nint ParamHandle;
        public Rectangles.Bounds Bounds;
        public int Row;
        public int Column;
        public nint UserData;
    }
}

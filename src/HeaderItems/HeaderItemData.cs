/*
 * Value-type record laid out for native interop, holding mask, text, bitmap, image, filter, order,
 * width and type fields.
 */
using System.Runtime.InteropServices;
using static ListViewFilter;

namespace HeaderItems
{
    public struct HeaderItemData
    {
        public W32_HDI Mask;
        public int Format;
        /// <summary>
        /// Text is marshaled as a pointer to a null-terminated UTF-16 string, and field order fixes
        /// the native layout.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Text;
        public nint Bitmap;
        public int ImageIndex;
        public W32_HDF Filter;
        public nint LParam;
        public int Order;
        public int Width;
        public uint Type;
        public nint Reserved;
    }
}

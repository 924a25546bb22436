/*
 * Interop record addressing a list view item and subitem, with state, title, image, order,
 * parameter and indent.
 */
using System.Runtime.InteropServices;
using static ListViewFilter;

namespace ListViewItems
{
    public struct ListViewItemData
    {
        public W32_LVIF Mask;
        public int Item;
        public int SubItem;
        public uint State;
        public uint StateMask;
        /// <summary>
        /// Title crosses to native code as a pointer to a null-terminated UTF-16 string.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string Title;
        public int Image;
        public int Order;
        public nint Param;
        public int Indent;
    }
}

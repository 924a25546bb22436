/*
 * Gathers an item's placement, edge coordinates, size limits, padding, margins and color into one
 * value-type record.
 */
using System;

namespace ItemMetrics
{
    public struct ItemStateInfo
    {
        public NativeLayout.ItemPlacement Area;
        public int Left;
        public int Top;
        public int Right;
        public uint Flags;
        public int MinWidth;
        public int MinHeight;
        public int MaxWidth;
        public int MaxHeight;
        public int Padding;
        /// <summary>
        /// Margins reuses the four-edge Bounds struct.
        /// </summary>
        public Rectangles.Bounds Margins;
        public uint Color;
    }
}

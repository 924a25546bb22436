using System;
using App.Items;
using Canvas;
using DrawingLayers;
using Geometry;
using Viewport;

namespace App.Shapes
{
    /// <summary>
    /// One loaded layer: the file's primitives in its Group, drawn in the layer's colour.
    /// </summary>
    public class Shape
    {
        public ItemState Group;

        public string Label;

        public Shape(string name, DrawingDocument document, string path, TimeSpan? fileTime)
        {
            Label = name;
            Group = new ItemState();
            Group.Owner = this;
        }

        public virtual RectangleD GetBounds()
        {
            return Group.Bounds;
        }

        public virtual PixelCanvas Draw(ViewTransform view, RectangleD clip)
        {
            return new PixelCanvas(view.ViewWidth, view.ViewHeight);
        }
    }
}

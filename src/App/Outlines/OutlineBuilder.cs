using System.Drawing;
using System.Drawing.Drawing2D;
using App.Items;
using Board;
using Canvas;
using Geometry;
using Geometry.Shapes;
using Geometry.Transforms;
using Viewport;

namespace App.Outlines
{
    /// <summary>
    /// The primitives that an aperture macro or a holed aperture is made of, kept as a named group.
    /// Its flashes draw these children at their own place.
    /// </summary>
    public class OutlineBuilder
    {
        public ItemState Group = new ItemState();

        public string GroupName;

        public RectangleD GetGroupBounds()
        {
            return Group.Bounds;
        }

        /// <summary>The outlines of the children in one path.</summary>
        public GraphicsPath BuildOutlinePath()
        {
            GraphicsPath path = new GraphicsPath(FillMode.Winding);
            foreach (Primitive child in Group.Selectables)
            {
                path.AddPath(child.getGraphicPath(), false);
            }
            return path;
        }

        /// <summary>The outlines of the children as one set of edges.</summary>
        public ShapePath BuildPolygon()
        {
            ShapePath polygon = new ShapePath();
            foreach (Primitive child in Group.Selectables)
            {
                polygon.AddSegmentsFrom(child.getPolygon());
            }
            polygon.RecalculateEnvelope();
            return polygon;
        }

        /// <summary>Draws the children; a clear flash draws its dark children in the clear brush.</summary>
        public void DrawChildren(Graphics g, PixelCanvas canvas, SolidBrush brush, Pen pen, Pen outlinePen, CADClasses.DrawModeEnum mode, ViewTransform view, AffineTransform xf, bool isDark)
        {
            using (SolidBrush clearBrush = new SolidBrush(Utilities.AppHelper.TextColor))
            {
                foreach (Primitive child in Group.Selectables)
                {
                    child.Draw(g, canvas, child.DarkPolarity == isDark ? brush : clearBrush, pen, outlinePen, mode, view, xf);
                }
            }
        }
    }
}

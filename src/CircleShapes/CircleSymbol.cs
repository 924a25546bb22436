/*
 * Represents a circular symbol whose diameter comes from a text field. The constructor skips the
 * first character, parses the rest with culture-independent formatting and scales it. It also sets
 * a square bounding box centred on the origin. getGraphicPath builds a fresh GDI+ circle on each
 * call, while GetPolygon builds its ShapePath circle once and caches it in Outline.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using CADClasses;
using Geometry.Shapes;
using Equality;
using Geometry2;
using Geometry;
using SymbolShapes;

namespace CircleShapes
{
    public class CircleSymbol : SymbolBase
    {
        public CircleSymbol()
        {
            Kind = Symbol_Type.r;
        }

        public CircleSymbol(string text, int id, double scale)
        {
            Kind = Symbol_Type.r;
            try
            {
                Id = id;
                // Example: if the text after its first character is "2.5" and scale is 2, Size
                // becomes 5 and Bounds becomes (-2.5, -2.5, 5, 5).
                Size = double.Parse(text.Substring(1), InvariantNumberFormat) * scale;
                Bounds = GeometryMath.CreateRectangle(-Size / 2, -Size / 2, Size, Size);
            }
            catch (Exception ex)
            {
                // Id is assigned before parsing, so a symbol that failed to parse still keeps its
                // id, with Size and Bounds left at their defaults.
                IsValid = false;
                Console.WriteLine(Resources2.StringTable.Get(60282) + ex.ToString());
            }
        }

        public override GraphicsPath getGraphicPath()
        {
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(-(float)Size / 2, -(float)Size / 2, (float)Size, (float)Size);
            return path;
        }

        public override ShapePath GetPolygon()
        {
            // The cached outline is not rebuilt if Size changes later; Outline must be set to null
            // to force a rebuild.
            if (this.Outline == null)
            {
                this.BuildPolygon();
            }
            return this.Outline;
        }

        public void BuildPolygon()
        {
            this.Outline = new ShapePath();
            this.Outline.AddCircle(new MilPoint(0.0, 0.0), this.Size / 2.0);
        }
    }
}

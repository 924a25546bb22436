/*
 * Represents a stadium-shaped symbol: a rectangle whose two short ends are semicircles with
 * diameter equal to the shorter side. The constructor skips the first four characters of the text,
 * splits the rest on 'x' into width and height, and scales both. Two routines build the same shape
 * in different forms. getGraphicPath joins two half-circle arcs for GDI+, and BuildPolygon chains
 * arcs and straight edges into Outline, which GetPolygon builds on first use and then caches.
 * ToString(places) prints both dimensions, in millimetres when that unit is selected.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing;

using Geometry.Shapes;
using Geometry2;
using Geometry;
using Curves;
using SymbolShapes;
using CADClasses;

namespace OvalShapes
{
    public class OvalSymbol : SymbolBase
    {
        public double Width;

        public double Height;

        public OvalSymbol()
        {
            Kind = Symbol_Type.oval;
        }

        public OvalSymbol(string text, int id, double scale)
        {
            Kind = Symbol_Type.oval;
            try
            {
                Id = id;
                text = text.Substring(4);
                String[] parts = text.Split('x');
                // Example: a remainder of "3x1" with scale 1 gives Width 3, Height 1 and Bounds
                // (-1.5, -0.5, 3, 1). Text without an 'x' leaves parts with one element, so
                // reading parts[1] throws, the catch runs, and the symbol is marked invalid.
                Width = double.Parse(parts[0], InvariantNumberFormat) * scale;
                Height = double.Parse(parts[1], InvariantNumberFormat) * scale;
                // Size mirrors Width only, so GetDiameter and the pen lookup in SymbolTable use
                // the width even when the height is larger.
                Size = Width;
                Bounds = new RectangleD(-Width / 2, -Height / 2, Width, Height);
            }
            catch (Exception ex)
            {
                IsValid = false;
                Console.WriteLine(Resources2.StringTable.Get(60282) + ex.ToString());
            }
        }

        public override GraphicsPath getGraphicPath()
        {
            GraphicsPath path = new GraphicsPath();
            // For a wide shape, each end arc lies in a Height-by-Height square touching the left
            // or right edge. With Width 3 and Height 1, these squares span x -1.5..-0.5 and
            // 0.5..1.5. The path joins the two arcs with a straight segment, and CloseAllFigures
            // adds the closing segment.
            if (Width >= Height)
            {
                path.AddArc(-(float)Width / 2, -(float)Height / 2, (float)Height, (float)Height, 90f, 180f);
                path.AddArc((float)Width / 2 - (float)Height, -(float)Height / 2, (float)Height, (float)Height, 270f, 180f);
            }
            else
            {
                // For a tall shape, both arcs lie in Width-by-Width squares. One sits at the
                // high-y end and sweeps 0 to 180 degrees; the other sits at the low-y end and
                // sweeps 180 to 360.
                path.AddArc(-(float)Width / 2, (float)Height / 2 - (float)Width, (float)Width, (float)Width, 0f, 180f);
                path.AddArc(-(float)Width / 2, -(float)Height / 2, (float)Width, (float)Width, 180f, 180f);
            }
            path.CloseAllFigures();
            return path;
        }

        public override ShapePath GetPolygon()
        {
            if (this.Outline == null)
            {
                this.BuildPolygon();
            }
            return this.Outline;
        }

        public void BuildPolygon()
        {
            this.Outline = new ShapePath();
            // Equal sides leave no straight part, so a plain circle is used.
            if (this.Width == this.Height)
            {
                this.Outline.AddCircle(new MilPoint(0.0, 0.0), this.Width / 2.0);
                return;
            }
            if (this.Width > this.Height)
            {
                // The arc centres sit at ±(Width/2 − Height/2) on the x axis. With Width 3 and
                // Height 1, the centres are at x = -1 and 1, and the edges run along y = ±0.5
                // between them. The pieces are added in the order left arc, upper edge, right arc,
                // lower edge, so each piece starts where the previous one ends.
                this.Outline.AddOpenArc(new MilPoint(-this.Width / 2.0 + this.Height / 2.0, 0.0), this.Height, this.Height, 270.0, -180.0);
                this.Outline.AddEdge(new LineEdge(new MilPoint(-this.Width / 2.0 + this.Height / 2.0, this.Height / 2.0), new MilPoint(this.Width / 2.0 - this.Height / 2.0, this.Height / 2.0)));
                this.Outline.AddOpenArc(new MilPoint(this.Width / 2.0 - this.Height / 2.0, 0.0), this.Height, this.Height, 90.0, -180.0);
                this.Outline.AddEdge(new LineEdge(new MilPoint(this.Width / 2.0 - this.Height / 2.0, -this.Height / 2.0), new MilPoint(-this.Width / 2.0 + this.Height / 2.0, -this.Height / 2.0)));
                return;
            }
            // The tall case mirrors the wide one: arc centres sit at ±(Height/2 − Width/2) on the
            // y axis, and the straight edges run along x = ±Width/2.
            this.Outline.AddOpenArc(new MilPoint(0.0, this.Height / 2.0 - this.Width / 2.0), this.Width, this.Width, 180.0, -180.0);
            this.Outline.AddEdge(new LineEdge(new MilPoint(this.Width / 2.0, this.Height / 2.0 - this.Width / 2.0), new MilPoint(this.Width / 2.0, -this.Height / 2.0 + this.Width / 2.0)));
            this.Outline.AddOpenArc(new MilPoint(0.0, -this.Height / 2.0 + this.Width / 2.0), this.Width, this.Width, 0.0, -180.0);
            this.Outline.AddEdge(new LineEdge(new MilPoint(-this.Width / 2.0, -this.Height / 2.0 + this.Width / 2.0), new MilPoint(-this.Width / 2.0, this.Height / 2.0 - this.Width / 2.0)));
        }

        public override string ToString(int places)
        {
            string str = "";
            if (Utilities.AppHelper.Selection.UseMillimeters())
            {
                // 25.4 is millimetres per inch. Rounding to the requested places happens after the
                // conversion.
                double ddd1 = Math.Round(Width * 25.4f, places);
                double ddd2 = Math.Round(Height * 25.4f, places);
                // The result is the kind's mask name, then the width, a separator from the string
                // table, and then the height.
                str = base.ToString() + ddd1.ToString() + Resources2.StringTable.Get(59940) + ddd2.ToString();
            }
            else
            {
                str = base.ToString() + Math.Round(Width, places).ToString() + Resources2.StringTable.Get(59940) + Math.Round(Height, places).ToString();
            }
            return str;
        }
    }
}

/*
 * Represents a square symbol with one side length, parsed from a definition string and drawn
 * centered on the origin. The parsing constructor sets Size2, which the GDI+ path, the cached
 * ShapePath outline and ToString all read.
 */
using System;

namespace Shapes.Square
{
    public class SquareSymbol : SymbolShapes.SymbolBase
    {
        public double Size2;
        public SquareSymbol()
        {
            base.Kind = CADClasses.Symbol_Type.s;
        }

        /// <summary>
        /// Skips the first character and parses the rest with the invariant format, multiplied by
        /// scale. An empty definition or a parse failure is caught and leaves IsValid false.
        /// </summary>
        public SquareSymbol(string definition, int id, double scale)
        {
            base.Kind = CADClasses.Symbol_Type.s;
            try
            {
                Id = id;
                Size2 = double.Parse(definition.Substring(1), (IFormatProvider)InvariantNumberFormat) * scale;
                Size = Size2;
                // A side of 4 gives bounds starting at -2,-2 with width and height 4.
                Bounds = new Geometry.RectangleD(-Size2 / 2.0, -Size2 / 2.0, Size2, Size2);
            }
            catch (Exception ex)
            {
                IsValid = false;
                Console.WriteLine(Resources2.StringTable.Get(60282) + ex.ToString());
            }
        }

        public override System.Drawing.Drawing2D.GraphicsPath getGraphicPath()
        {
            System.Drawing.Drawing2D.GraphicsPath graphicsPath = new System.Drawing.Drawing2D.GraphicsPath();
            graphicsPath.AddRectangle(new System.Drawing.RectangleF((float)(-Size2 / 2.0), (float)(-Size2 / 2.0), (float)Size2, (float)Size2));
            return graphicsPath;
        }

        /// <summary>
        /// The outline is built on first call and reused afterwards.
        /// </summary>
        public override Geometry.Shapes.ShapePath GetPolygon()
        {
            if (base.Outline == null)
            {
                this.BuildSquarePolygon();
            }

            return base.Outline;
        }

        public void BuildSquarePolygon()
        {
            base.Outline = new Geometry.Shapes.ShapePath();
            base.Outline.AddRectangleCoords(-Size2 / 2.0, -Size2 / 2.0, Size2, Size2);
        }

        /// <summary>
        /// Writes a fixed prefix and the side rounded to decimals, multiplied by the factor first
        /// when millimeters are selected.
        /// </summary>
        public override string ToString(int decimals)
        {
            string result;
            if (Utilities.AppHelper.Selection.UseMillimeters())
            {
                double sizeMm = Math.Round(Size2 * 25.399999618530273, decimals);
                result = Resources2.StringTable.Get(30596) + sizeMm.ToString();
            }
            else
            {
                result = Resources2.StringTable.Get(30596) + Math.Round(Size2, decimals).ToString();
            }

            return result;
        }
    }
}

/*
 * Holds what every symbol shares: id, kind, size, bounds, a cached outline and a validity flag
 * that starts true and is cleared by subclass constructors when parsing fails. Subclasses override
 * getGraphicPath and GetPolygon; the defaults here return a placeholder diagonal line and null.
 * Static helpers turn an orientation code into a rotation angle and a mirror flag. Both ToString
 * forms start with the mask name for Kind.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Drawing.Drawing2D;

using FloatingLib;

using CADClasses;
using Geometry.Shapes;
using Geometry2;
using Geometry;
using Curves;
using Equality;

namespace SymbolShapes
{
    public class SymbolBase
    {
        /// <summary>
        /// A freshly constructed NumberFormatInfo is culture-independent, so parsing always uses
        /// '.' as the decimal separator whatever the machine's locale.
        /// </summary>
        protected static NumberFormatInfo InvariantNumberFormat = new NumberFormatInfo();

        public bool IsValid;

        public int Id; // Aperture Number

        public ShapePath Outline;

        public Symbol_Type Kind;

        public double Size; // diameter

        public RectangleD Bounds;

        public SymbolBase()
        {
            IsValid = true;
        }

        public virtual GraphicsPath getGraphicPath()
        {
            GraphicsPath path = new GraphicsPath();
            path.AddLine(0, 0, 1, 1);
            return path;
        }

        public virtual ShapePath GetPolygon()
        {
            return null;
        }

        public virtual double GetDiameter()
        {
            return Size;
        }

        public Symbol_Type GetKind()
        {
            return Kind;
        }

        public static double GetRotationAngle(int number)
        {
            // Codes 0–3 and 4–7 map to the same angles (0, 270, 180, 90); IsMirrored separates the
            // two groups. For example, 5 gives 270 and mirrored, and any code outside 0–7 gives 0
            // and not mirrored.
            switch (number)
            {
                case 0:
                    return 0;
                case 1:
                    return 270;
                case 2:
                    return 180;
                case 3:
                    return 90;
                case 4:
                    return 0;
                case 5:
                    return 270;
                case 6:
                    return 180;
                case 7:
                    return 90;
            }

            return 0;
        }

        public static bool IsMirrored(int number)
        {
            if (number < 4 || number > 7)
            {
                return false;
            }
            return true;
        }

        public override string ToString()
        {
            return Utilities.AppHelper.GetMaskName((int)Kind);
        }

        public virtual string ToString(int places)
        {
            double temp = Size;
            if (Utilities.AppHelper.Selection.UseMillimeters())
            {
                // The conversion to millimetres happens before rounding, so places counts decimals
                // of the displayed unit.
                temp *= 25.4f;
            }
            return Utilities.AppHelper.GetMaskName((int)Kind) + Math.Round(temp,places).ToString();
        }
    }
}

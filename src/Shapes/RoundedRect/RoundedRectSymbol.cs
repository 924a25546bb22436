/*
 * Parses a rectangle symbol definition into width, height, an optional corner radius, a corner
 * style and a set of selected corners. It renders the rectangle centered on the origin, either as
 * a GDI+ GraphicsPath for drawing or as an edge-based ShapePath outline. The parsing constructor
 * fills the fields that getGraphicPath, BuildPolygon and ToString all read. GetPolygon builds the
 * outline once and caches it in the base Outline field. Both renderers choose corners by searching
 * the Corners string for four separate markers, one per quadrant.
 */
using System;

namespace Shapes.RoundedRect
{
    public class RoundedRectSymbol : SymbolShapes.SymbolBase
    {
        public double Width;
        public double Height;
        /// <summary>
        /// Zero means sharp corners. Both renderers then draw a plain rectangle and ignore Corners
        /// and IsArcCorner.
        /// </summary>
        public double CornerRadius;
        /// <summary>
        /// True draws each selected corner as a quarter-circle arc and false as a straight chamfer.
        /// It also picks which radius marker ToString writes.
        /// </summary>
        public bool IsArcCorner;
        /// <summary>
        /// A corner is rounded or cut only when its marker occurs anywhere in this string. Both
        /// constructors start it from the same string table entry, which ToString treats as the
        /// default and omits.
        /// </summary>
        public string Corners;
        /// <summary>
        /// Creates a symbol with zero dimensions and the default corner set, for callers that fill
        /// the fields directly.
        /// </summary>
        public RoundedRectSymbol()
        {
            Corners = Resources2.StringTable.Get(60326);
            base.Kind = CADClasses.Symbol_Type.rect;
        }

        /// <summary>
        /// Splits off the text before the first character found in delimiters. The delimiter itself
        /// stays at the front of the remaining text, so callers drop it with Substring(1). With no
        /// delimiter, the whole rest is returned and text becomes empty.
        /// </summary>
        protected string ReadUntilAny(ref string text, string delimiters)
        {
            // An empty trim set makes TrimStart remove leading whitespace.
            text = text.TrimStart(new char[0]);
            int delimiterIndex = text.IndexOfAny(delimiters.ToCharArray());
            string result;
            if (delimiterIndex == -1)
            {
                result = text;
                text = "";
            }
            else
            {
                result = text.Substring(0, delimiterIndex);
                text = text.Substring(delimiterIndex);
            }

            return result;
        }

        /// <summary>
        /// Makes the same cut as ReadUntilAny, with a fixed delimiter set from the string table.
        /// </summary>
        protected string ReadToken(ref string text)
        {
            return this.ReadUntilAny(ref text, Resources2.StringTable.Get(30582));
        }

        /// <summary>
        /// Parses the definition after its first four characters, reading every number with the
        /// invariant format and multiplying it by scale. Any failure, such as a definition shorter
        /// than four characters or a number that does not parse, is caught. It leaves IsValid
        /// false, with only the fields set before the failure.
        /// </summary>
        public RoundedRectSymbol(string definition, int id, double scale)
        {
            Corners = Resources2.StringTable.Get(60326);
            Kind = CADClasses.Symbol_Type.rect;
            try
            {
                Id = id;
                string text = definition.Substring(4);
                // pieces is only counted, and the count chooses which delimiter set ends the
                // height: "10x20" gives 2 pieces, while a third 'x'-separated part gives 3 or
                // more.
                string[] pieces = text.Split(new char[]
                {
                    'x'
                });
                Width = double.Parse(ReadUntilAny(ref text, Resources2.StringTable.Get(59940)), (IFormatProvider)InvariantNumberFormat) * scale;
                // Drops the delimiter that ended the width, which ReadUntilAny left at the front.
                text = text.Substring(1);
                if (pieces.Length > 2)
                {
                    Height = double.Parse(ReadUntilAny(ref text, Resources2.StringTable.Get(59940)), (IFormatProvider)InvariantNumberFormat) * scale;
                }
                else
                {
                    Height = double.Parse(ReadUntilAny(ref text, Resources2.StringTable.Get(16494)), (IFormatProvider)InvariantNumberFormat) * scale;
                }

                text = text.TrimStart(new char[0]);
                // Text left after the height holds the corner part: one separator character, one
                // character tested for the arc marker, then the radius, then optionally the corner
                // set.
                if (text != "")
                {
                    text = text.Substring(1);
                    IsArcCorner = text.StartsWith(Resources2.StringTable.Get(30590));
                    // Skips one character whether or not it matched the arc marker.
                    text = text.Substring(1);
                    CornerRadius = double.Parse(ReadUntilAny(ref text, Resources2.StringTable.Get(59940)), (IFormatProvider)InvariantNumberFormat) * scale;
                    if (text != "")
                    {
                        // The rest after one separator character replaces the default corner set.
                        Corners = text.Substring(1);
                    }
                }

                // Size follows the width only. Bounds is centered on the origin, so a 10 by 4
                // symbol spans -5 to 5 by -2 to 2.
                Size = Width;
                Bounds = new Geometry.RectangleD(-Width / 2.0, -Height / 2.0, Width, Height);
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
            // This is an exact zero check, so any nonzero radius takes the corner walk below.
            if (CornerRadius == 0.0)
            {
                graphicsPath.AddRectangle(new System.Drawing.RectangleF((float)(-Width / 2.0), (float)(-Height / 2.0), (float)Width, (float)Height));
            }
            else
            {
                // halfWidth and halfHeight are the half-extents, and insetX and insetY are the
                // half-extents inset by one radius. arcLeft and arcTop are the top-left corner of
                // an arc's bounding square. Example: Width 10 and radius 1 give 5, 4 and 3.
                float halfWidth = (float)(Width / 2.0);
                float insetX = (float)(halfWidth - CornerRadius);
                float arcLeft = (float)(insetX - CornerRadius);
                float halfHeight = (float)(Height / 2.0);
                float insetY = (float)(halfHeight - CornerRadius);
                float arcTop = (float)(insetY - CornerRadius);
                float arcSize = (float)(CornerRadius * 2.0);
                // The four blocks walk the quadrants in order (+x,+y), (-x,+y), (-x,-y), (+x,-y).
                // Within one open figure, GraphicsPath joins each new segment to the previous end
                // point with a straight line. The straight sides therefore come from these joins,
                // and CloseFigure adds the last side back to the start.
                if (Corners.IndexOf(Resources2.StringTable.Get(15820)) > -1)
                {
                    if (IsArcCorner)
                    {
                        // The bounding square spans arcLeft to halfWidth, so with the 10 and
                        // radius 1 example it runs from 3 to 5. The 0 to 90 degree sweep stays in
                        // this quadrant.
                        graphicsPath.AddArc(arcLeft, arcTop, arcSize, arcSize, 0f, 90f);
                    }
                    else
                    {
                        // The chamfer runs from the inset point on the x side to the inset point
                        // on the y side, in the same direction as the arc.
                        graphicsPath.AddLine(halfWidth, insetY, insetX, halfHeight);
                    }
                }
                else
                {
                    // For an unselected corner, the line starts at the sharp corner point, so the
                    // join into it keeps the corner square. Its end halfway along the edge gives
                    // the next join a start.
                    graphicsPath.AddLine(halfWidth, halfHeight, halfWidth * 0.5f, halfHeight);
                }

                if (Corners.IndexOf(Resources2.StringTable.Get(60338)) > -1)
                {
                    if (IsArcCorner)
                    {
                        graphicsPath.AddArc(-halfWidth, arcTop, arcSize, arcSize, 90f, 90f);
                    }
                    else
                    {
                        graphicsPath.AddLine(-insetX, halfHeight, -halfWidth, insetY);
                    }
                }
                else
                {
                    graphicsPath.AddLine(-halfWidth * 0.5f, halfHeight, -halfWidth, halfHeight);
                }

                if (Corners.IndexOf(Resources2.StringTable.Get(60344)) > -1)
                {
                    if (IsArcCorner)
                    {
                        graphicsPath.AddArc(-halfWidth, -halfHeight, arcSize, arcSize, 180f, 90f);
                    }
                    else
                    {
                        graphicsPath.AddLine(-halfWidth, -insetY, -insetX, -halfHeight);
                    }
                }
                else
                {
                    graphicsPath.AddLine(-halfWidth, -halfHeight * 0.5f, -halfWidth, -halfHeight);
                }

                if (Corners.IndexOf(Resources2.StringTable.Get(60350)) > -1)
                {
                    if (IsArcCorner)
                    {
                        graphicsPath.AddArc(arcLeft, -halfHeight, arcSize, arcSize, 270f, 90f);
                    }
                    else
                    {
                        graphicsPath.AddLine(insetX, -halfHeight, halfWidth, -insetY);
                    }
                }
                else
                {
                    graphicsPath.AddLine(halfWidth, -halfHeight, halfWidth, -halfHeight * 0.5f);
                }

                graphicsPath.CloseFigure();
            }

            return graphicsPath;
        }

        /// <summary>
        /// Builds the outline only on first use. After fields change, BuildPolygon must be called
        /// to replace the cached Outline.
        /// </summary>
        public override Geometry.Shapes.ShapePath GetPolygon()
        {
            if (base.Outline == null)
            {
                this.BuildPolygon();
            }

            return base.Outline;
        }

        /// <summary>
        /// Builds Outline from explicit edges rather than joins. Each quadrant block adds its
        /// corner piece plus one side running between inset points.
        /// </summary>
        public void BuildPolygon()
        {
            base.Outline = new Geometry.Shapes.ShapePath();
            if (CornerRadius == 0.0)
            {
                base.Outline.AddRectangleCoords(-Width / 2.0, -Height / 2.0, Width, Height);
            }
            else
            {
                double halfWidth = Width / 2.0;
                double insetX = halfWidth - CornerRadius;
                double halfHeight = Height / 2.0;
                double insetY = halfHeight - CornerRadius;
                double arcSize = CornerRadius * 2.0;
                if (Corners.IndexOf(Resources2.StringTable.Get(15820)) > -1)
                {
                    if (IsArcCorner)
                    {
                        // The arc sits at the quadrant's inset point (insetX, insetY) and sweeps
                        // -90 degrees from 90. arcSize, twice the radius, is passed as both
                        // extents.
                        base.Outline.AddOpenArc(new Geometry2.MilPoint(insetX, insetY), arcSize, arcSize, 90.0, -90.0);
                    }
                    else
                    {
                        base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(insetX, halfHeight), new Geometry2.MilPoint(halfWidth, insetY)));
                    }

                    base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(-insetX, halfHeight), new Geometry2.MilPoint(insetX, halfHeight)));
                }
                else
                {
                    // Without a selected corner, two edges meet at the sharp corner point and
                    // cover the span up to the inset points. The sides from the other blocks still
                    // meet them, whichever corners are selected.
                    base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(halfWidth, halfHeight), new Geometry2.MilPoint(halfWidth, insetY)));
                    base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(-insetX, halfHeight), new Geometry2.MilPoint(halfWidth, halfHeight)));
                }

                if (Corners.IndexOf(Resources2.StringTable.Get(60338)) > -1)
                {
                    if (IsArcCorner)
                    {
                        base.Outline.AddOpenArc(new Geometry2.MilPoint(-insetX, insetY), arcSize, arcSize, 180.0, -90.0);
                    }
                    else
                    {
                        base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(-halfWidth, insetY), new Geometry2.MilPoint(-insetX, halfHeight)));
                    }

                    base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(-halfWidth, -insetY), new Geometry2.MilPoint(-halfWidth, insetY)));
                }
                else
                {
                    base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(-halfWidth, -insetY), new Geometry2.MilPoint(-halfWidth, halfHeight)));
                    base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(-halfWidth, halfHeight), new Geometry2.MilPoint(-insetX, halfHeight)));
                }

                if (Corners.IndexOf(Resources2.StringTable.Get(60344)) > -1)
                {
                    if (IsArcCorner)
                    {
                        base.Outline.AddOpenArc(new Geometry2.MilPoint(-insetX, -insetY), arcSize, arcSize, 270.0, -90.0);
                    }
                    else
                    {
                        base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(-insetX, -halfHeight), new Geometry2.MilPoint(-halfWidth, -insetY)));
                    }

                    base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(insetX, -halfHeight), new Geometry2.MilPoint(-insetX, -halfHeight)));
                }
                else
                {
                    base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(-halfWidth, -halfHeight), new Geometry2.MilPoint(-halfWidth, -insetY)));
                    base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(insetX, -halfHeight), new Geometry2.MilPoint(-halfWidth, -halfHeight)));
                }

                if (Corners.IndexOf(Resources2.StringTable.Get(60350)) > -1)
                {
                    if (IsArcCorner)
                    {
                        base.Outline.AddOpenArc(new Geometry2.MilPoint(insetX, -insetY), arcSize, arcSize, 0.0, -90.0);
                    }
                    else
                    {
                        base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(halfWidth, -insetY), new Geometry2.MilPoint(insetX, -halfHeight)));
                    }

                    base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(halfWidth, insetY), new Geometry2.MilPoint(halfWidth, -insetY)));
                    // Returning here skips the unselected-corner edges, matching the if/else of
                    // the other blocks.
                    return;
                }

                base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(halfWidth, -halfHeight), new Geometry2.MilPoint(insetX, -halfHeight)));
                base.Outline.AddEdge(new Curves.LineEdge(new Geometry2.MilPoint(halfWidth, insetY), new Geometry2.MilPoint(halfWidth, -halfHeight)));
            }
        }

        /// <summary>
        /// Writes the base class text, then width and height joined by the delimiter the parser
        /// reads. Corners follows only when it differs from the default, and the radius only when
        /// nonzero, tagged with one of two markers chosen by IsArcCorner.
        /// </summary>
        public override string ToString(int decimals)
        {
            string result;
            if (Utilities.AppHelper.Selection.UseMillimeters())
            {
                // With millimeters selected, each value is multiplied by the factor and then
                // rounded: Width 1 at 2 decimals gives 25.4.
                double widthMm = Math.Round(Width * 25.399999618530273, decimals);
                double heightMm = Math.Round(Height * 25.399999618530273, decimals);
                double radiusMm = Math.Round(CornerRadius * 25.399999618530273, decimals);
                if (IsArcCorner)
                {
                    // CornerRadius is converted and rounded in the same way as the width and
                    // height.
                    result = base.ToString() + widthMm.ToString() + Resources2.StringTable.Get(59940) + heightMm.ToString() + ((Corners == Resources2.StringTable.Get(60326)) ? "" : (Resources2.StringTable.Get(59940) + Corners)) + ((CornerRadius == 0.0) ? "" : (Resources2.StringTable.Get(60356) + radiusMm.ToString()));
                }
                else
                {
                    result = base.ToString() + widthMm.ToString() + Resources2.StringTable.Get(59940) + heightMm.ToString() + ((Corners == Resources2.StringTable.Get(60326)) ? "" : (Resources2.StringTable.Get(59940) + Corners)) + ((CornerRadius == 0.0) ? "" : (Resources2.StringTable.Get(60364) + radiusMm.ToString()));
                }
            }
            else if (IsArcCorner)
            {
                result = base.ToString() + Math.Round(Width, decimals).ToString() + Resources2.StringTable.Get(59940) + Math.Round(Height, decimals).ToString() + ((Corners == Resources2.StringTable.Get(60326)) ? "" : (Resources2.StringTable.Get(59940) + Corners)) + ((CornerRadius == 0.0) ? "" : (Resources2.StringTable.Get(60356) + CornerRadius.ToString()));
            }
            else
            {
                result = base.ToString() + Math.Round(Width, decimals).ToString() + Resources2.StringTable.Get(59940) + Math.Round(Height, decimals).ToString() + ((Corners == Resources2.StringTable.Get(60326)) ? "" : (Resources2.StringTable.Get(59940) + Corners)) + ((CornerRadius == 0.0) ? "" : (Resources2.StringTable.Get(60364) + CornerRadius.ToString()));
            }

            return result;
        }
    }
}

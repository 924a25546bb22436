/*
 * Models a circular arc defined by a start point, an end point and a centre (ControlPoint), plus a
 * direction flag. From these it derives the radius, angles, bounding square and stroke width.
 * Rotate, MirrorX, MirrorY, SetOffset and ScaleLocations change the three points and then call
 * Update. Update reads the width from the layer's aperture, recomputes the angle fields through
 * UpdateArcParameters, recomputes Bounds and widens the layer's bounds. getGraphicPath builds a
 * widened GDI+ path used when drawing the selection. getPolygon and Draw build a stroked ShapePath
 * that is rasterised onto a PixelCanvas, with round pads at both ends. ArcBounds, StartAngle and
 * SweepAngle are valid only after UpdateArcParameters has run.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows;
using Point = System.Drawing.Point;
using Board;
using Canvas;
using Viewport;
using Geometry;
using Geometry2;
using Geometry.Shapes;
using Geometry.Transforms;
using Cad.PadSymbols;
using Equality;
using PolygonOps;
using Resources2;
using Utilities;

namespace CadArcShapes
{
    //This Object Class creates an arc object

    public class ArcShape : Primitive
    {
        //Start point of arc
        //End point of arc
        public MilPoint StartPoint, EndPoint;
        //Center of arc
        public MilPoint ControlPoint;
        //This variable stores the line width of the arc
        public Double LineWidth;
        /// <summary>
        /// Selects the sweep direction in UpdateArcParameters. False gives a non-negative sweep and
        /// true a non-positive one, so mirroring toggles it to keep the same side of the circle.
        /// </summary>
        public bool IsMirrored;
        /// <summary>
        /// Square with sides of 2·Radius centred on ControlPoint, set by UpdateArcParameters; it is
        /// the ellipse rectangle passed to GraphicsPath.AddArc.
        /// </summary>
        public RectangleD ArcBounds;
        /// <summary>
        /// Angles are in degrees. StartAngle lies in [0,360) and EndAngle in (0,360]. SweepAngle is
        /// signed, rounded to 0.1, and set to 360 when start equals end.
        /// </summary>
        public double StartAngle;
        public double SweepAngle;
        public double EndAngle;
        /// <summary>
        /// Distance from StartPoint to ControlPoint; the end point's distance is not used.
        /// </summary>
        public double Radius;
        /// <summary>
        /// Initialised false and copied by Clone; nothing else in this class reads it.
        /// </summary>
        public bool IsFlagged;

        //Default construct
        //Set Graphic type to "Arc"

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ArcShape()
		{
			base.GraphicType = CADClasses.Graphic_Type.Arc;
            IsFlagged = false;
            // Stays empty until the first Update fills it from the points.
            ArcBounds = RectangleD.Empty;
            LineWidth = 0;
		}

		//Adjust the arc parameters
		//called when the arc is new, resized, moved, or whatever
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Update()
		{
			// Without a layer or observer, or with a negative aperture index, the arc gets zero
			// width. getGraphicPath then skips widening, and DrawSelected draws a hairline instead
			// of filling.
			if(Layer!=null && Layer.Observer!=null && this.ApertureIndex>=0)
			{
                LineWidth = Layer.Observer.GetSymbolDiameter(this.ApertureIndex);
            }
            else
            {
                LineWidth = 0;
            }
            // LineWidth is set first because GetBounds inflates by half of it. The angle fields
            // are refreshed before GetBounds so this arc reaches IsAngleInArc with current values.
            UpdateArcParameters();
			//find new bounds
			Bounds = GetBounds();
			//include new bounds
			if(Layer!=null)
			Layer.Bounds = GeometryMath.CombineBounds(Layer.Bounds, Bounds);
		}
        //Returns an array of X/Y coordinates
        //these coordinates form the outermost circle or approx
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PointF[] GetArcPoints()
        {
            //If there is no sweep, return a straight line between start and end point
            //Otherwise, create a list of PointF values
            if (SweepAngle != 0)
            {
                //create a new drawing path, set Winding
                GraphicsPath path = new GraphicsPath(FillMode.Winding);
                //Create a drawing path arc, from the arc bounds
                path.AddArc(ArcBounds.ToRectangleF(), (float)StartAngle, (float)SweepAngle);
                // AddArc approximates the arc with Bézier segments, so PathPoints holds their end
                // points and control points.
                PointF[] p = path.PathPoints;
                //Snap start and end of path to start and end points
                p[0] = StartPoint.ToPointF();
                p[path.PointCount - 1] = EndPoint.ToPointF();
                return p;
            }
            else
            { return (new PointF[] { StartPoint.ToPointF(), EndPoint.ToPointF() }); }
        }
        //Returns an outlined GraphicsPath
        //used to draw the outline of the arc

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override GraphicsPath getGraphicPath()
        {
            GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding);

            path = new GraphicsPath(FillMode.Winding);
            // The pen is as wide as the full line width, and round caps make the widened ends
            // semicircular. A zero sweep is drawn below as a disc of diameter LineWidth on
            // StartPoint.
            Pen p = new Pen(Color.White, (float)LineWidth);
            p.EndCap = p.StartCap = LineCap.Round;
            try
            {
                if (SweepAngle == 0)
                {
                    path.AddEllipse((float)StartPoint.X - (float)LineWidth / 2, (float)StartPoint.Y - (float)LineWidth / 2, (float)LineWidth, (float)LineWidth);
                }
                //Create the drawing path
                else if (Math.Abs((2.0 * Radius * Math.PI / 360.0) * SweepAngle) >= 0.1)
                {
                    //Sanity check
                    //Sometimes widen will do weird things if the values are less than 0, 0.1, etc
                    //Widen leaves holes or other weird edges
                    //Added in a less than one condition
                    if (ArcBounds.Width < 1 || ArcBounds.Height < 1)
                    {
                        // Boxes under 1 unit are scaled up 1000 times before AddArc and Widen,
                        // with the pen scaled the same way, and then scaled back by 0.001. For
                        // example, a 0.5-wide box becomes 500 while the path is widened.
                        path.AddArc((float)ArcBounds.X * 1000, (float)ArcBounds.Y * 1000, (float)ArcBounds.Width * 1000, (float)ArcBounds.Height * 1000, (float)StartAngle, (float)SweepAngle);
                        Matrix m = new Matrix();
                        p = new Pen(Color.White, (float)LineWidth * 1000);
                        p.EndCap = p.StartCap = LineCap.Round;
                        // A zero-width pen is not used for widening, so the path stays as the bare
                        // centre line of the arc.
                        if (LineWidth > 0)
                        {
                            path.Widen(p);
                        }

                        m.Scale(0.001F, 0.001F);
                        path.Transform(m);
                    }
                    else
                    {
                        // Uses the same formula as Radius, taken from StartPoint.
                        double R = GeometryMath.Distance(StartPoint, ControlPoint);
                        // When half the width exceeds the radius, the shape becomes a full disc of
                        // diameter 2R + LineWidth around ControlPoint, whatever the sweep. For
                        // example, R = 2 and LineWidth = 6 give D = 10.
                        if ((LineWidth / 2) > R)
                        {
                            float D = (float)(R + (LineWidth / 2)) * 2;
                            path.AddEllipse(new RectangleF((float)(ControlPoint.X - D / 2), (float)(ControlPoint.Y - D / 2), D, D));
                        }
                        else
                        {
                            // Normal case: the arc on ArcBounds, widened with a fresh round-capped
                            // pen of the line width.
                            path.AddArc((float)ArcBounds.X, (float)ArcBounds.Y, (float)ArcBounds.Width, (float)ArcBounds.Height, (float)StartAngle, (float)SweepAngle);
                            p.Dispose();
                            p = new Pen(Color.White, (float)LineWidth);
                            p.EndCap = p.StartCap = LineCap.Round;
                            if (LineWidth > 0)
                            {
                                path.Widen(p);
                            }
                        }
                    }
                }
                else
                {
                    // Reached when the arc length 2πR·|sweep|/360 is under 0.1. For example, R =
                    // 10 with a 0.5° sweep gives about 0.087, so the arc is treated as its chord
                    // and widened like a straight track.
                    path.AddLine(StartPoint.ToPointF(), EndPoint.ToPointF());

                    p.Dispose();
                    p = new Pen(Color.Red, (float)LineWidth);
                    p.EndCap = p.StartCap = LineCap.Round;
                    if (LineWidth > 0)
                    {
                        path.Widen(p);
                    }
                }
            }
            catch (Exception)
            {
            }

	        // The caller owns the returned path; DrawSelected disposes it after drawing.
	        p.Dispose();
                return path;
				}

        //Recreate the arc as a stroked shape path
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ShapePath getPolygon()
        {
            //Create a new shape path object
            ShapePath polygon = new ShapePath() { OutlineStyle = this, IsClosed = DarkPolarity };

            // ShapePath builds the outline from the three defining points and the width.
            // IsMirrored is passed along so the stroke follows the same direction as the angle
            // fields.
            polygon.AddStrokedSegment(StartPoint, EndPoint, ControlPoint, LineWidth, true, IsMirrored);

            return polygon;
        }
        //Collect bounds for the arc
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override RectangleD GetBounds()
        {
            double ArcRadius;
            // The box starts as the rectangle spanned by StartPoint and EndPoint. Each axis angle
            // 0, 90, 180 and 270 inside the arc then adds the circle point at that angle. For a
            // semicircle from (10,0) to (-10,0) around the origin, the start/end box is flat, and
            // the 90° tick at radius 10 supplies the missing height. The result is finally
            // inflated by half the line width.
            ArcRadius = GeometryMath.Distance(StartPoint, ControlPoint);
			
			//Get initial boundaries between start and end points
			RectangleD Box = GeometryMath.RectangleFromPoints(StartPoint.X, StartPoint.Y, EndPoint.X, EndPoint.Y);
			
			//check each quadrant
            for (int i = 0; i < 360; i += 90)
            {
				//if the arc is in that bounding angle...
                if(GeometryMath.IsAngleInArc(this, i))
                {
					//calculate tick on arc edge
					MilPoint pTick = GeometryMath.PolarPoint(ArcRadius, i);
					// PolarPoint gives an offset from the origin, so the centre is added to place
					// the tick on the circle.
					pTick.X+=ControlPoint.X;
					pTick.Y+=ControlPoint.Y;
					
					//include in boundaries
					Box = GeometryMath.CombineBounds(Box, GeometryMath.RectangleFromPoints(StartPoint.X, StartPoint.Y, pTick.X,pTick.Y));
                }
            }
			
            //Allow half the line width
			Box.Inflate(LineWidth / 2, LineWidth / 2);
			//return box
			return Box;
		}
        //Adjust arc, called after something changes in the Arc
        //example, moving or transforming
		[MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateArcParameters()
        {
            // Computes the angles from the centre with Atan2. Angle1 is normalised into [0,2π) and
            // Angle2 into (0,2π]; an end on the positive x axis becomes 2π. For example, start at
            // 90° and end at 0° give 270° when not mirrored. When mirrored, the same points give
            // 270 − 360 = −90°.
            double PAX = StartPoint.X;
            double PAY = StartPoint.Y;

            double PBX = EndPoint.X;
            double PBY = EndPoint.Y;


            double PMX = ControlPoint.X;
            double PMY = ControlPoint.Y;

            // Radius and ArcBounds depend only on StartPoint and ControlPoint.
            double R = Math.Sqrt((PAX - PMX) * (PAX - PMX) + (PAY - PMY) * (PAY - PMY));

            this.Radius = R;
            this.ArcBounds.X = PMX - R;
            this.ArcBounds.Y = PMY - R;
            this.ArcBounds.Width = R * 2;
            this.ArcBounds.Height = R * 2;

            double Angle1, Angle2;
            double Sweep;

            Angle1 = Math.Atan2((PAY - PMY), (PAX - PMX));
            if (Angle1 < 0)
                Angle1 += 2.0 * Math.PI;
            // Adding 2π to a tiny negative angle can round to exactly 2π, so that value is mapped
            // back to 0 to keep Angle1 below a full turn.
            if (Angle1 == 2.0 * Math.PI)
                Angle1 = 0;

            Angle2 = Math.Atan2((PBY - PMY), (PBX - PMX));
            if (Angle2 < 0)
                Angle2 += 2.0 * Math.PI;

            if (Angle2 == 0)
                Angle2 = 2.0 * Math.PI;

            Sweep = Angle2 - Angle1;

            if (IsMirrored)
            {
                if (Angle2 > Angle1)
                    Sweep -= 2.0 * Math.PI;
            }
            else
            {
                if (Angle2 < Angle1)
                    Sweep += 2.0 * Math.PI;
            }

            StartAngle = Angle1 * 180 / Math.PI;
            // Identical start and end points mean a full circle, whatever the direction flag.
            if (StartPoint == EndPoint)
                SweepAngle = 360;
            else
            {
                SweepAngle = Sweep * 180 / Math.PI;
                // Rounding to one decimal turns, for example, 89.97° into 90.0, so near-full and
                // near-straight sweeps compare as clean values.
                SweepAngle = Math.Round(SweepAngle, 1);
            }
            // EndAngle comes from Angle2 directly, not from StartAngle + SweepAngle. For a
            // mirrored arc from 90° to 0°, StartAngle is 90, SweepAngle −90 and EndAngle 360.
            this.EndAngle = Angle2 * 180 / Math.PI;
        }
        //Move the center so that it lies at equal distance from start and end point
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RecomputeControlPoint()
        {
            // Replaces the centre with the equidistant one computed below.
            ControlPoint = CalculateControlPoint();
        }

        //Returns a center at equal distance from start and end point
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal MilPoint CalculateControlPoint()
        {
            // When the centre's distances differ, their mean d becomes the radius and r is the
            // chord length. If d < r/2, no circle of that radius reaches both points, so the
            // centre is kept. Otherwise h = √(d² − (r/2)²) is the distance from the chord midpoint
            // to the new centre. For example, start (0,0), end (6,0), D1 = 4 and D2 = 6 give d =
            // 5, r = 6 and h = 4.
            double D1, D2;

            D1 = GeometryMath.Distance(StartPoint, ControlPoint);
            D2 = GeometryMath.Distance(EndPoint, ControlPoint);
            if (D1 != D2)
            {
                double d = (D1 + D2) / 2.0;
                double r = GeometryMath.Distance(StartPoint, EndPoint);
                if (d < (r / 2))
                {
                    return ControlPoint;
                }
                double h = (double)Math.Sqrt(Math.Pow(d, 2) - Math.Pow(r / 2, 2));

                // A is taken half a chord length from StartPoint toward EndPoint and used as the
                // chord midpoint; in the example it is (3,0).
                MilPoint A = GeometryMath.PointAtDistance(StartPoint, EndPoint, r/2.0);

                //offset perpendicular to the chord
                double aX = (EndPoint.Y - StartPoint.Y) / r * h;
                // (aX, aY) is the chord direction turned a quarter turn and scaled to length h; in
                // the example it is (0,−4).
                double aY = (EndPoint.X - StartPoint.X) / -r * h;

                double QX = ControlPoint.X - A.X;
                double QY = ControlPoint.Y - A.Y;

                // Flips the offset to the chord side where the old centre lies, judged by
                // whichever component product has the larger magnitude. In the example, an old
                // centre above the chord gives QY·aY < 0, so the result is (3,4).
                if((Math.Abs(QX*aX)>=Math.Abs(QY*aY) && QX*aX<0 ) ||
                    (Math.Abs(QX*aX)<=Math.Abs(QY*aY) && QY*aY<0 ))
                {
                    aX=-aX;
                    aY=-aY;
                }
                return new MilPoint(A.X + aX, A.Y + aY);

            }
            return ControlPoint;
        }

		/// <summary>
		/// Builds the same equidistant centre as CalculateControlPoint but assigns it in place. It
		/// flips the offset when either component product is negative, rather than judging by the
		/// dominant one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AdjustControlPoint()
		{
            double D1, D2;
            D1 = GeometryMath.Distance(StartPoint, ControlPoint);
            D2 = GeometryMath.Distance(EndPoint, ControlPoint);
            if (D1 != D2)
            {
                double d = (D1 + D2) / 2.0;
                double r = GeometryMath.Distance(StartPoint, EndPoint);

                if (d < (r / 2))
                {
                    return;
                }
                double h = (double)Math.Sqrt(Math.Pow(d, 2) - Math.Pow(r / 2, 2));
                MilPoint A = GeometryMath.PointAtDistance(StartPoint, EndPoint, r/2.0);

                //offset perpendicular to the chord
                double aX = (EndPoint.Y - StartPoint.Y) / r * h;
                double aY = (EndPoint.X - StartPoint.X) / -r * h;

                double QX = ControlPoint.X - A.X;
                double QY = ControlPoint.Y - A.Y;
                if ((QX * aX < 0) || (QY * aY < 0))
                {
                    aX = -aX;
                    aY = -aY;
                }
                ControlPoint = new MilPoint(A.X + aX, A.Y + aY);
            }
        }
        //Return the arc type
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int getType()
        {
			// Dark polarity gives 1 + ApertureIndex, and clear polarity adds 10 more. For example,
			// aperture 3 gives 4 or 14.
			if(DarkPolarity)
				return 1 + ApertureIndex;
			else
				return 1 + ApertureIndex + 10;
        }
        //Rotate arc around a specific angle
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Rotate(double Angle)
        {
			// Bounds is cleared, and all three points are transformed alike so the arc keeps its
			// shape. Update then rebuilds the angles and bounds.
			Bounds = RectangleD.Empty;
            StartPoint = GeometryMath.Rotate(StartPoint, Angle);
            ControlPoint = GeometryMath.Rotate(ControlPoint, Angle);
            EndPoint = GeometryMath.Rotate(EndPoint, Angle);
            Update();
        }
        //Mirror Arc in X direction
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void MirrorX()
        {
            Bounds = RectangleD.Empty;
            StartPoint = GeometryMath.MirrorPointX(StartPoint);
            ControlPoint = GeometryMath.MirrorPointX(ControlPoint);
            EndPoint = GeometryMath.MirrorPointX(EndPoint);
            // Reflection reverses the sense of rotation. Toggling the flag keeps the sweep on the
            // reflected arc rather than the complementary part of the circle.
            IsMirrored = !IsMirrored;
            Update();
        }
        //Mirror Arc in Y direction
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void MirrorY()
        {
            Bounds = RectangleD.Empty;
            StartPoint = GeometryMath.MirrorPointY(StartPoint);
            ControlPoint = GeometryMath.MirrorPointY(ControlPoint);
            EndPoint = GeometryMath.MirrorPointY(EndPoint);
            IsMirrored = !IsMirrored;
            Update();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void SetOffset(double dx, double dy)
        {
			Bounds = RectangleD.Empty;
            StartPoint.X += dx; StartPoint.Y += dy;
            EndPoint.X += dx; EndPoint.Y += dy;
            ControlPoint.X += dx; ControlPoint.Y += dy;
            Update();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ScaleLocations(double fx, double fy)
        {
			Bounds = RectangleD.Empty;
            // Unequal fx and fy still give a circular arc, because Update recomputes Radius from
            // the scaled StartPoint and ControlPoint.
            StartPoint = new MilPoint(StartPoint.X * fx, StartPoint.Y * fy);
            ControlPoint = new MilPoint(ControlPoint.X * fx, ControlPoint.Y * fy);
            EndPoint = new MilPoint(EndPoint.X * fx, EndPoint.Y * fy);
            Update();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void DrawSelected(Graphics surface, PixelCanvas s, Brush b, SolidBrush Ib, Pen wdp, Color overlResCol, ViewTransform view, AffineTransform transform, bool DoResView)
        {
			// Nothing is drawn for a selected arc on a layer that hides selected objects.
			if(Layer.HideSelected && IsSelected)
				return;
            // Below a view scale of 0.1, selection is shown with the raster Draw in filled mode,
            // using Ib for the fill and wdp for both pens.
            if (view.Scale < (1.0f / 10.0f))
            {
                //plot as filled polygon
                Draw(surface, s, Ib, wdp, wdp, CADClasses.DrawModeEnum.Filled, view, transform);
                return;
            }

            GraphicsPath path = getGraphicPath();
            // In DoResView the widened path is outlined in the outline colour. Otherwise a
            // zero-width arc gets a hairline in overlResCol and a wide one is filled with b.
            if (DoResView)
            {
                surface.DrawPath(new Pen(GetColor(CADClasses.DrawModeEnum.Outline), AppHelper.ScaleStep), path);
            }
            else
            {
                if (LineWidth == 0)
                {
                    surface.DrawPath(new Pen(overlResCol, 0.0001f), path);
                }
                else
                {

					surface.FillPath(b, path);
                }

            }

            path.Dispose();

        }
        //Draw/plot the arc
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Draw(Graphics surface, PixelCanvas s, SolidBrush Ib, Pen wdp, Pen Lp, CADClasses.DrawModeEnum DrawMode, ViewTransform view, AffineTransform transform)
        {
            // The line width is taken from the aperture before getPolygon is called.
            LineWidth = Layer.Observer.GetSymbolDiameter(ApertureIndex);
            // The outline is moved into view coordinates, and its edges are sorted before scanline
            // filling or edge drawing.
            ShapePath polygon=getPolygon();
            polygon = polygon.TransformSegments(transform);
            polygon.SortEdges();
            if (DrawMode == CADClasses.DrawModeEnum.Filled || DrawMode == CADClasses.DrawModeEnum.Both)
            {
                polygon.SetHatchColor(Ib.Color);
                polygon.FillScanlines(s);
            }

            // Outline mode draws edges in wdp's colour. Both mode fills first and adds Lp-coloured
            // edges only when the view scale exceeds 0.15.
            if (DrawMode == CADClasses.DrawModeEnum.Outline)
            {
                polygon.SetHatchColor(wdp.Color);
                polygon.DrawEdges(s);
            }

            if (view.Scale > 0.15 && DrawMode == CADClasses.DrawModeEnum.Both)
            {
                polygon.SetHatchColor(Lp.Color);
                polygon.DrawEdges(s);
            }

            // A negative aperture index means no round pads are drawn at the ends.
            if (ApertureIndex < 0)
                return;

            //Draw round pads at both ends of the arc
            PadSymbol pad = new PadSymbol()
            {
                IsSelected = IsSelected,
                Layer = Layer,
                PadDiameter = LineWidth,
                DarkPolarity = DarkPolarity,
                Location = StartPoint,
                ApertureIndex = this.ApertureIndex,
                GraphicType = CADClasses.Graphic_Type.Pad,
                Bounds = GeometryMath.GetLineBounds(StartPoint, StartPoint, LineWidth)
            };
            // One PadSymbol is reused for both ends; only Location and Bounds change between the
            // two draws.
            pad.Draw(surface, s, Ib, wdp, Lp, DrawMode, view, transform);
            pad.Bounds = GeometryMath.GetLineBounds(EndPoint, EndPoint, LineWidth);
            pad.Location = EndPoint;
            pad.Draw(surface, s, Ib, wdp, Lp, DrawMode, view, transform);
        }
        //Test if a given point is within the arc
        //uses the bounds first
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool PointInObject(MilPoint pCheck)
		{
			// The stored Bounds serve as a quick reject before the exact test against the stroked
			// outline.
			return Bounds.Contains(pCheck) && PolygonOperations.IsPointInRegion(getPolygon(), pCheck, false);
		}
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToShortString()
        {
            // Coordinates are divided by 1000 and, for millimetres, multiplied by 25.4. For
            // example, 1500 becomes 1.5 and then 38.1, rounded to two decimals.
            double cx = ControlPoint.X / 1000.0;
            double cy = ControlPoint.Y / 1000.0;
            double x1 = StartPoint.X / 1000.0;
            double y1 = StartPoint.Y / 1000.0;
            double x2 = EndPoint.X / 1000.0;
            double y2 = EndPoint.Y / 1000.0;

			string InFilled = DarkPolarity ? StringTable.Get(36298) : StringTable.Get(36288);
			string MirrorText = IsMirrored ? StringTable.Get(59454) : StringTable.Get(59444);
			
			if(AppHelper.Selection.UseMillimeters())
			{
				cx *= 25.4f;
				cy *= 25.4f;
				x1 *= 25.4f;
				y1 *= 25.4f;
				x2 *= 25.4f;
				y2 *= 25.4f;
			}
			
            // The aperture text comes from Layer.Observer.Find. The values are formatted with
            // AppHelper.NumberFormat between StringTable fragments.
            return Layer.Label + StringTable.Get(59462)
				 + GetDescription() + StringTable.Get(59470) + Math.Round(cx, 2).ToString(AppHelper.NumberFormat) +
								  StringTable.Get(59496) + Math.Round(cy, 2).ToString(AppHelper.NumberFormat) +
								  StringTable.Get(59512) + Math.Round(x1, 2).ToString(AppHelper.NumberFormat) +
								  StringTable.Get(59526) + Math.Round(y1, 2).ToString(AppHelper.NumberFormat) +
								  StringTable.Get(59542) + Math.Round(x2, 2).ToString(AppHelper.NumberFormat) +
								  StringTable.Get(59558) + Math.Round(y2, 2).ToString(AppHelper.NumberFormat) +
				 StringTable.Get(13996) + Layer.Observer.Find(this.ApertureIndex).ToString(2)
                + StringTable.Get(13996) + InFilled + StringTable.Get(13996) + MirrorText
                + StringTable.Get(59574) + Id.ToString();
        }
        //Detailed information about this arc
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
			string sInfo = StringTable.Get(42194) + Layer.Label + StringTable.Get(13594);
			sInfo += StringTable.Get(59594) + GraphicType.ToString() + StringTable.Get(13594);
			sInfo += StringTable.Get(59612) + GetDescription() + StringTable.Get(13594);
			
			// Unlike ToShortString, values are not divided by 1000. In millimetre mode they are
			// multiplied by 0.0254, so 1000 becomes 25.4, rounded to four decimals.
			double mul = 1.0;
			string UnitsToMeasurements = StringTable.Get(42264);
			if(AppHelper.Selection.UseMillimeters())
			{
				mul = 0.0254;
				UnitsToMeasurements = StringTable.Get(42276);
			}

            sInfo += StringTable.Get(59626) + Math.Round(LineWidth*mul, 4).ToString() + StringTable.Get(6544) + UnitsToMeasurements + StringTable.Get(13594);
            sInfo += StringTable.Get(59652) + Math.Round(StartPoint.X * mul, 4).ToString() + StringTable.Get(6544) + UnitsToMeasurements + StringTable.Get(13594);
            sInfo += StringTable.Get(59674) + Math.Round(StartPoint.Y*mul, 4).ToString() + StringTable.Get(6544) + UnitsToMeasurements + StringTable.Get(13594);
            sInfo += StringTable.Get(59696) + Math.Round(EndPoint.X*mul, 4).ToString() + StringTable.Get(6544) + UnitsToMeasurements + StringTable.Get(13594);
            sInfo += StringTable.Get(59714) + Math.Round(EndPoint.Y*mul, 4).ToString() + StringTable.Get(6544) + UnitsToMeasurements + StringTable.Get(13594);
            sInfo += StringTable.Get(59732) + Math.Round(ControlPoint.X*mul, 4).ToString() + StringTable.Get(6544) + UnitsToMeasurements + StringTable.Get(13594);
            sInfo += StringTable.Get(59756) + Math.Round(ControlPoint.Y*mul, 4).ToString() + StringTable.Get(6544) + UnitsToMeasurements + StringTable.Get(13594);
            // SweepAngle is printed in degrees with no unit conversion.
            sInfo += StringTable.Get(59780) + SweepAngle.ToString() + StringTable.Get(59800);
            sInfo += StringTable.Get(59810) + ((IsMirrored)? StringTable.Get(59454) : StringTable.Get(59444));
			
            return sInfo;
        }
        //Clones an arc
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override Primitive Clone()
        {
            // Only the defining points and settings are copied. The clone is unselected with
            // ListIndex −1, and Update derives its LineWidth, angles, Radius and bounds from the
            // aperture and points.
            ArcShape pArc = new ArcShape()
            {
                Layer = Layer,
                StartPoint = StartPoint,
                EndPoint = EndPoint,
                ControlPoint = ControlPoint,
                IsMirrored = IsMirrored,
                Id = Id,
                IsFlagged = IsFlagged,
                IsSelected = false,
                ListIndex = -1,
                DarkPolarity = DarkPolarity,
                Radius = Radius,
                ApertureIndex = ApertureIndex,
                GraphicType = GraphicType
            };
            pArc.Update();
            return pArc;
        }
    }
}

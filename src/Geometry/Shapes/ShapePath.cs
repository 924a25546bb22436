/*
 * ShapePath holds a list of line and arc segments and offers ways to build outlines into it:
 * stroked arcs and straight strokes with round, square or flat ends, rectangles, circles,
 * ellipses, elliptic pies and open arcs, polygons, and figures read from a GDI+ GraphicsPath, plus
 * a conversion back with ToGraphicsPath. Circular parts go to the inherited AddArc and
 * AddQuadraticCurve, while non-circular ellipses are flattened into short LineEdges. The add
 * methods only append to Edges, so the order of calls sets the order of edges. The analysis half
 * sweeps the vertex y values in ComputeRegions, cuts edges where the outline turns, and pairs left
 * and right edges into horizontal strips whose areas ComputeArea sums via ComputeStripArea. Clone
 * and the two transform methods build a new ShapePath and carry over the outline style and hatch
 * color.
 */
using System;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using FloatingLib;
using Geometry.EdgeSets;
using Geometry.Transforms;
using Geometry2;
using Segments;
using Sorting.ExtentAscending;
using Sorting.MinimumExtentDescending;
using LineEdge = Curves.LineEdge;
using ArcEdge = Curves2.ArcEdge;
using GeometryMath = Equality.GeometryMath;
using PointYOrdering;

namespace Geometry.Shapes
{
	 public class ShapePath : EdgeSet
	 {
		  /// <summary>
		  /// Tells AddSplitPoints which nearest crossing edge, left of a vertex, right of it, or
		  /// both, is to be cut at the vertex's y.
		  /// </summary>
		  private enum SplitDirection
		  {
				None,
				Left,
				Right,
				Both
		  }

		  #region variables
		  /// <summary>
		  /// Copied by Clone, TransformWithoutRotation and TransformSegments; the constructor sets
		  /// it to null.
		  /// </summary>
		  public Board.Primitive OutlineStyle;
		  /// <summary>
		  /// Set true by the constructor; only Clone copies it, the two transform methods leave the
		  /// new path at the constructor's value.
		  /// </summary>
		  public bool IsClosed;
		  public object Tag;
		  /// <summary>
		  /// Left at the default false by the constructor and copied only by Clone.
		  /// </summary>
		  public Boolean IsFilled;

		  #endregion

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public ShapePath()
		  {
				IsClosed = true;
				OutlineStyle = null;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void AddStrokedSegment(MilPoint start, MilPoint end, MilPoint center, Double width, Boolean roundEnds, Boolean clockwise)
		  {
				// A zero-length arc means a whole ring: an outer circle of radius r + width/2,
				// begun at its leftmost point, and, if the half width is smaller than r, an inner
				// circle of radius r - width/2 drawn with the opposite direction flag. Example: r
				// = 10, width = 4 gives circles of radius 12 and 8; with width 24 only the outer
				// circle of radius 22 is added.
				if (start == end)
				{
					 Double arcRadius = GeometryMath.Distance(start, center);
					 MilPoint p = new MilPoint(center.X - arcRadius - (width / 2d), center.Y);
					 AddArc(p, p, center, arcRadius + (width / 2d), true);

					 if ((width / 2d) < arcRadius)
					 {
						  MilPoint pt = new MilPoint(center.X - arcRadius + (width / 2d), center.Y);
						  AddArc(pt, pt, center, arcRadius - (width / 2d), false);
					 }
					 return;
				}

				// A nearly zero-length arc (endpoints under 0.1 apart) that is wider than 1 and
				// sweeps under 180 degrees is drawn as a straight round-capped stroke between the
				// endpoints instead of an arc band.
				if (GeometryMath.Distance(start, end) < 0.1
						  &&
					 width > 1 && GeometryMath.SweepAngle(start, end, center, clockwise) < 180)
				{
					 AddStrokeCap(start, end, width, 'r');
					 return;
				}

				Double delx = start.X - center.X;
				Double dely = start.Y - center.Y;
				// t is half the width divided by the radius, so adding or subtracting (start -
				// center) * t moves start radially by width/2. Example: start 10 to the right of
				// center, width 4: t = 0.2, a11 lies 12 from center and a12 lies 8 from center.
				Double t = (Double)(width / (2 * Math.Sqrt(delx * delx + dely * dely)));

				MilPoint a11 = new MilPoint(start.X + (delx * t), start.Y + (dely * t));
				MilPoint a12 = new MilPoint(start.X - (delx * t), start.Y - (dely * t));

				delx = end.X - center.X;
				dely = end.Y - center.Y;
				t = (Double)(width / (2 * Math.Sqrt(delx * delx + dely * dely)));

				// The signs are swapped at the end point, so a21 is the inner offset and a22 the
				// outer; the edge walks below then go a11, a12, a21, a22 and back to a11.
				MilPoint a21 = new MilPoint(end.X - (delx * t), end.Y - (dely * t));
				MilPoint a22 = new MilPoint(end.X + (delx * t), end.Y + (dely * t));


				// For clockwise arcs both pairs swap their inner and outer points, so the same
				// edge sequences below also fit the reversed arc direction.
				if (clockwise)
				{
					 MilPoint tt1 = a11; a11 = a12; a12 = tt1;
					 MilPoint tt2 = a21; a21 = a22; a22 = tt2;
				}

				// Endpoints closer than the width with round ends and a sweep over 180 degrees
				// means the two end caps overlap. c_b is half the chord, h the distance from the
				// chord midpoint to where circles of radius width/2 around start and end cross.
				// Example: chord 6 and width 10 give c_b = 3, radius 5, h = 4.
				if (GeometryMath.Distance(start, end) < width && roundEnds && GeometryMath.SweepAngle(start, end, center, clockwise) > 180)
				{
					 Double c_b = GeometryMath.Distance(start, end) / 2;
					 Double radius = width / 2;
					 Double h = (Double)Math.Sqrt((radius * radius) - (c_b * c_b));
					 MilPoint c = GeometryMath.PointAtDistance(start, end, c_b);
					 Double delX1 = (end.X - start.X) / (2 * c_b) * h;
					 Double delY1 = (-(end.Y - start.Y) / (2 * c_b)) * h;

					 if (!clockwise)
					 {
						  delY1 = -delY1;
						  delX1 = -delX1;
					 }

					 // (delY1, delX1) is the chord direction turned by 90 degrees and scaled to h,
					 // so c1 and c2 are the two crossing points of the cap circles, one on each
					 // side of the chord.
					 MilPoint c1 = new MilPoint(c.X + delY1, c.Y + delX1);
					 MilPoint c2 = new MilPoint(c.X - delY1, c.Y - delX1);

					 // Each branch emits two loops, each made of one side arc and two cap arcs
					 // that meet at c1 or c2.
					 if (clockwise)
					 {
						  AddQuadraticCurve(a12, a21, center, true);
						  AddArc(a21, c2, end, width / 2d, true);
						  AddArc(c2, a12, start, width / 2d, true);

						  AddQuadraticCurve(a22, a11, center, false);
						  AddArc(a11, c1, start, width / 2d, true);
						  AddArc(c1, a22, end, width / 2d, true);
					 }
					 else
					 {
						  AddQuadraticCurve(a22, a11, center, true);
						  AddArc(a11, c2, start, width / 2d, true);
						  AddArc(c2, a22, end, width / 2d, true);

						  AddQuadraticCurve(a12, a21, center, false);
						  AddArc(a21, c1, end, width / 2d, true);
						  AddArc(c1, a12, start, width / 2d, true);
					 }
				}
				else if (roundEnds && GeometryMath.LineIntersection(a11, a12, a21, a22, true)
						  != Utilities.AppHelper.NoMilPoint)
				{
					 ShapePath p1 = new ShapePath();
					 p1.AddArc(a11, a12, start, width / 2d, true);

					 ShapePath p2 = new ShapePath();
					 p2.AddArc(a21, a22, end, width / 2d, true);

					 ArrayList al = PolygonOps.PolygonOperations.IntersectContours(p1, p2, false);

					 // The first returned intersection point joins the start cap and the end cap;
					 // with no intersection at all, the arc is replaced by a straight round-capped
					 // stroke over the chord.
					 if (al.Count > 0)
					 {
						  MilPoint p = (MilPoint)al[0];

						  if (clockwise)
						  {
								AddArc(p, a12, start, width / 2d, true);
								AddQuadraticCurve(a12, a21, center, true);
								AddArc(a21, p, end, width / 2d, true);
						  }
						  else
						  {
								AddArc(a11, p, start, width / 2d, true);
								AddArc(p, a22, end, width / 2d, true);
								AddQuadraticCurve(a22, a11, center, true);
						  }
					 }
					 else
						  AddStrokeCap(start, end, width, 'r');
				}
				else if (roundEnds)
				{
					 // Regular round-ended band: start cap, side arc, end cap, then the other side
					 // arc with the reversed direction flag, so the four edges close into one
					 // loop.
					 AddArc(a11, a12, start, width / 2d, true);
					 AddQuadraticCurve(a12, a21, center, clockwise);
					 AddArc(a21, a22, end, width / 2d, true);
					 AddQuadraticCurve(a22, a11, center, !clockwise);
				}
				else
				{
					 // Without round ends the caps are straight radial lines across the stroke
					 // width.
					 AddEdge(new LineEdge(a11, a12));
					 AddQuadraticCurve(a12, a21, center, clockwise);
					 AddEdge(new LineEdge(a21, a22));
					 AddQuadraticCurve(a22, a11, center, !clockwise);
				}
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void AddStrokeCap(MilPoint start, MilPoint end, Double width, Char capStyle)
		  {
				// A zero-length stroke becomes a width by width square centred on the point for
				// 's' or a circle of radius width/2 for 'r'; any other cap style adds nothing.
				if (start == end)
				{
					 if (capStyle == 's')
						  AddRectangleCoords(start.X - (width / 2), start.Y - (width / 2), width, width);
					 else if (capStyle == 'r')
						  AddCircle(start, width / 2);
					 return;
				}

				Double delx = end.X - start.X;
				Double dely = end.Y - start.Y;
				// t scales the direction vector (delx, dely) down to half the width; (dely, -delx)
				// * t is the perpendicular offset. Example: start (0,0), end (10,0), width 4: t =
				// 0.2, p1 = (0,-2), p2 = (0,2), p3 = (10,2), p4 = (10,-2).
				Double t = (Double)(width / (2 * Math.Sqrt(delx * delx + dely * dely)));

				MilPoint p1 = new MilPoint(start.X + (t * dely), start.Y - (t * delx));

				MilPoint p2 = new MilPoint(start.X - (t * dely), start.Y + (t * delx));

				MilPoint p3 = new MilPoint(p2.X + delx, p2.Y + dely);
				MilPoint p4 = new MilPoint(p1.X + delx, p1.Y + dely);

				// Square ends push each corner back or forward along the stroke by width/2; in the
				// example above p1 becomes (-2,-2) and p3 becomes (12,2).
				if (capStyle == 's')
				{
					 p1 = new MilPoint(p1.X - (t * delx), p1.Y - (t * dely));
					 p2 = new MilPoint(p2.X - (t * delx), p2.Y - (t * dely));
					 p3 = new MilPoint(p3.X + (t * delx), p3.Y + (t * dely));
					 p4 = new MilPoint(p4.X + (t * delx), p4.Y + (t * dely));
				}

				// Round ends: half circles around start and end of radius width/2, joined by the
				// two straight sides.
				if (capStyle == 'r')
				{
					 AddArc(p1, p2, start, width / 2, true);
					 AddEdge(new LineEdge(p2, p3));
					 AddArc(p3, p4, end, width / 2, true);
					 AddEdge(new LineEdge(p4, p1));
				}
				else
				{
					 AddEdge(new LineEdge(p1, p2));
					 AddEdge(new LineEdge(p2, p3));
					 AddEdge(new LineEdge(p3, p4));
					 AddEdge(new LineEdge(p4, p1));
				}
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void AddLine2(MilPoint start, MilPoint end)
		  {
				AddEdge(new LineEdge(start, end));
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void AddRectangle(RectangleD rect)
		  {
				AddRectangleCoords(rect.X, rect.Y, rect.Width, rect.Height);
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void AddRectangleCoords(Double x, Double y, Double width, Double height)
		  {
				// Corners are visited (x,y), (x,y+height), (x+width,y+height), (x+width,y), and
				// the fourth edge returns to the first corner, so the loop is closed.
				MilPoint p1 = new MilPoint(x, y), p2 = new MilPoint(x, y + height), p3 = new MilPoint(x + width, y + height), p4 = new MilPoint(x + width, y);

				AddEdge(new LineEdge(p1, p2));
				AddEdge(new LineEdge(p2, p3));
				AddEdge(new LineEdge(p3, p4));
				AddEdge(new LineEdge(p4, p1));
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void AddCircle(MilPoint center, Double radius)
		  {
				// The circle is one arc whose start and end coincide, at the point radius above
				// the center in y.
				MilPoint startPoint = new MilPoint(center.X, center.Y + radius);

				AddArc(startPoint, startPoint, center, radius, true);
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void AddEllipse(MilPoint center, Double width, Double height)
		  {
				// Equal axes become a true arc; otherwise the ellipse is flattened into 360 line
				// edges, one per degree, starting at the rightmost point (angle 0). Example: width
				// 20, height 10 gives xrad 10 and yrad 5, and the first edge runs from (cx+10, cy)
				// to the point at 1 degree; the last edge, at 360 degrees, lands back on the
				// start.
				if (width == height)
				{
					 AddCircle(center, width / 2);
					 return;
				}

				Double xrad = width / 2;
				Double yrad = height / 2;

				MilPoint pOld = new MilPoint(center.X + xrad, center.Y);

				for (int angle = 1; angle <= 360; angle++)
				{
					 Double theta = angle * Math.PI / 180;
					 MilPoint pNew = new MilPoint(xrad * Math.Cos(theta) + center.X, yrad * Math.Sin(theta) + center.Y);
					 AddEdge(new LineEdge(pOld, pNew));
					 pOld = pNew;
				}
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void AddEllipseInRect(RectangleD rect)
		  {
				AddEllipse(new MilPoint(rect.X + (rect.Width / 2),
						  rect.Y + (rect.Height / 2)), rect.Width, rect.Height);
		  }


		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void AddEllipticArc(MilPoint center, Double width, Double height, Double startAngle, Double sweepAngle)
		  {
				if (width == height)
				{
					 if (sweepAngle >= 360)
					 {
						  AddEllipse(center, width, height);
						  return;
					 }
					 // For a circle the start and end points come straight from sin and cos of the
					 // angles at radius width/2; a negative sweep passes true as the direction
					 // flag.
					 Double pStart1 = Math.Sin(startAngle / 180 * Math.PI) * width / 2 + center.Y;
					 Double pStart2 = Math.Cos(startAngle / 180 * Math.PI) * width / 2 + center.X;

					 Double pEnd1 = Math.Sin((startAngle + sweepAngle) / 180 * Math.PI) * width / 2 + center.Y;
					 Double pEnd2 = Math.Cos((startAngle + sweepAngle) / 180 * Math.PI) * width / 2 + center.X;

					 AddEdge(new LineEdge(center, new MilPoint(pStart2, pStart1)));

					 AddQuadraticCurve(new MilPoint(pStart2, pStart1), new MilPoint(pEnd2, pEnd1), center, (sweepAngle < 0));

					 AddEdge(new LineEdge(new MilPoint(pEnd2, pEnd1), center));
					 return;
				}

				if (sweepAngle >= 360)
				{
					 AddEllipse(center, width, height);
					 return;
				}

				Double xrad = width / 2;
				Double yrad = height / 2;

				// Brings the start angle into 0 to 360 for inputs above -360, and the end angle
				// into 0 to 360 via % and one added turn.
				if (startAngle < 0)
					 startAngle += 360;

				Double endAngle = (startAngle + sweepAngle) % 360;

				if (endAngle < 0)
					 endAngle += 360;

				Double adjUpstartAngle = 0;
				Double adjUpendAngle = 0;

				// Math.Atan only returns angles between -90 and 90 degrees, so adding pi for the
				// second and third quadrants and 2 pi for the fourth puts the result back in the
				// quadrant of the input angle.
				if (startAngle > 90 & startAngle <= 270)
					 adjUpstartAngle = Math.PI;
				else if (startAngle > 270 & startAngle < 360)
					 adjUpstartAngle = 2 * Math.PI;

				if (endAngle > 90 & endAngle <= 270)
					 adjUpendAngle = Math.PI;
				else if (endAngle > 270 & endAngle < 360)
					 adjUpendAngle = 2 * Math.PI;

				// Converts a polar angle θ into the ellipse parameter u with tan u = tan θ * xrad
				// / yrad, because the point (xrad cos u, yrad sin u) lies at angle θ from the
				// center. Example: θ = 45, xrad 10, yrad 5 gives tan u = 2, u about 63.4 degrees.
				Double upRadstart = Math.Atan(Math.Tan(startAngle * Math.PI / 180) * xrad / yrad) + adjUpstartAngle;
				Double upRadend = Math.Atan(Math.Tan(endAngle * Math.PI / 180) * xrad / yrad) + adjUpendAngle;

				// One line edge per half degree of sweep: a 90 degree sweep gives numPoints 180.
				// radDiff is the parameter gap wrapped to be positive, and radInc takes the sign
				// of the sweep.
				Double numPoints = Math.Abs(2 * sweepAngle);
				Double radDiff = upRadend - upRadstart;
				if (radDiff < 0) radDiff += 2 * Math.PI;
				Double radInc = Math.Sign(sweepAngle) * radDiff / numPoints;
				// Starting pOld at the center makes the first loop edge the radius line to the arc
				// start; the loop runs from 0 to numPoints inclusive, and the final edge returns
				// to center.
				MilPoint pOld = center;

				for (Double angle = 0; angle <= numPoints; angle++)
				{
					 Double adjradangle = upRadstart + (radInc * angle);

					 MilPoint pNew = new MilPoint(
								xrad * Math.Cos(adjradangle) + center.X,
								yrad * Math.Sin(adjradangle) + center.Y);

					 AddEdge(new LineEdge(pOld, pNew));
					 pOld = pNew;
				}

				AddEdge(new LineEdge(pOld, center));
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void AddEllipticArcInRect(RectangleD rect, Double startAngle, Double sweepAngle)
		  {
				AddEllipticArc(new MilPoint(rect.X + (rect.Width / 2),
						  rect.Y + (rect.Height / 2)), rect.Width, rect.Height, startAngle, sweepAngle);
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void AddOpenArc(MilPoint center, Double width, Double height, Double startAngle, Double sweepAngle)
		  {
				if (width == height)
				{
					 if (sweepAngle >= 360)
					 {
						  AddEllipse(center, width, height);
						  return;
					 }
					 Double pStart1 = Math.Sin(startAngle / 180 * Math.PI) * width / 2 + center.Y;
					 Double pStart2 = Math.Cos(startAngle / 180 * Math.PI) * width / 2 + center.X;

					 Double pEnd1 = Math.Sin((startAngle + sweepAngle) / 180 * Math.PI) * width / 2 + center.Y;
					 Double pEnd2 = Math.Cos((startAngle + sweepAngle) / 180 * Math.PI) * width / 2 + center.X;

					 AddArc(new MilPoint(pStart2, pStart1), new MilPoint(pEnd2, pEnd1), center, width / 2, (sweepAngle < 0));
					 return;
				}

				if (sweepAngle >= 360)
				{
					 AddEllipse(center, width, height);
					 return;
				}

				Double xrad = width / 2;
				Double yrad = height / 2;

				if (startAngle < 0)
					 startAngle += 360;

				Double endAngle = (startAngle + sweepAngle) % 360;

				if (endAngle < 0)
					 endAngle += 360;

				Double adjUpstartAngle = 0;
				Double adjUpendAngle = 0;

				if (startAngle > 90 & startAngle <= 270)
					 adjUpstartAngle = Math.PI;
				else if (startAngle > 270 & startAngle < 360)
					 adjUpstartAngle = 2 * Math.PI;

				if (endAngle > 90 & endAngle <= 270)
					 adjUpendAngle = Math.PI;
				else if (endAngle > 270 & endAngle < 360)
					 adjUpendAngle = 2 * Math.PI;

				Double upRadstart = Math.Atan(Math.Tan(startAngle * Math.PI / 180) * xrad / yrad) + adjUpstartAngle;
				Double upRadend = Math.Atan(Math.Tan(endAngle * Math.PI / 180) * xrad / yrad) + adjUpendAngle;

				Double numPoints = Math.Abs(2 * sweepAngle);
				Double radDiff = upRadend - upRadstart;
				if (radDiff < 0) radDiff += 2 * Math.PI;
				Double radInc = Math.Sign(sweepAngle) * radDiff / numPoints;
				// The first point is placed on the ellipse at the start parameter, so the loop
				// starts at step 1 and adds exactly numPoints chords.
				MilPoint pOld = new MilPoint(xrad * Math.Cos(upRadstart) + center.X, yrad * Math.Sin(upRadstart) + center.Y);

				for (Double angle = 1; angle <= numPoints; angle++)
				{
					 Double adjradangle = upRadstart + (radInc * angle);

					 MilPoint pNew = new MilPoint(
								xrad * Math.Cos(adjradangle) + center.X,
								yrad * Math.Sin(adjradangle) + center.Y);

					 AddEdge(new LineEdge(pOld, pNew));
					 pOld = pNew;
				}
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void AddOpenArcInRect(RectangleD rect, Double startAngle, Double sweepAngle)
		  {
				AddOpenArc(new MilPoint(rect.X + (rect.Width / 2),
						  rect.Y + (rect.Height / 2)), rect.Width, rect.Height, startAngle, sweepAngle);
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void AddPolygon(MilPoint[] points)
		  {
				for (Int32 i = 0; i < 0 + (points.Length - 1); i++)
				{
					 AddEdge(new LineEdge(points[i], points[i + 1]));
				}

				if (!points[0].Equals(points[points.Length - 1]))
					 AddEdge(new LineEdge(points[points.Length - 1], points[0]));
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void AddSegmentsFrom(ShapePath other)
		  {
				// Each segment object of other is passed to AddEdge as it is, in other's order.
				foreach (Segment segment in other.Edges)
					 AddEdge(segment);
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void LoadFromGraphicsPath(System.Drawing.Drawing2D.GraphicsPath path)
		  {
				int i = 0;
				Boolean init = true;

				IEnumerator gpenum = path.PathPoints.GetEnumerator();
				IEnumerator typeenum = path.PathTypes.GetEnumerator();

				MilPoint startfigure = MilPoint.Origin;
				MilPoint pold = MilPoint.Origin;
				byte type = 0;

				MilPoint p = MilPoint.Origin;
				MilPoint cp1 = MilPoint.Origin;
				MilPoint cp2 = MilPoint.Origin;

				Boolean start = false;

				for (; i < path.PathTypes.Length; i++)
				{
					 // On every step after the first, pold takes the enumerator's current point
					 // before it advances, so it holds the previous point; when start is set the
					 // enumerators are not advanced and pold keeps its value.
					 if (i != 0)
					 {
						  if (!start)
								pold.SetFromPointF((PointF)gpenum.Current);
					 }


					 if (!start)
					 {
						  gpenum.MoveNext();
						  typeenum.MoveNext();
					 }
					 else
						  start = false;

					 p.SetFromPointF((PointF)gpenum.Current);
					 type = (byte)typeenum.Current;


					 // cp1 and cp2 look one and two points ahead, which for a Bezier start are the
					 // second control point and the end point; near the end of the array they keep
					 // their earlier values.
					 if ((i + 1) < path.PathTypes.Length)
						  cp1.SetFromPointF(path.PathPoints[i + 1]);

					 if ((i + 2) < path.PathTypes.Length)
						  cp2.SetFromPointF(path.PathPoints[i + 2]);


					 switch (type)
					 {
						  default:
								// Type 2 and any other value add nothing.
								continue;
						  case 2:
								continue;
						  case 0: // start of figure
								// A figure start only records the point that closing edges return
								// to.
								startfigure = p;
								continue;
						  case 1: // line
								if (init)
									 AddEdge(new LineEdge(pold, p));
								else
									 AddEdge(new LineEdge(pold, p));
								continue;
						  case 129: // line closing the figure
								if (init)
								{
									 AddEdge(new LineEdge(pold, p));
									 // A closing line also gets an edge back to the figure start,
									 // unless it already ends there.
									 if (p != startfigure)
										  AddEdge(new LineEdge(p, startfigure));
								}
								else
								{
									 AddEdge(new LineEdge(pold, p));
									 if (p != startfigure)
										  AddEdge(new LineEdge(p, startfigure));
								}
								init = false;
								continue;
						  case 3: // bezier
								{
									 Boolean closesFigure = false;
									 do
									 {
										  // pold, p, cp1 and cp2 are the Bezier's start, two
										  // control points and end. If the end lies as far from
										  // the computed circle center as the start, within 1
										  // percent in squared distance, the curve is taken as one
										  // circular arc from pold to cp2.
										  MilPoint temp1 = GeometryMath.CircleCenter(pold, p, cp1, cp2);
										  double dist1 = pold.X - temp1.X;
										  double dist2 = (pold.Y - temp1.Y);
										  double dist = (dist1 * dist1) + (dist2 * dist2);

										  double dist3 = cp2.X - temp1.X;
										  double dist4 = cp2.Y - temp1.Y;
										  double dist5 = (dist3 * dist3) + (dist4 * dist4);

										  if (Math.Abs(Math.Abs(dist5 / dist) - 1) < 0.01)
										  {
												Boolean clockwise = GeometryMath.IsClockwise(pold, cp2, temp1);

												// A center equal to the origin is handled as no
												// circle, and the curve becomes a straight line when
												// its endpoints differ.
												if (temp1 != MilPoint.Origin)
												{
													 if (init)
														  AddQuadraticCurve(pold, cp2, temp1, clockwise);
													 else
														  AddQuadraticCurve(pold, cp2, temp1, clockwise);
												}
												else if (pold != cp2)
												{
													 if (init)
														  AddEdge(new LineEdge(pold, cp2));
													 else
														  AddEdge(new LineEdge(pold, cp2));
												}
										  }
										  else
										  {
												MilPoint last = pold;
												MilPoint newpoint = default(MilPoint);
												// Otherwise the curve is sampled at fractions
												// stepping by 0.1f from 0.1 up to at most 0.9 and
												// joined by line edges, with a final edge to the end
												// point cp2.
												for (Double dblfraction = 0.1f; dblfraction <= 0.9f; dblfraction = dblfraction + 0.1f)
												{
													 // Horner form of the cubic Bernstein formula
													 // P0(1-t)^3 + 3t(1-t)^2 P1 + 3t^2(1-t) P2 + t^3 P3,
													 // with t = dblfraction. Example: at t = 0.5 the
													 // weights are 0.125, 0.375, 0.375 and 0.125.
													 newpoint.X = ((pold.X * (1 - dblfraction) + 3 * dblfraction * p.X) * (1 - dblfraction) + 3 * dblfraction * dblfraction * cp1.X) * (1 - dblfraction) + dblfraction * dblfraction * dblfraction * cp2.X;
													 newpoint.Y = ((pold.Y * (1 - dblfraction) + 3 * dblfraction * p.Y) * (1 - dblfraction) + 3 * dblfraction * dblfraction * cp1.Y) * (1 - dblfraction) + dblfraction * dblfraction * dblfraction * cp2.Y;


													 if (init)
														  AddEdge(new LineEdge(last, newpoint));
													 else
														  AddEdge(new LineEdge(last, newpoint));
													 last = newpoint;
												}

												if (init)
													 AddEdge(new LineEdge(last, cp2));
												else
													 AddEdge(new LineEdge(last, cp2));
										  }

										  // If the type two points ahead is 131, this Bezier ends
										  // the figure: the enumerators step onto its last point
										  // and the loop stops so the closing edge below is added.
										  if (path.PathTypes[i + 2] == 131)
										  {
												i = i + 2;
												gpenum.MoveNext();
												typeenum.MoveNext();
												pold.SetFromPointF((PointF)gpenum.Current);
												gpenum.MoveNext();
												typeenum.MoveNext();
												p.SetFromPointF((PointF)gpenum.Current);
												type = (byte)typeenum.Current;
												if ((i + 1) < path.PathTypes.Length)
													 cp1.SetFromPointF(path.PathPoints[i + 1]);
												if ((i + 2) < path.PathTypes.Length)
													 cp2.SetFromPointF(path.PathPoints[i + 2]);
												closesFigure = true;
										  }
										  else
										  {
												// Otherwise i jumps three points to the next
												// segment; the enumerators move two points to reach
												// the new start pold and one more for p, and the
												// method returns when the data runs out.
												i = i + 3;
												if (i >= path.PathTypes.Length)
													 return;
												gpenum.MoveNext();
												typeenum.MoveNext();
												gpenum.MoveNext();
												typeenum.MoveNext();
												pold.SetFromPointF((PointF)gpenum.Current);
												gpenum.MoveNext();
												typeenum.MoveNext();
												p.SetFromPointF((PointF)gpenum.Current);
												type = (byte)typeenum.Current;
												if ((i + 1) < path.PathTypes.Length)
													 cp1.SetFromPointF(path.PathPoints[i + 1]);
												if ((i + 2) < path.PathTypes.Length)
													 cp2.SetFromPointF(path.PathPoints[i + 2]);
										  }
									 }
									 while (!closesFigure && type == 3);

									 // A Bezier run that ends on a non-Bezier point backs i up one
									 // and sets start, so the next pass handles the point the
									 // enumerators already stand on, under its own type, without
									 // advancing them again.
									 if (!closesFigure)
									 {
										  i--;
										  start = true;
										  continue;
									 }
								}
								break;
						  case 131: // bezier closing the figure
								break;
					 }

					 // Reached after a closing Bezier or a bare 131 point: adds the edge back to
					 // the figure start unless the last point is already there.
					 if (p != startfigure)
					 {
						  if (init)
								AddEdge(new LineEdge(p, startfigure));
						  else
								AddEdge(new LineEdge(p, startfigure));
					 }
					 init = false;
				}
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public System.Drawing.Drawing2D.GraphicsPath ToGraphicsPath()
		  {
				System.Drawing.Drawing2D.GraphicsPath gpath =
						  new System.Drawing.Drawing2D.GraphicsPath();

				foreach (Segment k in Edges)
				{
					 if (k.Type == Polygon.EdgeType.Line)
						  gpath.AddLine(k.Start.ToPointF(), k.End.ToPointF());
					 else
					 {
						  MilPoint center = ((ArcEdge)k).Center;
						  double radius = ((ArcEdge)k).Radius;
						  double start = GeometryMath.AngleOfLine(k.Start, center);
						  double end = GeometryMath.AngleOfLine(k.End, center);
						  double sweep = 0;

						  if (start < 0) start += 360;
						  if (end < 0) end += 360;

						  // Both angles are first brought into 0 to 360, and the sweep is then
						  // never positive. Example: start 30, end 90 gives sweep -300; start 90,
						  // end 30 gives sweep -60.
						  if (end > start)
								sweep = -(360 - end + start);
						  else
								sweep = (end - start);

						  // Clockwise arcs begin at the start angle with that sweep; the others
						  // begin at the end angle with the sweep negated.
						  if (((ArcEdge)k).IsClockwise)
								gpath.AddArc((float)(center.X - radius), (float)(center.Y - radius), (float)(2 * radius),
										  (float)(2 * radius), (float)start, (float)sweep);
						  else
								gpath.AddArc((float)(center.X - radius), (float)(center.Y - radius), (float)(2 * radius),
										  (float)(2 * radius), (float)end, -(float)(sweep));
					 }
				}
				return gpath;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public ArrayList FindIntersections(Segment segment, ArrayList indices)
		  {
				ArrayList od = new ArrayList();
				indices.Clear();

				MilPoint p1 = MilPoint.Origin;
				MilPoint p2 = MilPoint.Origin;

				int n = -1;
				foreach (Segment k in Edges)
				{
					 ++n;
					 if (segment is LineEdge)
					 {
						  // A point is kept only if its X is not positive infinity and
						  // AddUniquePoint returns true for it, and only then is the edge index
						  // recorded; line-line, line-arc and arc-arc pairs each use the matching
						  // intersection method.
						  if (k is LineEdge
									 && ((LineEdge)segment).IntersectWith((LineEdge)k, ref p1)
									 == Polygon.ERelation.IsIntersecting
									 && p1.X != Double.PositiveInfinity
									 && GeometryMath.AddUniquePoint(ref od, p1))
								indices.Add(n);

						  if (k is ArcEdge
									 && ((ArcEdge)k).IntersectLine((LineEdge)segment, ref p1, ref p2)
									 == Polygon.ERelation.IsIntersecting)
						  {
								if (p1.X != Double.PositiveInfinity
										  && GeometryMath.AddUniquePoint(ref od, p1))
									 indices.Add(n);

								if (p2.X != Double.PositiveInfinity
										  && GeometryMath.AddUniquePoint(ref od, p2))
									 indices.Add(n);
						  }
					 }
					 if (segment is ArcEdge)
					 {
						  if (k is LineEdge
									 && ((ArcEdge)segment).IntersectLine((LineEdge)k, ref p1, ref p2)
									 == Polygon.ERelation.IsIntersecting)
						  {
								if (p1.X != Double.PositiveInfinity
										  && GeometryMath.AddUniquePoint(ref od, p1))
									 indices.Add(n);

								if (p2.X != Double.PositiveInfinity
										  && GeometryMath.AddUniquePoint(ref od, p2))
									 indices.Add(n);
						  }

						  if (k is ArcEdge
									 && ((ArcEdge)k).IntersectArc((ArcEdge)segment, ref p1, ref p2)
									 == Polygon.ERelation.IsIntersecting)
						  {
								if (p1.X != Double.PositiveInfinity)
									 if (GeometryMath.AddUniquePoint(ref od, p1))
										  indices.Add(n);

								if (p2.X != Double.PositiveInfinity)
									 if (GeometryMath.AddUniquePoint(ref od, p2))
										  indices.Add(n);
						  }
					 }
				}
				return od;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public ShapePath Clone()
		  {
				ShapePath clone = new ShapePath();
				clone.SetHatchColor(GetHatchColor());

				clone.OutlineStyle = OutlineStyle;
				clone.IsClosed = IsClosed;
				clone.IsFilled = IsFilled;

				foreach (Segment k in Edges)
				{
					 if (k is LineEdge)
					 {
						  LineEdge ccl = new LineEdge(k.Start, k.End);
						  ccl.Attributes = k.Attributes;
						  clone.AddEdge(ccl);
					 }
					 else if (k is ArcEdge)
					 {
						  ArcEdge c =
					  new ArcEdge(k.Start, k.End, ((ArcEdge)k).Center, ((ArcEdge)k).Radius, ((ArcEdge)k).IsClockwise);
						  c.Attributes = k.Attributes;
						  clone.AddEdge(c);
					 }
				}

				clone.RecalculateEnvelope();
				clone.RebuildBuckets();
				return clone;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public Boolean IsRectangle()
		  {
				if (Edges != null && Edges.Count == 4)
				{
					 int ecount = 0, ncount = 0;
					 foreach (Segment k in Edges)
					 {
						  if (!(k is LineEdge))
								break;

						  if (k.Start.X == k.End.X)
								ecount++;
						  else if (k.Start.Y == k.End.Y)
								ncount++;
					 }
					 if (ecount == 2 && ncount == 2)
						  return true;
				}
				return false;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public ShapePath TransformWithoutRotation(AffineTransform transform)
		  {
				ShapePath poly = new ShapePath();

				try
				{
					 foreach (Object k in Edges)
					 {
						  Segment c = ((Segment)k).TransformNoRotate(transform);
						  if (c != null)
								poly.Edges.Add(c);
					 }
				}
				catch
				{
				}

				poly.OutlineStyle = OutlineStyle;
				poly.SetHatchColor(GetHatchColor());
				poly.SetEnvelope(transform.TransformBounds(EnsureEnvelope()));
				return poly;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public ShapePath TransformSegments(AffineTransform transform)
		  {
				// Each segment appends its own transformed form to poly through the ref argument;
				// after a caught exception the partial path is returned, with its envelope
				// recomputed from the edges it holds.
				ShapePath poly = new ShapePath();

				try
				{
					 foreach (Object k in Edges)
						  ((Segment)k).Transform(transform, ref poly);
				}
				catch
				{
				}
				poly.RecalculateEnvelope();
				poly.OutlineStyle = OutlineStyle;
				poly.SetHatchColor(GetHatchColor());
				return poly;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  Hashtable GroupByXAtY(ArrayList segments, double y)
		  {
				Hashtable at = new Hashtable();

				foreach (Segment k in segments)
				{
					 if (k.Start.Y == y)
					 {
						  if (!at.ContainsKey(k.Start.X))
						  {
								ArrayList b = new ArrayList();
								b.Add(k);
								at.Add(k.Start.X, b);
						  }
						  else
								((ArrayList)at[k.Start.X]).Add(k);
					 }

					 if (k.End.Y == y)
					 {
						  if (!at.ContainsKey(k.End.X))
						  {
								ArrayList b = new ArrayList();
								b.Add(k);
								at.Add(k.End.X, b);
						  }
						  else
								((ArrayList)at[k.End.X]).Add(k);
					 }
				}

				return at;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  int CountCrossingsLeft(Double y, double x, ArrayList segments, Segment first, Segment second)
		  {

				int p = 0;
				foreach (Segment k in segments)
				{
					 if (k.IsEquivalentTo(first) || k.IsEquivalentTo(second))
						  continue;

					 if (k.Start.X > x && k.End.X > x) continue;
					 if (k.Start.Y <= y && k.End.Y <= y) continue;
					 if (k.Start.Y > y && k.End.Y > y) continue;

					 if (k.GetXValue(y) < x)
						  p++;
				}
				return p;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  void AddSplitPoints(ref Hashtable splits, ArrayList segments, Double x, Double y, SplitDirection direction, Segment first, Segment second)
		  {
				Double l = Double.MinValue;
				Double rm = Double.MaxValue;

				Segment lft = null;
				Segment rgt = null;

				foreach (Segment k in segments)
				{
					 if (Math.Min(k.Start.Y, k.End.Y) > y ||
								  Math.Max(k.Start.Y, k.End.Y) < y)
						  continue;

					 if (k.IsEquivalentTo(first) || k.IsEquivalentTo(second))
						  continue;

					 Double xon = k.GetXValue(y);

					 if (xon < x && xon > l)
					 {
						  l = xon;
						  lft = k;
					 }
					 else if (xon < x && xon == l)
					 {
						  if (k.Start.X + k.End.X > lft.Start.X + lft.End.X)
						  {
								l = xon;
								lft = k;
						  }
					 }

					 if (xon > x && xon < rm)
					 {
						  rm = xon;
						  rgt = k;
					 }
					 else if (xon > x && xon == rm)
					 {
						  if (k.Start.X + k.End.X < rgt.Start.X + rgt.End.X)
						  {
								rm = xon;
								rgt = k;
						  }
					 }
				}

				if (direction == SplitDirection.Left || direction == SplitDirection.Both)
				{
					 if (lft != null)
					 {
						  if (!splits.ContainsKey(lft))
						  {
								ArrayList al = new ArrayList();
								al.Add(new MilPoint(l, y));
								splits.Add(lft, al);
						  }
						  else
								((ArrayList)splits[lft]).Add(new MilPoint(l, y));
					 }
				}

				if (direction == SplitDirection.Right || direction == SplitDirection.Both)
				{
					 if (rgt != null)
					 {
						  if (!splits.ContainsKey(rgt))
						  {
								ArrayList al = new ArrayList();
								al.Add(new MilPoint(rm, y));
								splits.Add(rgt, al);
						  }
						  else
								((ArrayList)splits[rgt]).Add(new MilPoint(rm, y));
					 }
				}
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  Double ComputeStripArea(Segment first, Segment second)
		  {
				Double cm = 0;
				Double height = Math.Abs(first.Start.Y - first.End.Y) * 25.4f / 1000;
				if (first is LineEdge && second is LineEdge)
					 cm = Math.Abs(((first.Start.X + first.End.X) / 2)
								- ((second.Start.X + second.End.X) / 2)) * 25.4f / 1000 * height;
				else
				{
					 cm = Math.Abs(((first.Start.X + first.End.X) / 2) - ((second.Start.X + second.End.X) / 2)) * 25.4f / 1000 * height;
					 if (first is ArcEdge)
					 {
						  ArcEdge asb = (ArcEdge)first;
						  Double chrd = (GeometryMath.Distance(asb.Start, asb.End));
						  Double swpang = (GeometryMath.SweepAngle(asb.Start, asb.End, asb.Center, true));
						  // An arc edge adds or removes its circular segment: sector (sweep/360 *
						  // pi r^2) minus the triangle 1/2 * chord * r cos(sweep/2). Example: r =
						  // 10, sweep 90: sector 78.54, chord 14.14, r cos 45 = 7.07, triangle 50,
						  // segment 28.54, then scaled twice.
						  Double segar = swpang / 360 * Math.PI * asb.Radius * asb.Radius;
						  Double tria = asb.Radius * Math.Cos(swpang / 2 * Math.PI / 180);
						  Double sgCm = (segar - (1.0 / 2 * chrd * tria)) * 25.4f / 1000
									 * 25.4f / 1000;

						  // Whether the segment is added or removed depends on the arc's y
						  // direction, with the opposite rule for the right edge than for the
						  // left.
						  if (asb.Start.Y > asb.End.Y)
								cm = cm - sgCm;
						  else
								cm = cm + sgCm;
					 }
					 if (second is ArcEdge)
					 {
						  ArcEdge gsb = (ArcEdge)second;
						  Double chrd = (GeometryMath.Distance(gsb.Start, gsb.End));
						  Double swpang = (GeometryMath.SweepAngle(gsb.Start, gsb.End, gsb.Center, true));
						  Double segar = swpang / 360 * Math.PI * gsb.Radius * gsb.Radius;
						  Double tria = gsb.Radius * Math.Cos(swpang / 2 * Math.PI / 180);
						  Double sgCm = (segar - (1.0 / 2 * chrd * tria)) * 25.4f / 1000
									 * 25.4f / 1000;
						  if (gsb.Start.Y > gsb.End.Y)
								cm = cm + sgCm;
						  else
								cm = cm - sgCm;
					 }
				}
				return cm;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public Double ComputeArea()
		  {
				ArrayList regions = ComputeRegions();
				Double area = 0;

				foreach (ArrayList pair in regions)
				{
					 if (pair.Count == 2)
					 {
						  Segment left = (Segment)pair[0];
						  Segment right = (Segment)pair[1];
						  area = area + ComputeStripArea(left, right);
					 }
				}

				return area;
		  }


		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void Normalize(Double tolerance)
		  {
				NormalizeSegments(tolerance, true);
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public void NormalizeSegments(Double tolerance, Boolean rebuild)
		  {
				ArrayList result = new ArrayList();
				// MilPoint.Origin marks "no pending start"; the kept segments are edited in place
				// through their Start and End setters.
				MilPoint pendingStart = MilPoint.Origin;
				Segment last = null;

				foreach (Segment segment in Edges)
				{
					 if (segment is LineEdge)
					 {
						  if (!GeometryMath.AreClose(segment.Start, segment.End, 0.0001))
						  {
								if (pendingStart != MilPoint.Origin)
								{
									 segment.Start = pendingStart;
									 pendingStart = MilPoint.Origin;
								}
								result.Add(segment);
								last = segment;
						  }
						  else if (last != null)
								last.End = segment.End;
						  else
								pendingStart = segment.Start;
					 }
					 else if (segment is ArcEdge)
					 {
						  ArrayList arcs = ((ArcEdge)segment).ToSegments(tolerance, 0.0001);
						  if (arcs.Count > 0)
								result.AddRange(arcs);
						  else
								result.Add(new LineEdge(segment.Start, segment.End));
						  last = (Segment)result[result.Count - 1];
						  if (pendingStart != MilPoint.Origin)
						  {
								((Segment)result[0]).Start = pendingStart;
								pendingStart = MilPoint.Origin;
						  }
					 }
				}

				Edges = result;

				// The index is rebuilt only on request, for callers that will change Edges again
				// first.
				if (rebuild)
					 RebuildIndex(true);
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public ArrayList ComputeRegions()
		  {
				// sl lists, by y in ascending order, every segment with an endpoint at that y; ycl
				// holds the non-horizontal segments, which alone can bound a strip, and
				// zero-length ones are skipped.
				SortedList sl = new SortedList();
				ArrayList ycl = new ArrayList();

				foreach (Segment k in Edges)
				{
					 if (k.Start == k.End) continue;
					 if (k.Start.Y != k.End.Y)
						  ycl.Add(k);

					 if (!sl.ContainsKey(k.Start.Y))
					 {
						  ArrayList al = new ArrayList();
						  al.Add(k);
						  sl.Add(k.Start.Y, al);
					 }
					 else ((ArrayList)sl[k.Start.Y]).Add(k);

					 if (k.Start.Y != k.End.Y)
					 {
						  if (!sl.ContainsKey(k.End.Y))
						  {
								ArrayList al = new ArrayList();
								al.Add(k);
								sl.Add(k.End.Y, al);
						  }
						  else ((ArrayList)sl[k.End.Y]).Add(k);
					 }
				}

				ycl.Sort(new MinimumExtentComparer());
				Hashtable nht = new Hashtable();
				// pv is a scratch path over ycl only, so FindEdgesInEnvelope can be asked for the
				// edges near each y without the horizontal ones.
				ShapePath pv = new ShapePath();
				pv.Edges = ycl;
				pv.RebuildBuckets();

				foreach (Double y in sl.Keys)
				{
					 ArrayList atY = (ArrayList)sl[y];
					 Hashtable byX = GroupByXAtY(atY, y);
					 // The query rectangle spans y plus or minus 0.01.
					 ArrayList lincls = pv.FindEdgesInEnvelope(new RectangleD(0, y - 0.01f, 1, 0.02f));

					 foreach (Double key in byX.Keys)
					 {
						  SplitDirection eDirection = SplitDirection.None;
						  ArrayList group = (ArrayList)byX[key];

						  // Only vertices where exactly two segments meet are classified; ext is
						  // true when an even number of crossings lie to the left of the vertex.
						  if (group.Count == 2)
						  {
								Segment p1 = (Segment)group[0];
								Segment p2 = (Segment)group[1];

								Boolean ext = (CountCrossingsLeft(y, key, lincls, p1, p2) % 2 == 0);

								Double p1mxx = Math.Max(p1.Start.X, p1.End.X);
								Double p1mnx = Math.Min(p1.Start.X, p1.End.X);
								Double p1mxy = Math.Max(p1.Start.Y, p1.End.Y);
								Double p1mny = Math.Min(p1.Start.Y, p1.End.Y);

								Double p2mxx = Math.Max(p2.Start.X, p2.End.X);
								Double p2mnx = Math.Min(p2.Start.X, p2.End.X);
								Double p2mxy = Math.Max(p2.Start.Y, p2.End.Y);
								Double p2mny = Math.Min(p2.Start.Y, p2.End.Y);

								// Vertices where both segments are horizontal at the same y need
								// no split.
								if (!(p1mxy == p1mny &&
											 p2mxy == p2mny &&
											 p1mxy == p2mxy))
								{
									 // One horizontal segment plus one rising or falling: the
									 // split side depends on whether the horizontal runs right
									 // (min x at the vertex) or left (max x at the vertex), on
									 // which way the other edge goes, and on ext.
									 if (p1mxy == p1mny)
									 {
										  if (p2mxy > p1mxy && p2mny == p1mxy)
										  {
												if (p1mxx > key && p1mnx == key)
													 eDirection = ext ? SplitDirection.None : SplitDirection.Left;
												else if (p1mxx == key && p1mnx < key)
													 eDirection = ext ? SplitDirection.Right : SplitDirection.None;
										  }
										  else if (p2mxy == p1mxy && p2mny < p1mxy)
										  {
												if (p1mxx > key && p1mnx == key)
													 eDirection = ext ? SplitDirection.None : SplitDirection.Left;
												else if (p1mxx == key && p1mnx < key)
													 eDirection = ext ? SplitDirection.None : SplitDirection.Right;
										  }
									 }
									 else if (p2mxy == p2mny)
									 {
										  if (p1mxy > p2mxy && p1mny == p2mxy)
										  {
												if (p2mxx > key && p2mnx == key)
													 eDirection = ext ? SplitDirection.None : SplitDirection.Left;
												else if (p2mxx == key && p2mnx < key)
													 eDirection = ext ? SplitDirection.Right : SplitDirection.None;
										  }
										  else if (p1mxy == p2mxy && p1mny < p2mxy)
										  {
												if (p2mxx > key && p2mnx == key)
													 eDirection = ext ? SplitDirection.None : SplitDirection.Left;
												else if (p2mxx == key && p2mnx < key)
													 eDirection = ext ? SplitDirection.None : SplitDirection.Right;
										  }
									 }
									 else
									 {
										  // Two non-horizontal segments: if one continues past the
										  // vertex (one above, one below), split right when ext,
										  // else left. If both lie on the same side (a peak or
										  // valley), split both neighbours when not ext, none when
										  // ext.
										  if (p1mxy == p2mny || p1mny == p2mxy)
												eDirection = ext ? SplitDirection.Right : SplitDirection.Left;
										  else if (p1mxy == p2mxy || p1mny == p2mny)
												eDirection = ext ? SplitDirection.None : SplitDirection.Both;
									 }

									 if (!eDirection.Equals(SplitDirection.None))
									 {
										  AddSplitPoints(ref nht, lincls, key, y, eDirection, p1, p2);
									 }

								}
						  }
					 }
				}

				ArrayList fnl = new ArrayList();

				// Edges without split points pass through; the others are cut at their points in
				// PointYComparer order, skipping points at an endpoint and failed splits. The
				// piece with the lower Start.Y is emitted and the other is cut further.
				foreach (Segment ees in ycl)
				{
					 if (!nht.ContainsKey(ees))
					 {
						  fnl.Add(ees);
						  continue;
					 }

					 Segment frs = ees, lst = null, tmp = null;
					 ArrayList se = (ArrayList)nht[ees];
					 se.Sort(new PointYComparer());

					 foreach (MilPoint splitPoint in se)
					 {
						  if (splitPoint == frs.Start) continue;
						  if (splitPoint == frs.End) continue;
						  if (!frs.SplitExact(splitPoint, out lst, out tmp))
								continue;

						  if (lst.Start.Y < tmp.Start.Y)
						  {
								fnl.Add(lst);
								frs = tmp;
						  }
						  else
						  {
								fnl.Add(tmp);
								frs = lst;
						  }
					 }
					 fnl.Add(frs);
				}

				// Pieces are sorted by MinimumExtentComparer and gathered into runs sharing the
				// same minimum y; only runs of even size are paired.
				fnl.Sort(new MinimumExtentComparer());
				ArrayList ffnl = new ArrayList();

				for (int idx = 0; idx < fnl.Count; idx++)
				{
					 Segment current = (Segment)fnl[idx];
					 Double minY = Math.Min(current.Start.Y, current.End.Y);
					 ArrayList group = new ArrayList();
					 group.Add(current);

					 for (int j = idx + 1; j < fnl.Count; j++)
					 {
						  Segment next = (Segment)fnl[j];
						  Double nextMinY = Math.Min(next.Start.Y, next.End.Y);

						  if (minY != nextMinY)
								break;

						  group.Add(next);
						  idx++;
					 }

					 if (group.Count % 2 == 0)
					 {
						  group = (ArrayList)group.Clone();
						  ArrayList pairs = new ArrayList();

						  // Within a run, segments with the same top y form a set; odd sets are
						  // dropped, and the rest are sorted by ExtentComparer and taken in
						  // consecutive twos as left/right pairs.
						  while (group.Count > 0)
						  {
								ArrayList rest = new ArrayList();
								ArrayList sameTop = new ArrayList();

								Segment nn = (Segment)group[0];
								sameTop.Add(nn);
								Double topY = Math.Max(nn.Start.Y, nn.End.Y);

								for (int k = 1; k < group.Count; k++)
								{
									 Segment other = (Segment)group[k];
									 Double otherTopY = Math.Max(other.Start.Y, other.End.Y);
									 if (topY == otherTopY)
										  sameTop.Add(other);
									 else
										  rest.Add(other);
								}

								if (sameTop.Count % 2 != 0)
								{
									 group = rest;
									 continue;
								}

								group = rest;

								if (sameTop.Count == 2)
								{
									 sameTop.Sort(new ExtentComparer());
									 pairs.Add(sameTop);
								}
								else
								{
									 sameTop.Sort(new ExtentComparer());
									 for (int n = 0; n < sameTop.Count; n = n + 2)
									 {
										  ArrayList pair = new ArrayList();
										  pair.Add((Segment)sameTop[n]);
										  pair.Add((Segment)sameTop[n + 1]);
										  pairs.Add(pair);
									 }
								}
						  }

						  ffnl.AddRange(pairs);
					 }
				}

				return ffnl;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public Boolean IsNearestSegmentDescending()
		  {
				if (Edges.Count == 0)
					 return false;

				Boolean result = false;
				double wy = EnsureEnvelope().Y + (Double)EnsureEnvelope().Height / 2;
				Segment nearest = null;
				Double minX = Double.MaxValue;

				foreach (Segment k in Edges)
				{
					 RectangleD bounds = k.GetBounds();

					 if (bounds.Top <= wy &&
								bounds.Bottom >= wy &&
								bounds.Height != 0)
					 {
						  Double xValue = k.GetXValue(wy);
						  if (xValue < minX)
						  {
								minX = xValue;
								nearest = k;
						  }
					 }
				}

				try
				{
					 if (nearest.Start.Y < nearest.End.Y)
						  result = true;
					 else
						  result = false;
				}
				catch (System.Exception)
				{
				}

				return result;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public Double MaxHeightInRange(Double minY, Double maxY)
		  {
				Double result = Double.MinValue;

				foreach (Object k in Edges)
				{
					 RectangleD bounds = ((Segment)k).GetBounds();
					 if (
									 ((bounds.Top <= minY && bounds.Bottom >= minY)
										  || (bounds.Top <= maxY && bounds.Bottom >= maxY)
										  || (minY <= bounds.Top && maxY >= bounds.Top)
											|| (minY <= bounds.Bottom && maxY >= bounds.Bottom)))
					 {
						  if (bounds.Right > result)
								result = bounds.Right;
					 }
				}
				return result;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public Double MinYInRange(Double minY, Double maxY)
		  {
				Double result = Double.MaxValue;

				foreach (Object k in Edges)
				{
					 RectangleD bounds = ((Segment)k).GetBounds();
					 if (
									 ((bounds.Top <= minY && bounds.Bottom >= minY)
										  || (bounds.Top <= maxY && bounds.Bottom >= maxY)
										  || (minY <= bounds.Top && maxY >= bounds.Top)
											|| (minY <= bounds.Bottom && maxY >= bounds.Bottom)))
					 {
						  if (bounds.Left < result)
								result = bounds.Left;
					 }
				}
				return result;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public MilPoint MinXPoint()
		  {
				// Returns the endpoint with the smallest X, the first found on ties; an empty path
				// returns (Double.MaxValue, 0).
				MilPoint r = new MilPoint(Double.MaxValue, 0);

				foreach (Segment k in Edges)
				{
					 if (k.Start.X < r.X)
						  r = k.Start;

					 if (k.End.X < r.X)
						  r = k.End;
				}

				return r;
		  }

		  [MethodImpl(MethodImplOptions.NoInlining)]
		  public MilPoint MaxXPoint()
		  {
				// Returns the endpoint with the largest X, the first found on ties; an empty path
				// returns (Double.MinValue, 0).
				MilPoint r = new MilPoint(Double.MinValue, 0);

				foreach (Segment k in Edges)
				{
					 if (k.Start.X > r.X)
						  r = k.Start;


					 if (k.End.X > r.X)
						  r = k.End;
				}

				return r;
		  }
	 }
}

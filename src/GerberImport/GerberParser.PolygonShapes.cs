/*
 * Builds `SurfaceShape` outlines for Gerber import in four ways: a closed polygon from a point
 * array, a path or regular polygon parsed from comma-separated text, and centred regular-polygon,
 * circle or obround shapes with an optional round or rectangular hole. Each builds a
 * `SegmentedCurve` contour and adds it to `shape.Contours`; every path that adds a contour ends
 * with `OrientContours`, after all its contours exist. The Parse methods consume tokens in a fixed
 * order through `TakeToken` and add to a shape passed by ref. The Build and Create methods return
 * a new shape whose `Layer` is the given state, and shape and layer bounds are widened with each
 * finished contour.
 */
namespace GerberImport
{
	using System;
	using System.Collections;
	using System.Runtime.CompilerServices;
	using CadGeometry;
	using App.Items;
	using App.Schematic.Graphics;
	using Geometry2;
	using App.Geometry;
	using Geometry.Transforms;
	using Utilities;

	public partial class GerberParser
	{
		/// <summary>
		/// Closes the outline with one segment per consecutive point pair plus one from the last
		/// point back to the first, so points A, B, C give A→B, B→C, C→A. `points` needs at least
		/// one element because `points[0]` is read unconditionally; a single point gives one
		/// zero-length segment.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private SurfaceShape BuildPolygonShape(MilPoint[] points, ItemState state, double rotation)
		{
			SurfaceShape shape = new SurfaceShape();
			shape.Layer = state;

			SegmentedCurve curve = new SegmentedCurve();
			curve.Layer = state;
			curve.IsHollow = false;

			curve.origin.X = points[0].X;
			curve.origin.Y = points[0].Y;

			SchematicLine line;
			for (int i = 0; i < points.Length - 1; i++)
			{
				line = new SchematicLine();
				line.StartPoint = new MilPoint(points[i].X, points[i].Y);
				line.EndPoint = new MilPoint(points[i + 1].X, points[i + 1].Y);
				// The curve's bounds grow by each segment's box, and the layer bounds are widened
				// with the running curve bounds so the layer covers every contour built against
				// it.
				curve.Bounds = Equality.GeometryMath.CombineBounds(curve.Bounds, Equality.GeometryMath.RectangleFromPoints(line.StartPoint.X, line.StartPoint.Y, line.EndPoint.X, line.EndPoint.Y));
				shape.Layer.Bounds = Equality.GeometryMath.CombineBounds(shape.Layer.Bounds, curve.Bounds);
				curve.segments.Add(line);
			}
			line = new SchematicLine();
			line.StartPoint = new MilPoint(points[points.Length - 1].X, points[points.Length - 1].Y);
			line.EndPoint = new MilPoint(points[0].X, points[0].Y);
			curve.Bounds = Equality.GeometryMath.CombineBounds(curve.Bounds, Equality.GeometryMath.RectangleFromPoints(line.StartPoint.X, line.StartPoint.Y, line.EndPoint.X, line.EndPoint.Y));
			shape.Layer.Bounds = Equality.GeometryMath.CombineBounds(shape.Layer.Bounds, curve.Bounds);
			curve.segments.Add(line);
			// Shape bounds are combined once, after the closing segment, when the curve bounds are
			// complete.
			shape.Bounds = Equality.GeometryMath.CombineBounds(shape.Bounds, curve.Bounds);
			shape.Contours.Add(curve);
			// After rotating, the rotated shape's bounds overwrite `state.Bounds`, replacing the
			// unrotated extent combined above.
			if (rotation != 0d)
			{
				shape.Rotate(rotation);
				state.Bounds = shape.Bounds;
			}
			shape.OrientContours();
			return shape;
		}

		/// <summary>
		/// Tokens are read in order: fill type, point count, start x, start y, then point-count x/y
		/// pairs, then an optional rotation. Each pair adds a segment from the previous point, and
		/// no segment back to the start is added here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ParseSketchPath(string text, ref SurfaceShape shape, ItemState state)
		{
			// The string-table entry is stripped from the text before any token is taken.
			text = text.Replace(Resources2.StringTable.Get(14240), "");
			int fillType = int.Parse(TakeToken(ref text, ','));
			int pointCount = int.Parse(TakeToken(ref text, ','));
			SegmentedCurve curve = new SegmentedCurve();
			curve.Layer = state;
			double previousX = 0d;
			double previousY = 0d;
			double currentX = 0d;
			double currentY = 0d;
			// Fill type 0 gives a hollow contour, 2 makes hollowness follow `!isReady`, and any
			// other value gives a filled one.
			if (fillType == 0)
			{
				curve.IsHollow = true;
			}
			else
			{

				if (fillType == 2)
				{
					curve.IsHollow = !isReady;
				}
				else
				{
					curve.IsHollow = false;
				}

			}
			currentX = ParseLength(TakeToken(ref text, ','));
			currentY = ParseLength(TakeToken(ref text, ','));
			curve.origin.X = currentX;
			curve.origin.Y = currentY;
			// When the text runs out early the loop keeps counting but adds nothing, so fewer
			// pairs than the declared count give a shorter path rather than an exception.
			for (int i = 0; i < pointCount; i++)
			{
				previousX = currentX;
				previousY = currentY;
				if (text.Length != 0)
				{
					currentX = ParseLength(TakeToken(ref text, ','));
					currentY = ParseLength(TakeToken(ref text, ','));
					SchematicLine line = new SchematicLine();
					line.StartPoint = new MilPoint(previousX, previousY);
					line.EndPoint = new MilPoint(currentX, currentY);
					curve.Bounds = Equality.GeometryMath.CombineBounds(curve.Bounds, Equality.GeometryMath.RectangleFromPoints(line.StartPoint.X, line.StartPoint.Y, line.EndPoint.X, line.EndPoint.Y));
					curve.segments.Add(line);
				}
			}
			// Anything left after the pairs is taken as a rotation, parsed with
			// `AppHelper.NumberFormat` rather than `ParseLength`, and applied only to this contour
			// before its bounds are merged.
			if (text.Length > 0)
			{
				double rotation = double.Parse(TakeToken(ref text, ','), AppHelper.NumberFormat);
				if (rotation != 0d)
				{
					curve.Rotate(rotation);
				}
			}

			shape.Layer.Bounds = Equality.GeometryMath.CombineBounds(shape.Layer.Bounds, curve.Bounds);
			shape.Bounds = Equality.GeometryMath.CombineBounds(shape.Bounds, curve.Bounds);
			shape.Contours.Add(curve);
			shape.OrientContours();
		}

		/// <summary>
		/// Tokens are read in order: fill type, vertex count, centre x, centre y, diameter,
		/// rotation; unlike `ParseSketchPath`, the rotation token is required.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ParseRegularPolygon(string text, ref SurfaceShape shape, ItemState state)
		{
			text = text.Replace(Resources2.StringTable.Get(14240), "");
			int fillType = int.Parse(TakeToken(ref text, ','));
			int vertexCount = int.Parse(TakeToken(ref text, ','));
			SegmentedCurve curve = new SegmentedCurve();
			curve.Layer = state;

			if (fillType == 0)
			{
				curve.IsHollow = true;
			}
			else
			{

				if (fillType == 2)
				{
					curve.IsHollow = !isReady;
				}
				else
				{
					curve.IsHollow = false;
				}

			}
			// These two length tokens are the centre x and y. The polygon is built around this
			// centre.
			double centerX = ParseLength(TakeToken(ref text, ','));
			double centerY = ParseLength(TakeToken(ref text, ','));
			double diameter = ParseLength(TakeToken(ref text, ','));
			double rotation = double.Parse(TakeToken(ref text, ','), AppHelper.NumberFormat);
			// Vertices are evenly spaced on a circle of radius diameter/2 about the centre,
			// starting on the +X axis. For example, 6 vertices give 60° steps, and a diameter of
			// 10 with a zero centre puts the first vertex at (5,0). A count of zero or less adds
			// no contour.
			double step = 360d / vertexCount;
			double startAngle = 0d;
			ArrayList vertices = new ArrayList();
			for (int i = 0; i < vertexCount; i++)
			{
				MilPoint vertex = new MilPoint(diameter / 2d, 0d);
				AffineTransform transform = new AffineTransform();
				transform.Rotate(startAngle + i * step);
				transform.TransformPoint(ref vertex);
				vertices.Add(new MilPoint(vertex.X + centerX, vertex.Y + centerY));
			}
			if (vertices.Count > 0)
			{
				curve.origin.X = ((MilPoint)vertices[0]).X;
				curve.origin.Y = ((MilPoint)vertices[0]).Y;
				MilPoint next = MilPoint.Origin;
				MilPoint previous = (MilPoint)vertices[0];
				// The loop runs `Count` times and its last pass wraps to vertex 0, closing the
				// outline: 4 vertices give 0→1, 1→2, 2→3, 3→0.
				for (int i = 1; i <= vertices.Count; i++)
				{
					if (i < vertices.Count)
					{
						next = (MilPoint)vertices[i];
					}
					else
					{
						next = (MilPoint)vertices[0];
					}
					SchematicLine line = new SchematicLine();
					line.StartPoint = previous;
					line.EndPoint = next;
					previous = next;
					curve.Bounds = Equality.GeometryMath.CombineBounds(curve.Bounds, Equality.GeometryMath.RectangleFromPoints(line.StartPoint.X, line.StartPoint.Y, line.EndPoint.X, line.EndPoint.Y));
					curve.segments.Add(line);
				}
				// Segment order is reversed before the rotation is applied and before the contour
				// reaches the shape.
				curve.ReverseSegments();
				if (rotation != 0d)
				{
					curve.Rotate(rotation);
				}

				// Reached only with at least one vertex, so a zero vertex count leaves the shape
				// and layer bounds unchanged.
				shape.Layer.Bounds = Equality.GeometryMath.CombineBounds(shape.Layer.Bounds, curve.Bounds);
				shape.Bounds = Equality.GeometryMath.CombineBounds(shape.Bounds, curve.Bounds);
				shape.Contours.Add(curve);
				shape.OrientContours();
			}
		}

		/// <summary>
		/// Builds a polygon centred on the origin, first vertex at (diameter/2, 0). Diameter 8 with
		/// 4 vertices gives (4,0), (0,4), (-4,0), (0,-4). Rotation acts on the shape after the
		/// outline is added but before any hole, so holes stay unrotated. With zero vertices, it
		/// returns an empty shape with only `Layer` set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private SurfaceShape CreateRegularPolygon(double diameter, int vertexCount, double rotation, double holeWidth, double holeHeight, bool roundHole, ItemState state)
		{
			SurfaceShape shape = new SurfaceShape();
			shape.Layer = state;
			ArrayList vertices = new ArrayList();
			double step = 360d / vertexCount;
			for (int i = 0; i < vertexCount; i++)
			{
				MilPoint vertex = new MilPoint(diameter / 2d, 0d);
				AffineTransform transform = new AffineTransform();
				transform.Rotate(i * step);
				transform.TransformPoint(ref vertex);
				// Unlike `ParseRegularPolygon`, no centre offset is added, so vertices stay around
				// the origin.
				vertices.Add(vertex);
			}
			if (vertices.Count > 0)
			{
				SegmentedCurve curve = new SegmentedCurve();
				curve.origin.X = ((MilPoint)vertices[0]).X;
				curve.origin.Y = ((MilPoint)vertices[0]).Y;
				MilPoint next = MilPoint.Origin;
				MilPoint previous = (MilPoint)vertices[0];
				for (int i = 1; i <= vertices.Count; i++)
				{
					if (i < vertices.Count)
					{
						next = (MilPoint)vertices[i];
					}
					else
					{
						next = (MilPoint)vertices[0];
					}
					SchematicLine line = new SchematicLine();
					line.StartPoint = previous;
					line.EndPoint = next;
					previous = next;
					curve.Bounds = Equality.GeometryMath.CombineBounds(curve.Bounds, Equality.GeometryMath.RectangleFromPoints(line.StartPoint.X, line.StartPoint.Y, line.EndPoint.X, line.EndPoint.Y));
					curve.segments.Add(line);
				}
				curve.ReverseSegments();
				shape.Layer.Bounds = Equality.GeometryMath.CombineBounds(shape.Layer.Bounds, curve.Bounds);
				shape.Bounds = Equality.GeometryMath.CombineBounds(shape.Bounds, curve.Bounds);
				shape.Contours.Add(curve);
				if (rotation != 0d)
				{
					shape.Rotate(rotation);
				}
				// The round hole is one curve segment that starts and ends at (0, holeWidth/2)
				// around the origin, a circle of diameter holeWidth; holeHeight plays no part
				// here.
				if (holeWidth > 0d & roundHole == true)
				{
					curve = new SegmentedCurve();
					curve.IsHollow = true;
					curve.origin = new MilPoint(0d, holeWidth / 2d);
					curve.AddCurveSegment(new MilPoint(0d, holeWidth / 2d), new MilPoint(0d, holeWidth / 2d), new MilPoint(0d, 0d), false, true);
					shape.Contours.Add(curve);
				}
				// A rectangular hole needs both sizes positive and has corners at ±holeWidth/2,
				// ±holeHeight/2, starting top-left: width 2 and height 1 give (±1, ±0.5). The
				// `roundHole` tests make the two hole cases exclusive.
				if (holeWidth > 0d && holeHeight > 0d && roundHole == false)
				{
					curve = new SegmentedCurve();
					curve.IsHollow = true;
					curve.origin = new MilPoint(-holeWidth / 2d, holeHeight / 2d);
					curve.AddLineSegment(new MilPoint(-holeWidth / 2d, holeHeight / 2d), new MilPoint(-holeWidth / 2d, -holeHeight / 2d), true);
					curve.AddLineSegment(new MilPoint(-holeWidth / 2d, -holeHeight / 2d), new MilPoint(holeWidth / 2d, -holeHeight / 2d), true);
					curve.AddLineSegment(new MilPoint(holeWidth / 2d, -holeHeight / 2d), new MilPoint(holeWidth / 2d, holeHeight / 2d), true);
					curve.AddLineSegment(new MilPoint(holeWidth / 2d, holeHeight / 2d), new MilPoint(-holeWidth / 2d, holeHeight / 2d), true);
					shape.Contours.Add(curve);
				}
				shape.OrientContours();
			}
			return shape;
		}

		/// <summary>
		/// Despite the name, every outline built here uses curve segments: a circle when width
		/// equals height, otherwise an obround whose end caps have radius half the smaller
		/// dimension. Holes follow the same rules as `CreateRegularPolygon`, and there is no
		/// rotation step.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private SurfaceShape CreateRectangle(double width, double height, double holeWidth, double holeHeight, bool roundHole, ItemState state)
		{
			SurfaceShape shape = new SurfaceShape();
			shape.Layer = state;

			SegmentedCurve curve = new SegmentedCurve();
			if (width == height)
			{
				// Equal sides give one segment from (0, width/2) back to itself around the origin,
				// a circle of diameter width.
				curve.AddCurveSegment(new MilPoint(0d, width / 2d), new MilPoint(0d, width / 2d), new MilPoint(0d, 0d), true, true);
			}
			else
			{
				// Horizontal obround, for example width 10 and height 4: cap centres at (-3,0) and
				// (3,0) with radius 2, and straight edges at y=±2 from x=-3 to 3, so the extent is
				// ±5 by ±2.
				if (width > height)
				{
					//' build obround
					curve.origin = new MilPoint(-width / 2d + height / 2d, -height / 2d);
					curve.AddCurveSegment(new MilPoint(-width / 2d + height / 2d, -height / 2d), new MilPoint(-width / 2d + height / 2d, height / 2d), new MilPoint(-width / 2d + height / 2d, 0d), true, true);
					curve.AddLineSegment(new MilPoint(-width / 2d + height / 2d, height / 2d), new MilPoint(width / 2d - height / 2d, height / 2d), true);
					curve.AddCurveSegment(new MilPoint(width / 2d - height / 2d, height / 2d), new MilPoint(width / 2d - height / 2d, -height / 2d), new MilPoint(width / 2d - height / 2d, 0d), true, true);
					curve.AddLineSegment(new MilPoint(width / 2d - height / 2d, -height / 2d), new MilPoint(-width / 2d + height / 2d, -height / 2d), true);
				}
				else
				{
					//' build obround
					curve.origin = new MilPoint(-width / 2d, height / 2d - width / 2d);
					// Vertical case mirrors the horizontal one, with cap centres at (0, ±(height/2
					// - width/2)); width 4 and height 10 put them at (0, ±3).
					curve.AddCurveSegment(new MilPoint(-width / 2d, height / 2d - width / 2d), new MilPoint(width / 2d, height / 2d - width / 2d), new MilPoint(0d, height / 2d - width / 2d), true, true);
					curve.AddLineSegment(new MilPoint(width / 2d, height / 2d - width / 2d), new MilPoint(width / 2d, -height / 2d + width / 2d), true);
					curve.AddCurveSegment(new MilPoint(width / 2d, -height / 2d + width / 2d), new MilPoint(-width / 2d, -height / 2d + width / 2d), new MilPoint(0d, -height / 2d + width / 2d), true, true);
					curve.AddLineSegment(new MilPoint(-width / 2d, -height / 2d + width / 2d), new MilPoint(-width / 2d, height / 2d - width / 2d), true);
				}
			}
			// Bounds come from `curve.Bounds` as left by the `AddCurveSegment` and
			// `AddLineSegment` calls, since no per-segment combining happens in this method.
			shape.Layer.Bounds = Equality.GeometryMath.CombineBounds(shape.Layer.Bounds, curve.Bounds);
			shape.Bounds = Equality.GeometryMath.CombineBounds(shape.Bounds, curve.Bounds);
			shape.Contours.Add(curve);
			// Hole contours are added after the outline's bounds are merged, so they never widen
			// shape or layer bounds.
			if (holeWidth > 0d && roundHole == true)
			{
				//' add hole
				curve = new SegmentedCurve();
				curve.IsHollow = true;
				curve.origin = new MilPoint(0d, holeWidth / 2d);
				curve.AddCurveSegment(new MilPoint(0d, holeWidth / 2d), new MilPoint(0d, holeWidth / 2d), new MilPoint(0d, 0d), false, true);
				shape.Contours.Add(curve);
			}
			if (holeWidth > 0d && holeHeight > 0d && roundHole == false)
			{
				//' add hole
				curve = new SegmentedCurve();
				curve.IsHollow = true;
				curve.origin = new MilPoint(-holeWidth / 2d, holeHeight / 2d);
				curve.AddLineSegment(new MilPoint(-holeWidth / 2d, holeHeight / 2d), new MilPoint(-holeWidth / 2d, -holeHeight / 2d), true);
				curve.AddLineSegment(new MilPoint(-holeWidth / 2d, -holeHeight / 2d), new MilPoint(holeWidth / 2d, -holeHeight / 2d), true);
				curve.AddLineSegment(new MilPoint(holeWidth / 2d, -holeHeight / 2d), new MilPoint(holeWidth / 2d, holeHeight / 2d), true);
				curve.AddLineSegment(new MilPoint(holeWidth / 2d, holeHeight / 2d), new MilPoint(-holeWidth / 2d, holeHeight / 2d), true);
				shape.Contours.Add(curve);
			}
			// Orientation runs after any hole is added, so it sees the outline and its hole
			// together.
			shape.OrientContours();
			return shape;
		}
	}
}

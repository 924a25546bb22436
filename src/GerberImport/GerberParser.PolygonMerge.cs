/*
 * Builds surface shapes on a layer group. AddRectangle adds a single rectangle. MergePolygonGroups
 * unions a group's dark and clear primitives into merged surfaces that replace the group's
 * contents.
 */
using System.Collections;

namespace GerberImport
{
	public partial class GerberParser
	{
		/// <summary>
		/// Traces the rectangle as four connected edges from the bottom-left corner, going up,
		/// right, down and back to the start, then grows both the group's bounds and the shape's
		/// bounds by the curve's bounds.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddRectangle(Geometry.RectangleD rect, App.Items.ItemState group)
		{
			CadGeometry.SurfaceShape shape = new CadGeometry.SurfaceShape();
			shape.Layer = group;
			App.Geometry.SegmentedCurve curve = new App.Geometry.SegmentedCurve();
			curve.origin = new Geometry2.MilPoint(rect.Left, rect.Bottom);
			curve.AddLineSegment(new Geometry2.MilPoint(rect.Left, rect.Bottom), new Geometry2.MilPoint(rect.Left, rect.Top), true);
			curve.AddLineSegment(new Geometry2.MilPoint(rect.Left, rect.Top), new Geometry2.MilPoint(rect.Right, rect.Top), true);
			curve.AddLineSegment(new Geometry2.MilPoint(rect.Right, rect.Top), new Geometry2.MilPoint(rect.Right, rect.Bottom), true);
			curve.AddLineSegment(new Geometry2.MilPoint(rect.Right, rect.Bottom), new Geometry2.MilPoint(rect.Left, rect.Bottom), true);
			shape.Contours.Add(curve);
			shape.Layer.Bounds = Equality.GeometryMath.CombineBounds(shape.Layer.Bounds, curve.Bounds);
			shape.Bounds = Equality.GeometryMath.CombineBounds(shape.Bounds, curve.Bounds);
			shape.OrientContours();
			// Inserted at index 0, ahead of any shapes already in the group.
			group.Selectables.Insert(0, shape);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void MergePolygonGroups(ref App.Outlines.OutlineBuilder builder)
		{
			// Nothing to merge without a builder, a group, or at least one selectable.
			if (builder == null || builder.Group == null || builder.Group.Selectables.Count == 0) { return; }
			ArrayList candidates = new ArrayList();
			bool hasClear = false;
			bool hasDark = false;
			// Dark primitives are always collected; a clear one is collected only after a dark one
			// has been seen, so clear primitives before the first dark one are left out of the
			// merge.
			foreach (Board.Primitive primitive in builder.Group.Selectables)
			{
				if (primitive.DarkPolarity) { hasDark = true; candidates.Add(primitive); }
				else { hasClear = true; if (hasDark) { candidates.Add(primitive); } }
			}
			// The union runs only when both polarities occur in the group.
			if (hasClear && hasDark)
			{
				ArrayList polygons = new ArrayList();
				foreach (Board.Primitive primitive in candidates)
				{
					Geometry.Shapes.ShapePath polygon = primitive.getPolygon();
					// Missing or empty polygons are skipped; only clear polygons can have their
					// edge order reversed, and only when IsNearestSegmentDescending returns true.
					if (polygon != null && polygon.Edges.Count > 0) { polygon.RebuildIndex(true); if (!primitive.DarkPolarity && polygon.IsNearestSegmentDescending()) { polygon.ReverseEdges(); } polygons.Add(polygon); }
				}
				Geometry.Shapes.ShapePath merged = PolygonOps.PolygonOperations.UnionContours(polygons, false);
				// The group is cleared and refilled only when the union yields edges; otherwise
				// its original selectables stay as they were.
				if (merged != null && merged.Edges.Count > 0) { builder.Group.Selectables.Clear(); foreach (CadGeometry.SurfaceShape shape in CadGeometry.SurfaceShape.CreateSurfacesFromPolygon(merged)) { shape.Layer = builder.Group; builder.Group.Selectables.Add(shape); } }
			}
		}
	}
}

/*
 * Holds per-shape state: ordering, labels, visibility and edit flags, a property table, the
 * bounding box and the selectable primitives that SelectionManager.DeselectAll walks for each
 * selected shape.
 */
using System.Collections;
using App.Geometry;
using App.Shapes;
using CadGeometry;
using Geometry;
using Geometry2;
using SymbolCache;

namespace App.Items
{
	public class ItemState
	{
		public int Order;
		public string Label;

		public Shape Owner;
		public SymbolTable
				Observer;
		public Hashtable
				Properties;
		public ArrayList Selectables; // of Board.Primitive

		public RectangleD
				Bounds; // Bounding box

		public SurfaceShape
				Style;

		public SegmentedCurve
				Font;
		public MilPoint Kind;

		public bool IsSelected;

		public string Title;

		public bool IsDirty;
		public bool IsLocked;
		public bool IsVisible;
		public bool IsFilled;
		public bool IsMacro;
		public bool ShowPadCenters;
		/// <summary>Selected items are left out when the layer is drawn.</summary>
		public bool HideSelected;

		/// <summary>
		/// New state starts visible, unselected and clean, with empty bounds and Title "0"; Owner
		/// stays null until the owning shape sets it, as ImageLayer does.
		/// </summary>
		public ItemState()
		{
			Kind = MilPoint.Origin;
			IsVisible = true;
			Title = "0";
			Owner = null;
			Observer = new SymbolTable(this);
			Selectables = new ArrayList();
			Properties = new Hashtable();
			Bounds = RectangleD.Empty;
			IsSelected = false;
			IsDirty = false;
		}

		/// <summary>
		/// Builds a new RectangleD from the stored fields rather than handing out Bounds itself.
		/// </summary>
		public RectangleD CurrentBounds()
		{
			return (new RectangleD(Bounds.X, Bounds.Y,
			                                                    Bounds.Width, Bounds.Height));
		}

		internal void SetBounds(RectangleD bounds)
		{
			Bounds = bounds;
		}

		public void UpdateBounds(double x, double y, double width, double height)
		{
			Bounds.X = x;
			Bounds.Y = y;
			Bounds.Width = width;
			Bounds.Height = height;
		}
	} // class ItemState
} // namespace App.Items

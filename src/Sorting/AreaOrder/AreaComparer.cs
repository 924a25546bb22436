/*
 * Orders shapes or plain rectangles by the area of their bounding rectangle, width times height,
 * smallest first or, when built with descending set, largest first. Equal areas compare as 0.
 */
namespace Sorting.AreaOrder {
	public class AreaComparer : System.Collections.IComparer {
		private bool descending;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public AreaComparer(bool descending) {
			this.descending = descending;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Compare(object x, object y) {
			try {
				Geometry.RectangleD firstBounds = Geometry.RectangleD.Empty;
				Geometry.RectangleD secondBounds = Geometry.RectangleD.Empty;
				// The type of x alone picks the branch and y is cast to match. A ShapePath is
				// measured by the rectangle EnsureEnvelope returns, and x of any other type than
				// these two makes the pair compare as 0.
				if (x is Geometry.Shapes.ShapePath) {
					firstBounds = ((Geometry.Shapes.ShapePath)x).EnsureEnvelope();
					secondBounds = ((Geometry.Shapes.ShapePath)y).EnsureEnvelope();
				} else {
					if (!(x is Geometry.RectangleD)) {
						return 0;
					}
					firstBounds = (Geometry.RectangleD)x;
					secondBounds = (Geometry.RectangleD)y;
				}
				double firstArea = firstBounds.Width * firstBounds.Height;
				double secondArea = secondBounds.Width * secondBounds.Height;
				// Example: 2 by 3 (area 6) against 4 by 1 (area 4) returns -1 when descending and
				// 1 otherwise.
				if (descending) {
					if (firstArea > secondArea) {
						return -1;
					}
					if (secondArea > firstArea) {
						return 1;
					}
				} else {
					if (firstArea > secondArea) {
						return 1;
					}
					if (secondArea > firstArea) {
						return -1;
					}
				}
				return 0;
			} catch (System.Exception ex) {
				// Any failure, such as a y whose type does not match x, is shown in a message box
				// with the exception text and then counted as a tie.
				System.Windows.Forms.MessageBox.Show(Resources2.StringTable.Get(13958) + ex.ToString(), Resources2.StringTable.Get(11936), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
				return 0;
			}
		}
	}
}

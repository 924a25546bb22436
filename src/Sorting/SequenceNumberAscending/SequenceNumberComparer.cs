namespace Sorting.SequenceNumberAscending {
	/// <summary>
	/// Orders shape paths by their outline style's sequence number and primitives by their own,
	/// smallest first. Other types compare as 0, and y must match x's type.
	/// </summary>
	public class SequenceNumberComparer : System.Collections.IComparer {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Compare(object x, object y) {
			int num = -1;
			int num2 = -1;
			if (x is Geometry.Shapes.ShapePath) {
				num = ((Geometry.Shapes.ShapePath)x).OutlineStyle.SequenceNumber;
				num2 = ((Geometry.Shapes.ShapePath)y).OutlineStyle.SequenceNumber;
			} else {
				if (!(x is Board.Primitive)) {
					return 0;
				}
				num = ((Board.Primitive)x).SequenceNumber;
				num2 = ((Board.Primitive)y).SequenceNumber;
			}
			if (num < num2) {
				return -1;
			}
			if (num > num2) {
				return 1;
			}
			return 0;
		}
	}
}

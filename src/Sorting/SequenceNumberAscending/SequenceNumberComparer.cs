/*
 * Orders shapes or board primitives by sequence number, smallest first, reading it from the
 * outline style of a ShapePath or directly from a Primitive.
 */
namespace Sorting.SequenceNumberAscending {
	public class SequenceNumberComparer : System.Collections.IComparer {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Compare(object x, object y) {
			int firstNumber = -1;
			int secondNumber = -1;
			// Only the type of x picks the branch and y is cast to match; an x of any other type
			// makes the pair compare as 0.
			if (x is Geometry.Shapes.ShapePath) {
				firstNumber = ((Geometry.Shapes.ShapePath)x).OutlineStyle.SequenceNumber;
				secondNumber = ((Geometry.Shapes.ShapePath)y).OutlineStyle.SequenceNumber;
			} else {
				if (!(x is Board.Primitive)) {
					return 0;
				}
				firstNumber = ((Board.Primitive)x).SequenceNumber;
				secondNumber = ((Board.Primitive)y).SequenceNumber;
			}
			if (firstNumber < secondNumber) {
				return -1;
			}
			if (firstNumber > secondNumber) {
				return 1;
			}
			return 0;
		}
	}
}

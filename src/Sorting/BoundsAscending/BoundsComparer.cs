/*
 * Orders board primitives left to right by the Left edge of their GetBounds rectangle; equal Left
 * edges compare as 0, with no further tie-break.
 */
namespace Sorting.BoundsAscending {
	public class BoundsComparer : System.Collections.IComparer {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Compare(object x, object y) {
			Board.Primitive primitive = (Board.Primitive)x;
			Board.Primitive primitive2 = (Board.Primitive)y;
			if (primitive.GetBounds().Left < primitive2.GetBounds().Left) {
				return -1;
			}
			if (primitive.GetBounds().Left > primitive2.GetBounds().Left) {
				return 1;
			}
			return 0;
		}
	}
}

/*
 * Orders edge sets by the Y of their envelope, smallest first; equal Y values, and NaN against
 * anything, fall through both tests and compare as 0.
 */
namespace Sorting.ValueAscending {
	public class ValueComparer : System.Collections.IComparer {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Compare(object x, object y) {
			double firstY = ((Geometry.EdgeSets.EdgeSet)x).EnsureEnvelope().Y;
			double secondY = ((Geometry.EdgeSets.EdgeSet)y).EnsureEnvelope().Y;
			if (firstY < secondY) {
				return -1;
			}
			if (firstY > secondY) {
				return 1;
			}
			return 0;
		}
	}
}

/*
 * Orders edge sets by the Right edge of their envelope, smallest first; equal Right edges compare
 * as 0.
 */
namespace Sorting.SecondaryKeyAscending {
	public class SecondaryKeyComparer : System.Collections.IComparer {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Compare(object x, object y) {
			Geometry.EdgeSets.EdgeSet edgeSet = (Geometry.EdgeSets.EdgeSet)x;
			Geometry.EdgeSets.EdgeSet edgeSet2 = (Geometry.EdgeSets.EdgeSet)y;
			// EnsureEnvelope is called afresh for each test rather than held in locals.
			if (edgeSet.EnsureEnvelope().Right < edgeSet2.EnsureEnvelope().Right) {
				return -1;
			}
			if (edgeSet.EnsureEnvelope().Right > edgeSet2.EnsureEnvelope().Right) {
				return 1;
			}
			return 0;
		}
	}
}

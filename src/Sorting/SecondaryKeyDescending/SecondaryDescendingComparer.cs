/*
 * Orders edge sets by envelope Right, largest first: the set with the smaller Right returns 1 and
 * moves after the other.
 */
namespace Sorting.SecondaryKeyDescending {
	public class SecondaryDescendingComparer : System.Collections.IComparer {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Compare(object x, object y) {
			Geometry.EdgeSets.EdgeSet edgeSet = (Geometry.EdgeSets.EdgeSet)x;
			Geometry.EdgeSets.EdgeSet edgeSet2 = (Geometry.EdgeSets.EdgeSet)y;
			// Example: Right 3 against Right 8 returns 1, placing the Right 8 set first.
			if (edgeSet.EnsureEnvelope().Right < edgeSet2.EnsureEnvelope().Right) {
				return 1;
			}
			if (edgeSet.EnsureEnvelope().Right > edgeSet2.EnsureEnvelope().Right) {
				return -1;
			}
			return 0;
		}
	}
}

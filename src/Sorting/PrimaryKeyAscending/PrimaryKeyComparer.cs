/*
 * Orders edge sets by the Left edge of the envelope from EnsureEnvelope, smallest first; Right is
 * not consulted, so sets sharing a Left edge compare as equal.
 */
namespace Sorting.PrimaryKeyAscending {
	public class PrimaryKeyComparer : System.Collections.IComparer {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Compare(object x, object y) {
			Geometry.EdgeSets.EdgeSet edgeSet = (Geometry.EdgeSets.EdgeSet)x;
			Geometry.EdgeSets.EdgeSet edgeSet2 = (Geometry.EdgeSets.EdgeSet)y;
			if (edgeSet.EnsureEnvelope().Left < edgeSet2.EnsureEnvelope().Left) {
				return -1;
			}
			if (edgeSet.EnsureEnvelope().Left > edgeSet2.EnsureEnvelope().Left) {
				return 1;
			}
			return 0;
		}
	}
}

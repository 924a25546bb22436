/*
 * Orders edge sets by envelope Left, largest first, and breaks ties by envelope Right, also
 * largest first.
 */
namespace Sorting.PrimaryKeyDescendingThenSecondary {
	public class DescendingKeysComparer : System.Collections.IComparer {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Compare(object x, object y) {
			Geometry.EdgeSets.EdgeSet edgeSet = (Geometry.EdgeSets.EdgeSet)x;
			Geometry.EdgeSets.EdgeSet edgeSet2 = (Geometry.EdgeSets.EdgeSet)y;
			if (edgeSet.EnsureEnvelope().Left < edgeSet2.EnsureEnvelope().Left) {
				return 1;
			}
			if (edgeSet.EnsureEnvelope().Left > edgeSet2.EnsureEnvelope().Left) {
				return -1;
			}
			// Reached only when the Left edges are equal; for example both Left 4 with Right 9 and
			// 7 returns -1, putting the Right 9 set first.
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

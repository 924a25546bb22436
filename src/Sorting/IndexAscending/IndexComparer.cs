/*
 * Orders segments by Id, smallest first.
 */
namespace Sorting.IndexAscending {
	public class IndexComparer : System.Collections.IComparer {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		int System.Collections.IComparer.Compare(object x, object y) {
			int index = ((Segments.Segment)x).Id;
			int index2 = ((Segments.Segment)y).Id;
			if (index < index2) {
				return -1;
			}
			if (index == index2) {
				return 0;
			}
			return 1;
		}
	}
}

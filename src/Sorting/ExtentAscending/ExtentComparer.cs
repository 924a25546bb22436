/*
 * Orders segments left to right by the Left edge of GetBounds, the same rule the primitive
 * comparer applies; equal Left values give 0.
 */
namespace Sorting.ExtentAscending {
	public class ExtentComparer : System.Collections.IComparer {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public int Compare(object x, object y) {
			Segments.Segment segment = (Segments.Segment)x;
			Segments.Segment segment2 = (Segments.Segment)y;
			if (segment.GetBounds().Left < segment2.GetBounds().Left) {
				return -1;
			}
			if (segment.GetBounds().Left > segment2.GetBounds().Left) {
				return 1;
			}
			return 0;
		}
	}
}

/*
 * Orders segments by the smaller Y of their two endpoints, lowest first.
 */
namespace Sorting.MinimumExtentDescending {
	public class MinimumExtentComparer : System.Collections.IComparer {
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		int System.Collections.IComparer.Compare(object x, object y) {
			Segments.Segment segment = (Segments.Segment)x;
			Segments.Segment segment2 = (Segments.Segment)y;
			// Example: x with Y values 5 and 2 gives 2, y with 3 and 8 gives 3; 3 > 2 returns -1,
			// so x comes first.
			if (System.Math.Min(segment2.Start.Y, segment2.End.Y) > System.Math.Min(segment.Start.Y, segment.End.Y)) {
				return -1;
			}
			if (System.Math.Min(segment2.Start.Y, segment2.End.Y) == System.Math.Min(segment.Start.Y, segment.End.Y)) {
				return 0;
			}
			return 1;
		}
	}
}

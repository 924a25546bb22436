/*
 * Supplies non-generic IComparer implementations that sort Segment or MilPoint objects in
 * ascending order. The keys are minimum Y; minimum Y then maximum Y; the X fill value; the integer
 * minimum X; or a point's Y. Each comparer casts both arguments to the expected type, so it only
 * suits a collection holding that type. The two X comparers turn any failure inside their try
 * block into 0.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;

namespace DescendingYOrdering
{
    public class DescendingYComparer : System.Collections.IComparer
    {
        /// <summary>
        /// Orders by MinY ascending: MinY 2 against 5 gives -1. Equal MinY gives 0 whatever the
        /// other fields hold.
        /// </summary>
        public int Compare(object a, object g)
        {
            Segments.Segment first = (Segments.Segment)a;
            Segments.Segment second = (Segments.Segment)g;
            if (second.MinY > first.MinY)
            {
                return -1;
            }
            if (second.MinY == first.MinY)
            {
                return 0;
            }
            return 1;
        }
    }
}

namespace SegmentYOrdering
{
    public class SegmentYRangeComparer : System.Collections.IComparer
    {
        int System.Collections.IComparer.Compare(object a, object g)
        {
            Segments.Segment first = (Segments.Segment)a;
            Segments.Segment second = (Segments.Segment)g;
            if (second.GetMinY() > first.GetMinY())
            {
                return -1;
            }
            // Equal MinY falls back to MaxY: with MinY 1 on both and MaxY 3 against 7 the result
            // is -1. When the first MaxY is the larger, control drops through to the final return
            // 1.
            if (second.GetMinY() == first.GetMinY())
            {
                if (second.GetMaxY() > first.GetMaxY())
                {
                    return -1;
                }
                if (second.GetMaxY() == first.GetMaxY())
                {
                    return 0;
                }
            }
            return 1;
        }
    }
}

namespace XFillOrdering
{
    public class XFillComparer : System.Collections.IComparer
    {
        int System.Collections.IComparer.Compare(object a, object g)
        {
            // The casts happen inside the try, so an argument of the wrong type is caught and the
            // pair is reported equal by the return 0 below.
            try
            {
                Segments.Segment first = (Segments.Segment)a;
                Segments.Segment second = (Segments.Segment)g;
                if (first.XFillValue < second.XFillValue)
                {
                    return -1;
                }
                if (first.XFillValue == second.XFillValue)
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception)
            {
            }
            return 0;
        }
    }
}

namespace XMinOrdering
{
    public class XMinComparer : System.Collections.IComparer
    {
        int System.Collections.IComparer.Compare(object a, object g)
        {
            try
            {
                Segments.Segment first = (Segments.Segment)a;
                Segments.Segment second = (Segments.Segment)g;
                // With the base property, Xmin is XFillValue passed through Convert.ToInt32, which
                // rounds. So fill values 1.6 and 2.4 both become 2 and compare equal.
                if (first.Xmin < second.Xmin)
                {
                    return -1;
                }
                if (first.Xmin == second.Xmin)
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception)
            {
            }
            return 0;
        }
    }
}

namespace PointYOrdering
{
    public class PointYComparer : System.Collections.IComparer
    {
        int System.Collections.IComparer.Compare(object a, object g)
        {
            Geometry2.MilPoint first = (Geometry2.MilPoint)a;
            Geometry2.MilPoint second = (Geometry2.MilPoint)g;
            if (first.Y < second.Y)
            {
                return -1;
            }
            if (first.Y == second.Y)
            {
                return 0;
            }
            return 1;
        }
    }
}

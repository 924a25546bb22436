/*
 * Holds a two-dimensional point in mils as a pair of doubles. It compares points by exact
 * coordinate equality and converts them to and from System.Drawing points. Every string method
 * fills the same table-supplied pattern (entry 14004) with X and then Y, formatted with
 * AppHelper.NumberFormat. A static helper runs a point through an AffineTransform. The Set methods
 * change the struct in place and return a copy of the updated value.
 */
namespace Geometry2
{
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using Geometry.Transforms;
    using Resources2;
    using Utilities;

    /// <summary>
    /// Point in mils with double-precision coordinates.
    /// </summary>
    public struct MilPoint
    {
        public static readonly MilPoint Origin;

        public double X;
        public double Y;

        // ----------------------------------------------------------------
        // 생성자
        // ----------------------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        static MilPoint()
        {
            // Zero coordinates, the same as default(MilPoint).
            Origin = new MilPoint(0d, 0d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MilPoint(double a, double g)
        {
            X = a;
            Y = g;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MilPoint(PointF a)
        {
            X = a.X;
            Y = a.Y;
        }

        // ----------------------------------------------------------------
        // 비교
        // ----------------------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool Equals(object a)
        {
            // Any non-MilPoint argument, including null, is unequal. A boxed MilPoint is unboxed
            // and compared with the == operator below.
            if (!(a is MilPoint))
            {
                return false;
            }
            return this == (MilPoint)a;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator ==(MilPoint a, MilPoint g)
        {
            // Exact double comparison with no tolerance, so (1.0, 2.0) and (1.0000001, 2.0)
            // differ. A coordinate that is NaN makes the point unequal even to itself.
            if (a.X == g.X && a.Y == g.Y)
            {
                return true;
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool operator !=(MilPoint a, MilPoint g)
        {
            // Kept as the exact negation of == so that the two operators always agree.
            if (a.X == g.X && a.Y == g.Y)
            {
                return false;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        public bool IsEmpty()
        {
            // Tested with ==, so -0.0 counts as zero, and the point equal to Origin reports empty.
            return X == 0.0 && Y == 0.0;
        }

        // ----------------------------------------------------------------
        // 문자열 변환
        // ----------------------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return string.Format(
                StringTable.Get(14004),
                X.ToString(AppHelper.NumberFormat),
                Y.ToString(AppHelper.NumberFormat)
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToUnitString(bool a)
        {
            // With false, the raw mil values are formatted with the pattern from entry 14040. With
            // true, they are converted to millimetres first.
            if (!a)
            {
                return string.Format(
                    StringTable.Get(14004),
                    X.ToString(StringTable.Get(14040), AppHelper.NumberFormat),
                    Y.ToString(StringTable.Get(14040), AppHelper.NumberFormat)
                );
            }
            // 밀 -> mm 변환 (25.4mm/inch)
            return string.Format(
                StringTable.Get(14004),
                (X / 1000.0 * 25.4f).ToString(StringTable.Get(14048), AppHelper.NumberFormat),
                (Y / 1000.0 * 25.4f).ToString(StringTable.Get(14048), AppHelper.NumberFormat)
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToRoundedString(int a)
        {
            // Math.Round with only a digit count rounds midpoints to even. With a = 0, 2.5 becomes
            // 2 and 3.5 becomes 4.
            return string.Format(
                StringTable.Get(14004),
                Math.Round(X, a).ToString(AppHelper.NumberFormat),
                Math.Round(Y, a).ToString(AppHelper.NumberFormat)
            );
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ToScaledString(int a, double g)
        {
            // Scaling happens before rounding. For example, X = 1.25, g = 2 and a = 1 gives 2.5.
            return string.Format(
                StringTable.Get(14004),
                Math.Round(X * g, a).ToString(AppHelper.NumberFormat),
                Math.Round(Y * g, a).ToString(AppHelper.NumberFormat)
            );
        }

        // ----------------------------------------------------------------
        // 타입 변환
        // ----------------------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public PointF ToPointF()
        {
            // Narrowing to float can drop low digits of large or very precise coordinates.
            return new PointF((float)X, (float)Y);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Point ToPoint()
        {
            // The int cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2.
            return new Point((int)X, (int)Y);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MilPoint SetFromPointF(PointF a)
        {
            // Both setters mutate this instance. On a copy, such as a value read from a property,
            // only the copy changes.
            X = a.X;
            Y = a.Y;
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MilPoint SetFromPoint(Point a)
        {
            X = a.X;
            Y = a.Y;
            return this;
        }

        // ----------------------------------------------------------------
        // GetHashCode
        // ----------------------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            // XOR of the two coordinate hashes. Points equal under == have equal doubles, and so
            // equal hashes.
            return X.GetHashCode() ^ Y.GetHashCode();
        }

        // ----------------------------------------------------------------
        // Transform
        // ----------------------------------------------------------------

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static MilPoint Transform(
            AffineTransform a,
            MilPoint g)
        {
            // The point is wrapped in a one-element array to match the array-based
            // TransformVectors call. The method returns whatever value that call leaves in the
            // slot.
            MilPoint[] arr = new MilPoint[1];
            arr[0] = g;
            a.TransformVectors(arr);
            return arr[0];
        }
    }
}

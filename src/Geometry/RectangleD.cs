/*
 * A mutable double-precision axis-aligned rectangle stored as origin plus size, with Right and
 * Bottom derived as X + Width and Y + Height rather than stored. Instance methods such as Inflate,
 * Intersect, Offset and SetFrom change the value in place, while their static forms work on a copy
 * and return it. Edge tests, intersection, union, area and bounds under an affine transform are
 * all computed from those four fields. ToString and TryParse form a text round trip that depends
 * on the same five StringTable markers appearing in the same order.
 */
using System.Runtime.CompilerServices;
using Utilities;
using System;
using System.Drawing;
using Geometry2;
using Geometry.Transforms;
using Resources2;
using Equality;

namespace Geometry;

public struct RectangleD
{
	/// <summary>
	/// All four fields are zero; the static Intersect returns this when two rectangles do not
	/// overlap.
	/// </summary>
	public static readonly RectangleD Empty = new RectangleD(0.0, 0.0, 0.0, 0.0);

	public double X;

	public double Y;

	public double Width;

	public double Height;

	public MilPoint Location
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return new MilPoint(X, Y);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			X = value.X;
			Y = value.Y;
		}
	}

	public System.Drawing.SizeF Size
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			// Both sides are narrowed to float here, so large or very precise values lose digits.
			return new System.Drawing.SizeF((float)Width, (float)Height);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		set
		{
			Width = value.Width;
			Height = value.Height;
		}
	}

	public double Left
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return X;
		}
	}

	public double Top
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return Y;
		}
	}

	public double Right
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return X + Width;
		}
	}

	public double Bottom
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			return Y + Height;
		}
	}

	public bool IsEmpty
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		get
		{
			// Written as a negated comparison so a NaN width or height also counts as empty, as
			// does any zero or negative size.
			if (!(Width > 0.0))
			{
				return true;
			}
			if (!(Height > 0.0))
			{
				return true;
			}
			return false;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public RectangleD(double x, double y, double width, double height)
	{
		X = x;
		Y = y;
		Width = width;
		Height = height;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public RectangleD(MilPoint location, System.Drawing.SizeF size)
	{
		X = location.X;
		Y = location.Y;
		Width = size.Width;
		Height = size.Height;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static RectangleD FromLTRB(double left, double top, double right, double bottom)
	{
		// No normalising is done: a right below left gives a negative Width, e.g. FromLTRB(10, 0,
		// 4, 5) yields Width -6.
		return new RectangleD(left, top, right - left, bottom - top);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override bool Equals(object obj)
	{
		if (!(obj is RectangleD))
		{
			return false;
		}
		RectangleD other = (RectangleD)obj;
		if (other.X != X)
		{
			return false;
		}
		if (other.Y != Y)
		{
			return false;
		}
		if (other.Width != Width)
		{
			return false;
		}
		if (other.Height != Height)
		{
			return false;
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool AlmostEquals(object obj, int decimals)
	{
		if (!(obj is RectangleD))
		{
			return false;
		}
		RectangleD other = (RectangleD)obj;
		// Each field difference is rounded to the given number of decimals before comparing with
		// zero: with decimals 2, a difference of 0.004 rounds to 0 and passes, while 0.006 rounds
		// to 0.01 and fails.
		if (Math.Round(other.X - X, decimals) != 0.0)
		{
			return false;
		}
		if (Math.Round(other.Y - Y, decimals) != 0.0)
		{
			return false;
		}
		if (Math.Round(other.Width - Width, decimals) != 0.0)
		{
			return false;
		}
		if (Math.Round(other.Height - Height, decimals) != 0.0)
		{
			return false;
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool operator ==(RectangleD left, RectangleD right)
	{
		if (left.X != right.X)
		{
			return false;
		}
		if (left.Y != right.Y)
		{
			return false;
		}
		if (left.Width != right.Width)
		{
			return false;
		}
		if (left.Height != right.Height)
		{
			return false;
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static bool operator !=(RectangleD left, RectangleD right)
	{
		return !(left == right);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool Contains(double x, double y)
	{
		// All edges are inclusive, so a point lying exactly on the right or bottom edge counts as
		// inside.
		return x >= X && x <= X + Width && y >= Y && y <= Y + Height;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool Contains(float x, float y)
	{
		// The float coordinates are widened to double and tested against the same inclusive edges
		// as the double overload.
		return X <= (double)x && (double)x <= X + Width && Y <= (double)y && (double)y <= Y + Height;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool Contains(MilPoint point)
	{
		return Contains(point.X, point.Y);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool Contains(System.Drawing.PointF point)
	{
		return Contains(point.X, point.Y);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool Contains(RectangleD rect)
	{
		// Inclusive on every side, so a rectangle contains an exact copy of itself.
		if (X > rect.X)
		{
			return false;
		}
		if (rect.X + rect.Width > X + Width)
		{
			return false;
		}
		if (Y > rect.Y)
		{
			return false;
		}
		if (rect.Y + rect.Height > Y + Height)
		{
			return false;
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override int GetHashCode()
	{
		// Each field is truncated to int and the Y, Width and Height parts are rotated by 13, 26
		// and 7 bits before XOR. Rectangles that differ only in their fractions share a hash,
		// which still agrees with Equals because equal fields give equal hashes.
		return (int)X ^ ((int)Y << 13 | (int)Y >> 19) ^ ((int)Width << 26 | (int)Width >> 6) ^ ((int)Height << 7 | (int)Height >> 25);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Inflate(double x, double y)
	{
		// Each side moves out by the given amount, so the size grows by twice it: (10, 10, 20, 20)
		// inflated by 5, 5 becomes (5, 5, 30, 30). Negative amounts shrink it and can leave a
		// negative size.
		X -= x;
		Y -= y;
		Width += 2.0 * x;
		Height += 2.0 * y;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Inflate(System.Drawing.SizeF size)
	{
		Inflate(size.Width, size.Height);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static RectangleD Inflate(RectangleD rect, double x, double y)
	{
		// Because this is a struct, the copy is inflated and the caller's rectangle is left
		// unchanged.
		RectangleD result = rect;
		result.Inflate(x, y);
		return result;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Intersect(RectangleD rect)
	{
		// The result is computed on copies and then written field by field into this instance.
		RectangleD intersection = Intersect(rect, this);
		X = intersection.X;
		Y = intersection.Y;
		Width = intersection.Width;
		Height = intersection.Height;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static RectangleD Intersect(RectangleD a, RectangleD b)
	{
		double left = Math.Max(a.X, b.X);
		double right = Math.Min(a.X + a.Width, b.X + b.Width);
		double top = Math.Max(a.Y, b.Y);
		double bottom = Math.Min(a.Y + a.Height, b.Y + b.Height);
		// Touching edges still pass this test and give a zero-size rectangle at the shared edge
		// rather than Empty: (0, 0, 10, 10) with (10, 0, 5, 5) gives (10, 0, 0, 5).
		if (right >= left && bottom >= top)
		{
			return new RectangleD(left, top, right - left, bottom - top);
		}
		return Empty;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool IntersectsWith(RectangleD rect)
	{
		// Uses strict comparisons, so rectangles that only share an edge count as intersecting.
		if (rect.X > X + Width)
		{
			return false;
		}
		if (X > rect.X + rect.Width)
		{
			return false;
		}
		if (rect.Y > Y + Height)
		{
			return false;
		}
		if (Y > rect.Y + rect.Height)
		{
			return false;
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool IntersectsWith(System.Drawing.Rectangle rect)
	{
		// Unlike the RectangleD overload, these comparisons use >=, so a Rectangle that only
		// touches an edge does not count as intersecting.
		if (rect.X >= X + Width)
		{
			return false;
		}
		if (X >= (double)(rect.X + rect.Width))
		{
			return false;
		}
		if (rect.Y >= Y + Height)
		{
			return false;
		}
		if (Y >= (double)(rect.Y + rect.Height))
		{
			return false;
		}
		return true;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static RectangleD Union(RectangleD a, RectangleD b)
	{
		// No argument is skipped for being empty: Union of Empty with (5, 5, 2, 2) gives (0, 0, 7,
		// 7), because Empty still contributes its origin.
		double left = Math.Min(a.X, b.X);
		double right = Math.Max(a.X + a.Width, b.X + b.Width);
		double top = Math.Min(a.Y, b.Y);
		double bottom = Math.Max(a.Y + a.Height, b.Y + b.Height);
		return new RectangleD(left, top, right - left, bottom - top);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Offset(MilPoint pos)
	{
		Offset(pos.X, pos.Y);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Offset(double x, double y)
	{
		X += x;
		Y += y;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public System.Drawing.RectangleF ToRectangleF()
	{
		return new System.Drawing.RectangleF((float)X, (float)Y, (float)Width, (float)Height);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public System.Drawing.Rectangle ToRectangle()
	{
		// Each cast truncates toward zero, so 2.9 becomes 2 and -1.5 becomes -1.
		return new System.Drawing.Rectangle((int)X, (int)Y, (int)Width, (int)Height);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public RectangleD SetFrom(System.Drawing.RectangleF rect)
	{
		X = rect.X;
		Y = rect.Y;
		Width = rect.Width;
		Height = rect.Height;
		// Returns a copy of the updated value, so the result can be chained while this instance
		// also keeps the new fields.
		return this;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public RectangleD(System.Drawing.RectangleF rect)
	{
		X = rect.X;
		Y = rect.Y;
		Width = rect.Width;
		Height = rect.Height;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public double AreaInSquareMillimeters()
	{
		// Each side is scaled by 25.4 / 1000: a 1000 by 1000 rectangle gives 25.4 * 25.4 = 645.16.
		return Width / 1000.0 * 25.4 * Height / 1000.0 * 25.4;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public double Area()
	{
		return Width * Height;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public MilPoint GetCenter()
	{
		return new MilPoint(X + Width / 2.0, Y + Height / 2.0);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override string ToString()
	{
		// The markers and the number format used here must stay in step with TryParse, which looks
		// for the same StringTable entries.
		return StringTable.Get(14056) + X.ToString(AppHelper.NumberFormat) + StringTable.Get(14066) + Y.ToString(AppHelper.NumberFormat) + StringTable.Get(14076) + Width.ToString(AppHelper.NumberFormat) + StringTable.Get(14094) + Height.ToString(AppHelper.NumberFormat) + StringTable.Get(14114);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public bool TryParse(string text)
	{
		int xIndex;
		int yIndex;
		int widthIndex;
		int heightIndex;
		int endIndex;
		// Every marker must be found in the text, or the method returns false without changing any
		// field.
		if ((xIndex = text.IndexOf(StringTable.Get(14056))) < 0)
		{
			return false;
		}
		if ((yIndex = text.IndexOf(StringTable.Get(14066))) < 0)
		{
			return false;
		}
		if ((widthIndex = text.IndexOf(StringTable.Get(14076))) < 0)
		{
			return false;
		}
		if ((heightIndex = text.IndexOf(StringTable.Get(14094))) < 0)
		{
			return false;
		}
		if ((endIndex = text.IndexOf(StringTable.Get(14114))) < 0)
		{
			return false;
		}
		try
		{
			// Each value starts a fixed number of characters (3, 3, 7 and 8) past its marker's
			// index and ends at the next marker's index. If a parse throws partway through, the
			// fields already assigned keep their new values even though false is returned.
			X = double.Parse(text.Substring(xIndex + 3, yIndex - xIndex - 3), AppHelper.NumberFormat);
			Y = double.Parse(text.Substring(yIndex + 3, widthIndex - yIndex - 3), AppHelper.NumberFormat);
			Width = double.Parse(text.Substring(widthIndex + 7, heightIndex - widthIndex - 7), AppHelper.NumberFormat);
			Height = double.Parse(text.Substring(heightIndex + 8, endIndex - heightIndex - 8), AppHelper.NumberFormat);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public static RectangleD TransformBounds(RectangleD rect, AffineTransform transform)
	{
		MilPoint[] corners = new MilPoint[4]
		{
			new MilPoint(rect.Left, rect.Top),
			new MilPoint(rect.Left, rect.Bottom),
			new MilPoint(rect.Right, rect.Top),
			new MilPoint(rect.Right, rect.Bottom)
		};
		// The four corners are passed to the transform's TransformVectors as one array, and the
		// bounds are then read from that same array.
		transform.TransformVectors(corners);
		// The largest X and Y are passed before the smallest X and Y, in the order
		// BoundsFromExtents takes them.
		return GeometryMath.BoundsFromExtents(Math.Max(Math.Max(corners[0].X, corners[1].X), Math.Max(corners[2].X, corners[3].X)), Math.Max(Math.Max(corners[0].Y, corners[1].Y), Math.Max(corners[2].Y, corners[3].Y)), Math.Min(Math.Min(corners[0].X, corners[1].X), Math.Min(corners[2].X, corners[3].X)), Math.Min(Math.Min(corners[0].Y, corners[1].Y), Math.Min(corners[2].Y, corners[3].Y)));
	}
}

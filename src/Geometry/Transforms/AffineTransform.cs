using System;
using System.Drawing;
using System.Resources;
using System.Globalization;

namespace Geometry.Transforms
{ 
	/// <summary>
	/// Defines a 3x3 2D geometric transform in row-major scheme.
	/// A point (x, y) is transformed to (x*m11 + y*m12 + dx, x*m21 + y*m22 + dy).
	/// </summary>
    public class AffineTransform
	{

		/// <summary>
		/// The actual values of this transform.
		/// [0, *] = m11, m12
		/// [1, *] = m21, m22
		/// [2, *] = dx, dy
		/// </summary>
		public double[,] Elements =new double[3, 2];
        /// <summary>
        /// Set by Rotate and RotateAbout and cleared by Reset; Clone does not copy it.
        /// </summary>
        public bool IsRotated = false;
        public bool IsFlipped = false;

		#region "Constructor(s)"
		/// <summary>
		/// Constructor
		/// </summary>
		public AffineTransform()
		{
			//Default Identity matrix
			Elements[0, 0] = 1;
			Elements[0, 1] = 0;
			Elements[1, 0] = 0;
			Elements[1, 1] = 1;
			Elements[2, 0] = 0;
			Elements[2, 1] = 0;
			IsRotated = false;
		}
        #endregion

		#region "Properties"
		/// <summary>
		/// Returns the value defining the transform matrix element row, col
		/// </summary>	
		public double GetElement(int row, int col)
		{
			return Elements[row, col];
		}
		public void SetElement(int row, int col, double value)
		{
			Elements[row, col] = value;
		}
		public double GetOffsetX()
		{
			return Elements[2, 0];
		}
		public void SetOffsetX(double value)
		{
			Elements[2, 0] = value;
		}
		public double GetOffsetY()
		{
			return Elements[2, 1];
		}
		public void SetOffsetY(double value)
		{
			Elements[2, 1] = value;
		}
		#endregion

		#region "Methods"
		/// <summary>Rotates this transform by the specified amount.</summary>
		/// <param name="angle">The Specified angle degree</param>
		/// <param name="prepend">
		/// Specifies whether the rotation is appended or prepended to the matrix
		/// true means prepended - the rotation takes place before any existing transformations. 
		/// false means appended - the rotation takes place after any existing transformations.</param>
		public void Rotate(double angle, bool prepend)
		{
			IsRotated = true;
			// Normalizes into 0..360 so the quarter-turn checks below also match negative input,
			// e.g. -90 % 360 = -90, which becomes 270.
			angle = angle % 360;
			if (angle < 0) {
				//convert to 0 - 360 range
				angle = angle + 360;
			}
			double piAngle = angle * Math.PI / 180;

			double cosRot = Math.Cos(piAngle);
			double cosSin = Math.Sin(piAngle);
			// Math.Cos and Math.Sin do not return exact zeros at quarter turns (Math.Cos(PI/2) is
			// about 6e-17), so the zero term is forced here to keep quarter-turned artwork on
			// exact axes.
			if (angle == 90 | angle == 270) {
				cosRot = 0;
			} else if (angle == 0 | angle == 180) {
				cosSin = 0;
			}

			// Prepending only mixes the linear columns, because the rotation about the origin
			// happens before the existing offset is applied, so dx and dy stay unchanged.
			if (prepend) {
				double m00 = Elements[0, 0];
				double m10 = Elements[1, 0];
				Elements[0, 0] = m00 * cosRot + Elements[0, 1] * cosSin;
				Elements[0, 1] = -(m00 * cosSin) + Elements[0, 1] * cosRot;
				Elements[1, 0] = m10 * cosRot + Elements[1, 1] * cosSin;
				Elements[1, 1] = -(m10 * cosSin) + Elements[1, 1] * cosRot;
			} else {
				double m00 = Elements[0, 0];
				double m01 = Elements[0, 1];
				Elements[0, 0] = m00 * cosRot - Elements[1, 0] * cosSin;
				Elements[0, 1] = m01 * cosRot - Elements[1, 1] * cosSin;
				Elements[1, 0] = m00 * cosSin + Elements[1, 0] * cosRot;
				Elements[1, 1] = m01 * cosSin + Elements[1, 1] * cosRot;

				// Appending rotates the offset too, and the new X is held in ndx because the new Y
				// must still be computed from the old X.
				double ndx = cosRot * GetOffsetX() - cosSin * GetOffsetY();
				SetOffsetY(cosSin * GetOffsetX() + cosRot * GetOffsetY());
				SetOffsetX(ndx);
			}
		}

		public void Rotate(double angle)
		{
			Rotate(angle, true);
		}
		
		public void RotateAbout(double angle, Geometry2.MilPoint pivot, bool prepend)
		{
			IsRotated = true;
			if (prepend) {
				// In prepend mode the pivot is negated here before the two offsets below negate it
				// again.
				pivot.X = -pivot.X;
				pivot.Y = -pivot.Y;
			}

			//Move the pivot to the origin
			Offset(-pivot.X, -pivot.Y, prepend);
			//Perform the rotation
			Rotate(angle, prepend);
			//Move the pivot back
			Offset(pivot.X, pivot.Y, prepend);
		}
		
		public void RotateAboutPivot(double angle, Geometry2.MilPoint pivot)
		{
			RotateAbout(angle, pivot, true);
		}
		
		/// <summary>
		/// Resets this matrix to have the elements of the identify matrix.
		/// </summary>
		public void Reset()
		{
			Elements[0, 0] = 1;
			Elements[0, 1] = 0;
			Elements[1, 0] = 0;
			Elements[1, 1] = 1;
			Elements[2, 0] = 0;
			Elements[2, 1] = 0;
			IsRotated = false;
		}

		/// <summary>
		/// Returns a clone of this matrix.
		/// </summary>
		public AffineTransform Clone()
		{
			AffineTransform mat = new AffineTransform();
			mat.Elements[0, 0] = Elements[0, 0];
			mat.Elements[0, 1] = Elements[0, 1];
			mat.Elements[1, 0] = Elements[1, 0];
			mat.Elements[1, 1] = Elements[1, 1];
			mat.Elements[2, 0] = Elements[2, 0];
			mat.Elements[2, 1] = Elements[2, 1];
			return mat;
		}

		/// <summary>
		/// Returns the rotation angle from the matrix
		/// </summary>
		public double GetRotationAngle()
		{
			// Gives the angle in the -180..180 range; after Rotate(90) on identity, m12 is -1 and
			// m22 is 0, so Atan2(1, 0) gives 90.
			return (Math.Atan2(-Elements[0, 1], Elements[1, 1]) * 180 / Math.PI);
		}

		/// <summary>
		/// Returns the 3 x 2 transform elements of this matrix as a list
		/// </summary>
		public string Serialize()
		{
			try {
				// A fixed "." decimal separator lets the text round-trip on machines whose culture
				// uses a comma.
				NumberFormatInfo nfi = new NumberFormatInfo();
				nfi.NumberDecimalSeparator = ".";
				return "[" + Elements[0, 0].ToString(nfi) + "," + Elements[0, 1].ToString(nfi) + ";" + Elements[1, 0].ToString(nfi) + "," + Elements[1, 1].ToString(nfi) + ";" + Elements[2, 0].ToString(nfi) + "," + Elements[2, 1].ToString(nfi) + "]";
			} catch (Exception) {
				// Callers get an empty string rather than an exception if formatting fails.
				return "";
			}
		}
		
		/// <summary>
		/// Sets the 3 x 2 elements of this transform matrix from an external string
		/// </summary>
		public void Deserialize(string str)
		{
			try {
				NumberFormatInfo nfi = new NumberFormatInfo();
				nfi.NumberDecimalSeparator = ".";
				//Example => [1,0;0,0;0,0]
				str = str.Replace("[", "");
				str = str.Replace("]", "");
				// Expects three ";"-separated rows of two ","-separated numbers. Any parse failure
				// is swallowed, leaving elements read before it updated and the rest unchanged.
				string[] matStr = str.Split(';');
				string[] m0 = matStr[0].Split(',');
				Elements[0, 0] = double.Parse(m0[0].Trim(), nfi);
				Elements[0, 1] = double.Parse(m0[1].Trim(), nfi);
				m0 = matStr[1].Split(',');
				Elements[1, 0] = double.Parse(m0[0].Trim(), nfi);
				Elements[1, 1] = double.Parse(m0[1].Trim(), nfi);
				m0 = matStr[2].Split(',');
				Elements[2, 0] = double.Parse(m0[0].Trim(), nfi);
				Elements[2, 1] = double.Parse(m0[1].Trim(), nfi);
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Multiplies two matrices together and replaces the first one Me with the result.
		/// </summary>
		/// <param name="m">The matrix to multiple Me with</param>
		/// <param name="prepend">Indicates the order of the multiplication i.e. Me * m when true, m * Me when false.</param>
		public void Multiply(AffineTransform m, bool prepend)
		{
			if (prepend) {
				//Me = Me * m
				double m11 = Elements[0, 0] * m.Elements[2, 0] + Elements[0, 1] * m.Elements[2, 1];
				double m12 = Elements[1, 0] * m.Elements[2, 0] + Elements[1, 1] * m.Elements[2, 1];
				Elements[2, 0] += m11;
				Elements[2, 1] += m12;

				// The original first-column values are kept because each row's second element
				// still needs them after the first element has been replaced.
				double m00 = Elements[0, 0];
				double m10 = Elements[1, 0];

				Elements[0, 0] = m00 * m.Elements[0, 0] + Elements[0, 1] * m.Elements[1, 0];
				Elements[0, 1] = m00 * m.Elements[0, 1] + Elements[0, 1] * m.Elements[1, 1];

				Elements[1, 0] = m10 * m.Elements[0, 0] + Elements[1, 1] * m.Elements[1, 0];
				Elements[1, 1] = m10 * m.Elements[0, 1] + Elements[1, 1] * m.Elements[1, 1];
			} else {
				//Me = m * Me
				double m00 = Elements[0, 0];
				double m01 = Elements[0, 1];
				Elements[0, 0] = m00 * m.Elements[0, 0] + Elements[1, 0] * m.Elements[0, 1];
				Elements[0, 1] = m01 * m.Elements[0, 0] + Elements[1, 1] * m.Elements[0, 1];

				Elements[1, 0] = m00 * m.Elements[1, 0] + Elements[1, 0] * m.Elements[1, 1];
				Elements[1, 1] = m01 * m.Elements[1, 0] + Elements[1, 1] * m.Elements[1, 1];

				// The new X is held in ndx until the new Y has been computed from the old X.
				double ndx = m.Elements[0, 0] * Elements[2, 0] + m.Elements[0, 1] * Elements[2, 1];
				Elements[2, 1] = m.Elements[1, 0] * Elements[2, 0] + m.Elements[1, 1] * Elements[2, 1] + m.Elements[2, 1];
				Elements[2, 0] = ndx + m.Elements[2, 0];
			}
		}

		public void MultiplyPrepend(AffineTransform m)
		{
			Multiply(m, true);
		}

		/// <summary>
		/// Scales this instance by the specified value.
		/// </summary>
		/// <param name="scaleX">The value to scale the X axis by</param>
		/// <param name="scaleY">The value to scale the Y axis by</param>
		/// <param name="prepend">Whether to prepend or append the matrix</param>
		public void Scale(double scaleX, double scaleY, bool prepend)
		{
			// Any negative factor marks the transform as mirrored, and Reset does not clear this
			// flag.
			if (scaleX < 0 | scaleY < 0) {
				IsFlipped = true;
			}
			Elements[0, 0] *= scaleX;
			Elements[1, 1] *= scaleY;
			if (prepend) {
				Elements[0, 1] *= scaleY;
				Elements[1, 0] *= scaleX;
			} else {
				Elements[0, 1] *= scaleX;
				Elements[1, 0] *= scaleY;
				// Appended scaling also scales the existing offset; prepended scaling leaves it
				// untouched because it acts before the offset.
				SetOffsetX(GetOffsetX() * scaleX);
				SetOffsetY(GetOffsetY() * scaleY);
			}
		}

		public void Scale(double scaleX, double scaleY)
		{
			Scale(scaleX, scaleY, true);
		}
		/// <summary>
		/// Applies a prepend or append shear to this matrix
		/// </summary>
		/// <param name="offsetX">The x factor</param>
		/// <param name="offsetY">The y factor</param>
		/// <param name="prepend">Prepend or Append</param>
		public void Translate(double offsetX, double offsetY, bool prepend)
		{
			double m12 = Elements[0, 1];
			double m21 = Elements[1, 0];
			if (prepend) {
				Elements[0, 1] += Elements[0, 0] * offsetX;
				Elements[0, 0] += m12 * offsetY;

				Elements[1, 0] += Elements[1, 1] * offsetY;
				Elements[1, 1] += m21 * offsetX;
			} else {
				Elements[0, 1] += Elements[1, 1] * offsetX;
				Elements[1, 1] += m12 * offsetY;
				Elements[1, 0] += Elements[0, 0] * offsetY;
				Elements[0, 0] += m21 * offsetX;

				double ndx = Elements[2, 0] + offsetX * Elements[2, 1];
				Elements[2, 1] += offsetY * Elements[2, 0];
				Elements[2, 0] = ndx;
			}
		}

		public void TranslatePrepend(double offsetX, double offsetY)
		{
			Translate(offsetX, offsetY, true);
		}

		/// <summary>
		/// X,Y translation
		/// </summary>
		public void Offset(double offsetX, double offsetY, bool prepend)
		{
			if (prepend) {
				// A prepended offset is applied before the linear part, so it is passed through
				// it; with a 90 degree rotation, an offset of (5, 0) moves the result by (0, 5) or
				// (0, -5), depending on the direction.
				double x1 = Elements[0, 0] * offsetX + Elements[0, 1] * offsetY;
				double y1 = Elements[1, 0] * offsetX + Elements[1, 1] * offsetY;
				Elements[2, 0] += x1;
				Elements[2, 1] += y1;
			} else {
				// An appended offset acts after everything else and is added unchanged.
				Elements[2, 0] += offsetX;
				Elements[2, 1] += offsetY;
			}
		}

		public void OffsetPrepend(double offsetX, double offsetY)
		{
			Offset(offsetX, offsetY, true);
		}

		/// <summary>
		/// Applies a transform matrix to an array of points
		/// </summary>
		public void TransformVectors(Geometry2.MilPoint[] points)
		{
			int i = 0;
			// Points are changed in place; the array itself receives the results.
			for (i = 0; i <= points.Length - 1; i++) {
				double x1 = Elements[0, 0] * points[i].X + Elements[0, 1] * points[i].Y;
				double y1 = Elements[1, 0] * points[i].X + Elements[1, 1] * points[i].Y;
				points[i].X = x1 + Elements[2, 0];
				points[i].Y = y1 + Elements[2, 1];
			}
		}

		/// <summary>
		/// Applies a transform matrix to a single point
		/// </summary>
		public void TransformPoint(ref Geometry2.MilPoint point)
		{
			double x1 = Elements[0, 0] * point.X + Elements[0, 1] * point.Y;
			double y1 = Elements[1, 0] * point.X + Elements[1, 1] * point.Y;
			point.X = x1 + Elements[2, 0];
			point.Y = y1 + Elements[2, 1];
		}

		/// <summary>
		/// Applies a transform matrix to a rectangle and calculates the bounds
		/// </summary>		
		public Geometry.RectangleD TransformBounds(Geometry.RectangleD bounds)
		{
			//Create an array of points which represents the 4 corners of the rectangle
			Geometry2.MilPoint[] rect = {
				new Geometry2.MilPoint(bounds.Left, bounds.Top),
				new Geometry2.MilPoint(bounds.Left, bounds.Bottom),
				new Geometry2.MilPoint(bounds.Right, bounds.Top),
				new Geometry2.MilPoint(bounds.Right, bounds.Bottom)
			};
			//Transform the array of points
			TransformVectors(rect);
			//Return a new rectangle with the min and max points from the transformed array 
			return Equality.GeometryMath.BoundsFromExtents(Math.Max(Math.Max(rect[0].X, rect[1].X), Math.Max(rect[2].X, rect[3].X)), Math.Max(Math.Max(rect[0].Y, rect[1].Y), Math.Max(rect[2].Y, rect[3].Y)), Math.Min(Math.Min(rect[0].X, rect[1].X), Math.Min(rect[2].X, rect[3].X)), Math.Min(Math.Min(rect[0].Y, rect[1].Y), Math.Min(rect[2].Y, rect[3].Y)));
		}

		/// <summary>
		/// Applies a transform matrix to an array of points
		/// </summary>
		public void TransformPoints(Point[] points)
		{
			// Points are changed in place, in the same way as TransformVectors.
			for (int i = 0; i < points.Length; i++) {
				double x = Elements[0, 0] * points[i].X + Elements[0, 1] * points[i].Y;
				double y = Elements[1, 0] * points[i].X + Elements[1, 1] * points[i].Y;
				// The cast truncates toward zero, so 2.7 becomes 2 and -2.7 becomes -2, not the
				// nearest pixel.
				points[i].X = (int)(x + GetOffsetX());
				points[i].Y = (int)(y + GetOffsetY());
			}
		}

		/// <summary>
		/// Returns a new matrix that is the result of rotating the original with a 0, 90, 180 or 270 degree rotation, plus an option to flip horizontally
		/// </summary>
		public static AffineTransform CreateOrientation(AffineTransform source, int orientation)
		{
			// Working on a clone leaves the source matrix unmodified.
			AffineTransform o = source.Clone();
			// Orientations 4..7 mirror X before the turn, and 0..3 only turn, so the orientation
			// values 0 through 7 cover the eight combinations.
			if (orientation >= 4) {
				o.Scale(-1, 1, true);
			}
			// Each step is a quarter turn in the negative direction, e.g. orientation 3 or 7
			// rotates by -270. Because it is prepended, it acts on points before the mirror and
			// the source transform.
			o.Rotate((orientation % 4) * (-90), true);
			return o;
		}
		#endregion
	}
}

/*
 * Wraps a bitmap file as a drawable shape. The constructor reads the file into a PixelCanvas and
 * builds a matrix from pixels to document units. The translate, rotate and scale methods append
 * steps to that matrix, and Draw renders the canvas through it plus the view's scale and offset.
 * Reload rereads the file and runs the colour filter with the current flag fields, and Reset
 * restores the flags and the starting matrix.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using App.Items;
using App.Shapes;
using Canvas;
using DrawingLayers;
using Equality;
using Geometry;
using PixelProcessing;
using Viewport;

namespace App.Imaging
{
	/// <summary>
	/// Bitmaps im Gerber
	/// </summary>
	public class ImageLayer : Shape
	{
		public string FilePath;
		public PixelCanvas Surface;
		/// <summary>
		/// Maps pixel coordinates to document units; each edit is appended, so later steps act in
		/// document space on the result of earlier ones.
		/// </summary>
		private Matrix
				transform;
		public bool IsFlipped;
		public bool
				UseSharpen;
		public bool
				Smooth; // Generate smooth images (interpolate the coloured pixel)
		public bool Antialias; // antialiase
		public bool
				Clip = false;

		public ImageLayer(string path, string name, DrawingDocument document) : base(path, document, path, null)
		{
			Smooth = true;
			Antialias = true;
			Clip = true;
			FilePath = path;
			transform = new Matrix();
			Group = new ItemState();
			Group.Owner = this;

			if (name == "") Label = Path.GetFileNameWithoutExtension(path);
			else Label = name;

			if (File.Exists(path))
			{
				var stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
				var bitmap = new Bitmap(stream, false);

				if (Surface != null) Surface.Dispose();

				Surface = new PixelCanvas(bitmap.Width, bitmap.Height);
				Surface.DrawBitmap(bitmap);

				stream.Close();
				bitmap.Dispose();

				// Scales by 1000 units per inch of resolution, flips Y, then shifts up by the
				// scaled height: at 100 dpi and 200 pixels high, row 0 lands at y 2000 and row 200
				// at y 0, so the image sits above the origin.
				transform.Scale(1000.0f / Surface.GetBitmap().HorizontalResolution, -(1000.0f / Surface.GetBitmap().VerticalResolution), MatrixOrder.Append);
				transform.Translate(0, Surface.Height * (1000.0f / Surface.GetBitmap().VerticalResolution), MatrixOrder.Append);
			}
			else
			{
				MessageBox.Show("The image file " + FilePath + " does not exist.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				// A missing file still yields a 10 by 10 canvas and an identity matrix, so later
				// drawing and bounds calls have a surface.
				Surface = new PixelCanvas(10, 10);
			}

			// The document's return value replaces the label, so the stored label may differ from
			// the one computed above.
			Label = document.AddEntity(Label, this);
		}

		public override RectangleD GetBounds()
		{
			return (new RectangleD(GeometryMath.TransformRect(new RectangleF(0, 0, (float)Surface.GetWidth(), (float)Surface.Height), transform)));
		}

		public void TranslateBy(double dx, double dy)
		{
			transform.Translate((float)dx, (float)dy, MatrixOrder.Append);
		}

		/// <summary>
		/// Appended rotation turns about the document origin, not the image centre, with the angle
		/// in degrees as Matrix.Rotate expects.
		/// </summary>
		public void Rotate(double grad)
		{
			transform.Rotate((float)grad, MatrixOrder.Append);
		}

		public void Scale(double sx, double sy)
		{
			transform.Scale((float)sx, (float)sy, MatrixOrder.Append);
		}

		/// <summary>
		/// Drops every appended move, rotation and scale by rebuilding the constructor's matrix
		/// from the current surface's resolution.
		/// </summary>
		public void Reset()
		{
			IsFlipped = false;
			Smooth = Antialias = Clip = true;
			transform = new Matrix();
			transform.Scale(1000.0f / Surface.GetBitmap().HorizontalResolution, -(1000.0f / Surface.GetBitmap().VerticalResolution), MatrixOrder.Append);
			transform.Translate(0, Surface.Height * (1000.0f / Surface.GetBitmap().VerticalResolution), MatrixOrder.Append);
		}

		public override PixelCanvas Draw(ViewTransform view, RectangleD
				clip)
		{
			var canvas = new PixelCanvas(view.ViewWidth, view.ViewHeight);

			try
			{
				var graphics = canvas.GetGraphics();

				graphics.Transform = transform;
				// The view scale negates Y to turn upward-growing document coordinates back into
				// screen rows; the offset then positions the result.
				graphics.ScaleTransform((float)view.Scale, (float)(-view.Scale), MatrixOrder.Append);
				graphics.TranslateTransform((float)view.Offset.X, (float)view.Offset.Y,
				                     MatrixOrder.Append);

				graphics.SmoothingMode = SmoothingMode.None;
				graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
				graphics.CompositingQuality = CompositingQuality.Default;

				graphics.DrawImage(Surface.GetBitmap(), 0, 0, Surface.GetWidth(), Surface.Height);
			}
			catch (Exception ex)
			{
				// Drawing errors are only logged; the caller still receives the canvas, blank or
				// partly drawn.
				Console.WriteLine(ex);
			}

			return (canvas);
		}

		public bool Reload()
		{
			try
			{
				if (!File.Exists(FilePath)) return (false);

				// The old surface is released once the file has been read, so its memory is
				// freed before the new canvas is built and a failed read leaves it in place.
				var stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
				var bitmap = new Bitmap(stream, false);

				if (Surface != null) Surface.Dispose();
				Surface = null;
				GC.Collect();

				Surface = new PixelCanvas(bitmap.Width, bitmap.Height);
				Surface.DrawBitmap(bitmap);
				stream.Close();
				bitmap.Dispose();

				// Runs on the freshly read pixels with the current flag fields; Surface goes by
				// reference so the filter can swap in another canvas.
				PixelFilters.ApplyColorFilter(ref Surface, IsFlipped, Smooth, Antialias, Clip, UseSharpen);
				return (true);
			}
			catch (Exception)
			{
				// Any failure reports false instead of throwing.
				return (false);
			}
		}
	}
}

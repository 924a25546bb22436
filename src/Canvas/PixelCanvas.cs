/*
 * Wraps one pinned byte buffer as both a GDI+ Bitmap and a raw pointer, so Graphics drawing and
 * direct pixel writes touch the same memory. The constructor pins the buffer, builds the bitmap
 * over its address and opens a Graphics on it; Dispose releases them and unpins. SetPixel and
 * GetFlippedPixelPointer count y up from the bottom row, while GetPixelPointer and the Graphics
 * use top-down rows.
 */
using System;
using System.Resources;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using ColorChannels;
using Utilities;

namespace Canvas
{    
	[DefaultMember("Item")]
    public class PixelCanvas : IDisposable
    {
		private byte[] buffer;
		private GCHandle bufferHandle;
		private int stride;
		private int bytesPerPixel;
		private Graphics graphics;
		private Bitmap bitmap;
		/// <summary>
		/// Address of the buffer's first byte; valid only while bufferHandle is allocated, and null
		/// after Dispose.
		/// </summary>
		public unsafe byte* Pixels;			
		private Point size;
		private int width;
		private int height;

		public unsafe PixelCanvas(int width, int height)
		{
			Pixels = (byte*)(null);

			this.width = width;
			this.height = height;

			this.bytesPerPixel = 4;
			// Rows have no padding, so pixel (x,row) starts at (row*width + x)*4, and GDI+ is
			// handed this same stride so both views agree.
			this.stride = width * bytesPerPixel;

			this.buffer = new byte[stride * height];
			
			// Pinning stops the GC from moving the array while GDI+ and Pixels hold its raw
			// address; the handle must be freed in Dispose or the array stays pinned.
			this.bufferHandle = GCHandle.Alloc(this.buffer, GCHandleType.Pinned);
			IntPtr scan0 = this.bufferHandle.AddrOfPinnedObject();

			// Premultiplied, so that under Mono's GDI+ the bitmap keeps drawing from and into this
			// buffer once a Graphics is made on it; opaque pixels read the same in both formats.
			this.bitmap = new Bitmap(width, height, stride, PixelFormat.Format32bppPArgb, scan0);
			// Windows gives a new bitmap the screen's 96 dpi; Mono leaves it at 0, which DrawBitmap
			// and ImageLayer's scale cannot use.
			this.bitmap.SetResolution(96, 96);
			
			this.Pixels = (byte*)scan0.ToPointer();

			this.graphics = Graphics.FromImage(bitmap);			
			this.size = new Point(width, height);
		}

		~PixelCanvas()
		{
			// The null checks and IsAllocated in Dispose let this run after an explicit Dispose
			// without freeing anything twice.
			this.Dispose();
		}
		
		public void SaveAsJpeg(string fileName)
		{
			bitmap.Save(fileName, System.Drawing.Imaging.ImageFormat.Jpeg);
		}

		public void SaveAs(string fileName, System.Drawing.Imaging.ImageFormat format)
		{
			bitmap.Save(fileName, format);
		}		

		/// <summary>
		/// The Graphics and Bitmap point at the buffer, so they are released before the handle is
		/// freed and the array may move.
		/// </summary>
		public unsafe void Dispose()
		{
			if(this.graphics != null)
			{
				this.graphics.Dispose();
				this.graphics = null;
			}

			if(this.bitmap != null)
			{
				this.bitmap.Dispose();
				this.bitmap = null;
			}

			Pixels = (byte*)null;
			
			if (this.bufferHandle.IsAllocated) this.bufferHandle.Free();
			this.buffer = null;
		}

		public Point GetSize()
		{
			return this.size;
		}

		public int GetWidth()
		{
			return width;
		}

		public int Height
		{
			get
			{
				return height;
			}
		}
		
		public Bitmap GetBitmap()
		{
			return bitmap;
		}

		public Graphics GetGraphics()
		{
			// Rebuilds a Graphics only while the bitmap still exists; after Dispose this returns
			// null.
			if(this.graphics == null && this.bitmap != null)
			{
				this.graphics = Graphics.FromImage(this.bitmap);
			}
			return this.graphics;
		}
		
		public unsafe void SetPixel(int x, int y, Color color)
		{			
			// Flips to bottom-up rows: with Height 100, y 0 becomes row 99 and y 99 becomes row 0.
			// Out-of-range points are dropped.
			y = (this.Height - y) - 1;

			if((x >= this.GetWidth()) ||
				(y >= this.Height) ||
				(x < 0) || (y < 0))
				return;
			
			try
			{
				int pos = (y*width) + x;
				
				ColorValue* pix = (ColorValue*)(Pixels + pos * sizeof(ColorValue));

				pix->Blue = color.R;
				pix->Green = color.G;
				pix->Red = color.B;
				pix->Alpha = color.A;
			}
			catch(Exception exc)
			{
				Console.WriteLine(exc.ToString());
			}
		}

		public unsafe ColorValue* GetPixelPointer(int x, int y)
		{
			// No flip here, and an out-of-range point yields the first pixel's address instead of
			// null.
			if((x >= this.GetWidth()) ||
				(y >= this.Height) ||
				(x < 0) || (y < 0))
				return (ColorValue*)Pixels;

			try
			{
				return ((ColorValue*)(Pixels + ((y*width) + x) * sizeof(ColorValue)));
			}
			catch(Exception exc)
			{
				Console.WriteLine(exc.ToString());
			}
			return (ColorValue*)Pixels;
		}

		public unsafe void ClearPixels()
		{
			byte* ppByte = Pixels;

			// Zeroes all four bytes of width*height pixels, giving transparent black.
			for (int y = this.GetSize().X * this.GetSize().Y; y > 0; --y)
			{
				ppByte[3] = (byte)0;
				ppByte[2] = 0;
				ppByte[1] = 0;
				ppByte[0] = 0;

				ppByte = ppByte + 4;
			}
		}

		public unsafe ColorValue* GetFlippedPixelPointer(int x, int y)
		{
			// Flips without the -1 that SetPixel uses: with Height 100, y 1 maps to row 99 and y 0
			// maps to row 100, which fails the range check and returns null.
			y = (this.Height-y);
			ColorValue* ppRet = null;

			if((x >= this.GetWidth()) ||
				(y >= this.Height) ||
				(x < 0) || (y < 0))
				ppRet = null;
			else
			{
				try
				{
					ppRet = ((ColorValue*)(Pixels + ((y*width) + x) * sizeof(ColorValue)));
				}
				catch(Exception exc)
				{
					Console.WriteLine(exc.ToString());
				}
			}

			return ppRet;
		}

		public Graphics ResetTransform()
		{
			// Both transform methods do nothing without a Graphics and return it, possibly null.
			if(this.graphics != null)
				this.graphics.ResetTransform();
			return this.graphics;						
		}
		
		public Graphics SetTransform(System.Drawing.Drawing2D.Matrix matrix)
		{
			if(this.graphics != null)
				this.graphics.Transform = matrix;
			return this.graphics;						
		}
		
		public void DrawBitmap(System.Drawing.Bitmap sourceBitmap)
		{
			if(this.graphics == null)
				return;
			this.graphics.ResetTransform();
			this.graphics.Clear(AppHelper.TextColor);			
			// Giving the source the canvas's dpi makes DrawImage at a point map one source pixel
			// to one canvas pixel; it changes the caller's bitmap.
			sourceBitmap.SetResolution(this.bitmap.HorizontalResolution, this.bitmap.VerticalResolution);		
			this.graphics.DrawImage(sourceBitmap, 0, 0);
		}
    }
}

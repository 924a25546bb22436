/*
 * Filters that change a target image in place, pixel by pixel. The byte-pointer methods treat each
 * pixel as four bytes: offset 0 is blue, offset 1 is green, offset 2 is red and offset 3 is alpha.
 * They walk width times height pixels as one unbroken run. A pixel whose red, green and blue match
 * the key color, whatever its alpha, counts as empty. The Bitmap overloads lock both bitmaps as
 * 32bpp ARGB for the whole pass and unlock them afterwards, while the ColorValue methods reach
 * pixels through the canvas's typed pointer.
 */
using Canvas;
using ColorChannels;
using Resources2;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace PixelProcessing
{
	public class PixelFilters
	{
		/// <summary>
		/// Merges source into target, skipping source pixels that are key-colored; the target is
		/// only ever written, never read back into the source.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static unsafe void MergeWithKeyColor(PixelCanvas target, PixelCanvas source, Color keyColor)
		{
			// Canvases with different width or height are left untouched, with no error.
			if (target.GetWidth() == source.GetWidth())
			{
				if (target.Height == source.Height)
				{
					byte* dst = target.Pixels;
					byte* src = source.Pixels;
					int count = target.GetWidth() * target.Height;
					int keyRed = (int)keyColor.R;
					int keyGreen = (int)keyColor.G;
					int keyBlue = (int)keyColor.B;
					for (; count > 0; count--)
					{
						// A key-colored source pixel is skipped, so the target keeps whatever it
						// had there.
						if ((int)src[2] != keyRed || (int)src[1] != keyGreen || (int)(*src) != keyBlue)
						{
							// When alphas match, only RGB is changed and alpha stays. When alphas
							// differ, the source pixel replaces the whole target pixel only if the
							// target is key-colored or less opaque; otherwise the target stays.
							if (src[3] == dst[3])
							{
								// A key-colored target takes the source RGB outright; any other
								// target is ORed per channel, e.g. 0x0F | 0xF0 = 0xFF, so this
								// branch can only add bits.
								if ((int)dst[2] == keyRed && (int)dst[1] == keyGreen && (int)(*dst) == keyBlue)
								{
									*dst = *src;
									dst[1] = src[1];
									dst[2] = src[2];
								}
								else
								{
									*dst = (byte)(*dst | *src);
									dst[1] = (byte)(dst[1] | src[1]);
									dst[2] = (byte)(dst[2] | src[2]);
								}
							}
							else if ((int)dst[2] == keyRed && (int)dst[1] == keyGreen && (int)(*dst) == keyBlue)
							{
								*dst = *src;
								dst[1] = src[1];
								dst[2] = src[2];
								dst[3] = src[3];
							}
							else if (dst[3] < src[3])
							{
								*dst = *src;
								dst[1] = src[1];
								dst[2] = src[2];
								dst[3] = src[3];
							}
						}
						// Steps exactly four bytes per pixel, so the walk assumes rows carry no
						// padding.
						dst += 4;
						src += 4;
					}
				}
			}
		}

		/// <summary>
		/// Same merge rule as MergeWithKeyColor, applied to locked Bitmap memory and with no size
		/// check.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static unsafe void MergeBitmapsWithKeyColor(Bitmap target, Bitmap source, Color keyColor)
		{
			// Locking as Format32bppArgb gives the B, G, R, A byte order the loop indexes.
			BitmapData bitmapData = target.LockBits(new Rectangle(0, 0, target.Width, target.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int stride = bitmapData.Stride;
			IntPtr scan = bitmapData.Scan0;
			BitmapData bitmapData2 = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int stride2 = bitmapData2.Stride;
			IntPtr scan2 = bitmapData2.Scan0;
			byte* ptr = (byte*)(void*)(checked((long)scan));
			byte* ptr2 = (byte*)(void*)(checked((long)scan2));
			// The source is read for the target's pixel count, so it must hold at least as many
			// pixels.
			int count = target.Width * target.Height;
			int keyRed = (int)keyColor.R;
			int keyGreen = (int)keyColor.G;
			int keyBlue = (int)keyColor.B;
			for (; count > 0; count--)
			{
				if ((int)ptr2[2] != keyRed || (int)ptr2[1] != keyGreen || (int)(*ptr2) != keyBlue)
				{
					if (ptr2[3] == ptr[3])
					{
						if ((int)ptr[2] == keyRed && (int)ptr[1] == keyGreen && (int)(*ptr) == keyBlue)
						{
							*ptr = *ptr2;
							ptr[1] = ptr2[1];
							ptr[2] = ptr2[2];
						}
						else
						{
							*ptr = (byte)(*ptr | *ptr2);
							ptr[1] = (byte)(ptr[1] | ptr2[1]);
							ptr[2] = (byte)(ptr[2] | ptr2[2]);
						}
					}
					else if ((int)ptr[2] == keyRed && (int)ptr[1] == keyGreen && (int)(*ptr) == keyBlue)
					{
						*ptr = *ptr2;
						ptr[1] = ptr2[1];
						ptr[2] = ptr2[2];
						ptr[3] = ptr2[3];
					}
					else if (ptr[3] < ptr2[3])
					{
						*ptr = *ptr2;
						ptr[1] = ptr2[1];
						ptr[2] = ptr2[2];
						ptr[3] = ptr2[3];
					}
				}
				ptr += 4;
				ptr2 += 4;
			}
			// Unlocking writes the changed pixels back into the target bitmap.
			target.UnlockBits(bitmapData);
			source.UnlockBits(bitmapData2);
		}

		/// <summary>
		/// Overwrites all four bytes of each target pixel whose source pixel is not key-colored, so
		/// the key color acts as a transparent stencil.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static unsafe void CopyBitmapPixelsExceptColor(Bitmap target, Bitmap source, Color keyColor)
		{
			BitmapData bitmapData = target.LockBits(new Rectangle(0, 0, target.Width, target.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int stride = bitmapData.Stride;
			IntPtr scan = bitmapData.Scan0;
			BitmapData bitmapData2 = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			int stride2 = bitmapData2.Stride;
			IntPtr scan2 = bitmapData2.Scan0;
			byte* ptr = (byte*)(void*)(checked((long)scan));
			byte* ptr2 = (byte*)(void*)(checked((long)scan2));
			int keyRed = (int)keyColor.R;
			int keyGreen = (int)keyColor.G;
			int keyBlue = (int)keyColor.B;
			for (int count = target.Width * target.Height; count > 0; count--)
			{
				if ((int)ptr2[2] != keyRed || (int)ptr2[1] != keyGreen || (int)(*ptr2) != keyBlue)
				{
					ptr[3] = ptr2[3];
					ptr[2] = ptr2[2];
					ptr[1] = ptr2[1];
					*ptr = *ptr2;
				}
				ptr += 4;
				ptr2 += 4;
			}
			target.UnlockBits(bitmapData);
			source.UnlockBits(bitmapData2);
		}

		/// <summary>
		/// Canvas version of the stencil copy; the count comes from the target alone, so the source
		/// must be at least as large.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static unsafe void CopyBufferExceptColor(PixelCanvas target, PixelCanvas source, Color keyColor)
		{
			byte* dst = target.Pixels;
			byte* src = source.Pixels;
			int keyRed = (int)keyColor.R;
			int keyGreen = (int)keyColor.G;
			int keyBlue = (int)keyColor.B;
			for (int count = target.GetWidth() * target.Height; count > 0; count--)
			{
				if ((int)src[2] != keyRed || (int)src[1] != keyGreen || (int)(*src) != keyBlue)
				{
					dst[3] = src[3];
					dst[2] = src[2];
					dst[1] = src[1];
					*dst = *src;
				}
				dst += 4;
				src += 4;
			}
		}

		/// <summary>
		/// Recolors every pixel matching oldColor, keeping its alpha, walking width times height
		/// pixels from (0,0).
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static unsafe void ReplaceColor(ref PixelCanvas canvas, Color oldColor, Color newColor)
		{
			ColorValue* ptr = canvas.GetPixelPointer(0, 0);
			for (int count = canvas.GetWidth() * canvas.Height; count > 0; count--)
			{
				checked
				{
					// The Color's R is compared with and written to the Blue field, and B with
					// Red, so matching and writing use this same crossed pairing.
					if ((int)(*ptr).Blue == (int)oldColor.R && (int)(*ptr).Green == (int)oldColor.G && (int)(*ptr).Red == (int)oldColor.B)
					{
						(*ptr).Red = newColor.B;
						(*ptr).Green = newColor.G;
						(*ptr).Blue = newColor.R;
					}
					ptr++;
				}
			}
		}

		/// <summary>
		/// Exchanges two colors across the canvas; alpha is handled differently for each direction.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static unsafe void SwapColors(ref PixelCanvas canvas, Color first, Color second)
		{
			ColorValue* ptr = canvas.GetPixelPointer(0, 0);
			for (int count = canvas.GetWidth() * canvas.Height; count > 0; count--)
			{
				checked
				{
					// This test runs first, so when both colors are equal every match takes this
					// branch and becomes fully opaque.
					if ((int)(*ptr).Blue == (int)first.R && (int)(*ptr).Green == (int)first.G && (int)(*ptr).Red == (int)first.B)
					{
						(*ptr).Alpha = byte.MaxValue;
						(*ptr).Red = second.B;
						(*ptr).Green = second.G;
						(*ptr).Blue = second.R;
					}
					else if ((int)(*ptr).Blue == (int)second.R && (int)(*ptr).Green == (int)second.G && (int)(*ptr).Red == (int)second.B)
					{
						byte alpha = (*ptr).Alpha;
						// Only an opaque pixel is recolored to first. A translucent one keeps its
						// color and has its alpha inverted, e.g. 64 becomes 191.
						if (alpha == 255)
						{
							(*ptr).Red = first.B;
							(*ptr).Green = first.G;
							(*ptr).Blue = first.R;
						}
						else
						{
							(*ptr).Alpha = (byte)((int)byte.MaxValue - (int)(*ptr).Alpha);
						}
					}
					ptr++;
				}
			}
		}

		/// <summary>
		/// Sets alpha to newAlpha on every pixel whose alpha equals oldAlpha exactly. Each row
		/// starts from GetPixelPointer, so row layout is left to the canvas.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static unsafe void ReplaceAlpha(ref PixelCanvas canvas, byte oldAlpha, byte newAlpha)
		{
			if (checked((int)newAlpha) < 0 || checked((int)newAlpha) > 255)
			{
				newAlpha = byte.MaxValue;
			}
			ColorValue* ptr = null;
			for (int row = 0; row < canvas.Height; row++)
			{
				ptr = canvas.GetPixelPointer(0, row);
				for (int column = 0; column < canvas.GetWidth(); column++)
				{
					if ((int)(*ptr).Alpha == (int)oldAlpha)
					{
						(*ptr).Alpha = newAlpha;
					}
					ptr++;
				}
			}
		}

		/// <summary>
		/// Scales every pixel's alpha down by percent, leaving color bytes unchanged.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static unsafe void FadeAlpha(ref PixelCanvas canvas, int percent)
		{
			// Values outside 0 to 100 count as 0, and 0 returns at once with nothing changed.
			if (percent < 0 || percent > 100)
			{
				percent = 0;
			}
			if (percent <= 0)
			{
				return;
			}
			ColorValue* ptr = null;
			for (int row = 0; row < canvas.Height; row++)
			{
				ptr = canvas.GetPixelPointer(0, row);
				// The new alpha is alpha times (100 - percent) / 100, truncated; e.g. percent 33
				// on alpha 255 gives 170.85, stored as 170.
				for (int column = 0; column < canvas.GetWidth(); column++)
				{
					(*ptr).Alpha = (byte)((double)(100 - percent) / 100.0 * (double)(*ptr).Alpha);
					ptr++;
				}
			}
		}

		/// <summary>
		/// Runs inversion, then either grayscale or channel masking, over each pixel row by row.
		/// </summary>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		public static unsafe void ApplyColorFilter(ref PixelCanvas canvas, bool grayscale, bool keepBlue, bool keepGreen, bool keepRed, bool invert)
		{
			try
			{
				ColorValue* ptr = null;
				for (int i = 0; i < canvas.Height; i = checked(i + 1))
				{
					ptr = canvas.GetPixelPointer(0, i);
					int last = checked(canvas.GetWidth() - 1);
					for (int j = 0; j <= last; j = checked(j + 1))
					{
						// Inversion runs before grayscale, so the gray is computed from the
						// inverted values.
						if (invert)
						{
							checked
							{
								(*ptr).Blue = (byte)((int)byte.MaxValue - (int)(*ptr).Blue);
								(*ptr).Green = (byte)((int)byte.MaxValue - (int)(*ptr).Green);
								(*ptr).Red = (byte)((int)byte.MaxValue - (int)(*ptr).Red);
							}
						}
						if (grayscale)
						{
							// The weights apply to Blue 0.3, Green 0.59 and Red 0.11; e.g. B=100,
							// G=200, R=50 gives 30 + 118 + 5.5 = 153.5, stored as 153.
							byte gray = (byte)((float)(*ptr).Blue * 0.3f + (float)(*ptr).Green * 0.59f + (float)(*ptr).Red * 0.11f);
							(*ptr).Red = gray;
							(*ptr).Green = gray;
							(*ptr).Blue = gray;
						}
						else
						{
							// The keep flags only matter when grayscale is off.
							if (!keepBlue)
							{
								(*ptr).Blue = 0;
							}
							if (!keepGreen)
							{
								(*ptr).Green = 0;
							}
							if (!keepRed)
							{
								(*ptr).Red = 0;
							}
						}
						ptr++;
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception stops the pass midway, so pixels already processed stay changed.
				MessageBox.Show(ex.ToString(), StringTable.Get(11936), MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
		}
	}
}

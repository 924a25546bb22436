/*
 * Declares types nested in the main form for start-up handling: an option with its list of
 * argument items, the enum of option codes, a placed item with position, size, angle and name, and
 * a delegate for paint callbacks that take a Graphics.
 */
using System.Collections.Generic;
using System.Security.Permissions;
using GerberLanlerix;

namespace Viewer
{
	public partial class MainForm : System.Windows.Forms.Form
	{
		private struct StartContext
		{
			internal StartParameterEnum Option;
			internal List<object> Items;

			/// <summary>
			/// This constructor creates Items empty; a default StartContext leaves Items null.
			/// </summary>
			internal StartContext(StartParameterEnum option)
			{
				Option = option;
				Items = new List<object>();
			}
		}

		private enum StartParameterEnum
		{
			Unknown = 0,
			Maximize = 1,
			MirrorX = 2,
			MirrorY = 3,
			RotateCW_90 = 4,
			RotateCW_180 = 5,
			RotateCW_270 = 6,
			RotateCCW_90 = 7,
			RotateCCW_180 = 8,
			RotateCCW_270 = 9,
			PolarityPos = 10,
			PolarityNeg = 11,
			Offset = 12,
			Center = 13,
			Frame = 14,
			PartialNegative = 15,
			InvertPolarity = 16
		}

		private struct PlacedItem
		{
			internal double X;
			internal double Y;
			internal double Width;
			internal double Height;
			internal double Angle;
			internal string Name;
		}

		public delegate void PaintHandler(System.Drawing.Graphics g);
	}
}

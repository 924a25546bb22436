/*
 * Parses a text parameter line into a ring that is cut into HoleCount separate sectors with gaps
 * between them, and turns it into a GDI+ GraphicsPath for drawing and a ShapePath outline for
 * geometry work. The parsing constructor fills five fields, then sets Size and a square Bounds
 * centered on the origin; any parse failure sets IsValid to false instead of throwing.
 * getGraphicPath builds a new path on every call, while GetPolygon builds the outline once and
 * then returns the cached Outline. ToString writes the parameters as comma-separated values, in
 * millimeters when the selection asks for them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Geometry;
using Geometry2;
using Utilities;

namespace ArcShapes
{
	public class PerforatedCircle : SymbolShapes.SymbolBase
	{
		public double OuterRadius;  // Outside Diameter
		public double InnerRadius;   // Inside Diameter
		public int StartAngle; // Start Angle
		public int HoleCount; // Spline Count
		public double Spacing;      // Spline Width
		
		public PerforatedCircle()
			:base()
		{
			Kind = CADClasses.Symbol_Type.ths;
		}
		
		public PerforatedCircle(string strParamLine, int iCode, double dScale)
			:base()
		{
			Kind = CADClasses.Symbol_Type.ths;
			try
			{
				Id=iCode;
				// Drops the first three characters. The rest must hold at least five 'x'-separated
				// fields: "60x40x45x4x10" with dScale 1 gives lengths 60, 40 and 10, angle 45 and
				// count 4.
				strParamLine=strParamLine.Substring(3);
				
				string[] strParams=strParamLine.Split('x');
				
				OuterRadius=double.Parse(strParams[0],InvariantNumberFormat)*dScale;
				InnerRadius=double.Parse(strParams[1],InvariantNumberFormat)*dScale;
				// The angle and the count are not scaled by dScale; only the three lengths are.
				StartAngle=int.Parse(strParams[2],InvariantNumberFormat);
				HoleCount=int.Parse(strParams[3],InvariantNumberFormat);
				Spacing=double.Parse(strParams[4],InvariantNumberFormat)*dScale;
				
				// Size is OuterRadius itself, and drawing uses it as the full width of the ring,
				// so Bounds spans half of it on each side of the origin.
				Size=OuterRadius;

				Bounds=new RectangleD(-Size/2,-Size/2,Size,Size);
		
			}
			catch(Exception ex)
			{
				// A short string, a missing field or a bad number all land here, and fields parsed
				// before the failure keep their values.
				IsValid=false;
				Console.WriteLine("Unable To Parse ApertureMacro"+ex.ToString());
			}
		}
		
		public override System.Drawing.Drawing2D.GraphicsPath getGraphicPath()
		{
			GraphicsPath path=new GraphicsPath();
			AddThermalPath(ref path,OuterRadius,InnerRadius,StartAngle,HoleCount,Spacing);
			return path;
		}
		private void AddThermalPath(ref GraphicsPath path, double dOutsideDiameter, double dInsideDiameter,
		                            double dStartAngle, int nSplineCount, double dSplineWidth)
		{
			GraphicsPath path2=new GraphicsPath();
			double dOR=dOutsideDiameter;
			// Ring thickness is half the difference of the two widths: 60 and 40 give 10, so the
			// inner edge lies at 30-10=20 from the center.
			double DeltaR=(dOutsideDiameter-dInsideDiameter)/2;
			// Gap width in degrees at the outer edge: width 10 over 60 gives 2*sin(1/6) rad ≈
			// 19.0°. With 4 sectors each sector spans (360-76.0)/4 ≈ 71.0°, and drawing starts at
			// half a gap, 9.5°.
			double dAngleOuter=2*Math.Sin(dSplineWidth/dOR)/Math.PI*180;
			double dStartAngle1=(double)dAngleOuter/2;
			double dAngleDiffOuter=(360-(double)dAngleOuter*(double)nSplineCount)/(double)nSplineCount;
			
			// The same gap measured on the inner width is wider in degrees (about 28.4° for 40),
			// so the gap's sides stay parallel-ish rather than radial.
			double dAngleInner=2*Math.Sin(dSplineWidth/dInsideDiameter)/Math.PI*180;
			double dAngleDiffInner=(360-(double)dAngleInner*(double)nSplineCount)/(double)nSplineCount;
			double dStartAngle2=(double)dAngleInner/2;

			for(int i=0;i<nSplineCount;i++)
			{
				path2.AddArc((float)(-dOR/2),(float)(-dOR/2),(float)dOR,(float)dOR,
				             (float)(StartAngle+dStartAngle1),(float)(dAngleDiffOuter));
				// Aims at the inner arc's end angle so the following inner arc can run backward
				// with a negative sweep and close the sector.
				path2.AddLine(path2.GetLastPoint(),
				              new PointF((float)((dOR/2-DeltaR)*Math.Cos((StartAngle+dStartAngle2+dAngleDiffInner)*Math.PI/180)),
				                         (float)((dOR/2-DeltaR)*Math.Sin((StartAngle+dStartAngle2+dAngleDiffInner)*Math.PI/180))));
				path2.AddArc((float)-(dOR/2-DeltaR),(float)-(dOR/2-DeltaR),
				             (float)(dOR-DeltaR*2),(float)(dOR-DeltaR*2),
				             (float)(StartAngle+dStartAngle2+dAngleDiffInner),(float)(-dAngleDiffInner));
				path2.AddLine(path2.GetLastPoint(),
				              new PointF((float)(dOR/2*Math.Cos((StartAngle+dStartAngle1)*Math.PI/180)),
				                         (float)(dOR/2*Math.Sin((StartAngle+dStartAngle1)*Math.PI/180))));

				// Gap plus sector always equals 360/nSplineCount, so the sectors step evenly:
				// 19.0+71.0=90 for four.
				dStartAngle1+=dAngleOuter+dAngleDiffOuter;
				dStartAngle2+=dAngleInner+dAngleDiffInner;
				path2.CloseAllFigures();
				// connect=false keeps each sector as its own closed figure. path2 is reset so the
				// next sector starts empty. A zero count skips the loop and leaves the path empty.
				path.AddPath(path2,false);
				path2.Reset();
			}
		}
		/// <summary>
		/// Outline is built on the first call only, so fields changed afterwards are not reflected
		/// until Outline is set back to null or BuildPolygon is called.
		/// </summary>
		public override Geometry.Shapes.ShapePath GetPolygon()
		{
			if(Outline==null)
			{
				BuildPolygon();
			}
			return Outline;
		}
		public void BuildPolygon()
		{
			Outline=new Geometry.Shapes.ShapePath();
			double dOR=OuterRadius;
			double DeltaR=(OuterRadius-InnerRadius)/2;
			double dAngleOuter=2*Math.Sin(Spacing/OuterRadius)/Math.PI*180;
			double dStartAngle1=(double)dAngleOuter/2;
			double dAngleDiffOuter=(360-(double)dAngleOuter*(double)HoleCount)/(double)HoleCount;
			
			double dAngleInner=2*Math.Sin(Spacing/InnerRadius)/Math.PI*180;
			double dAngleDiffInner=(360-(double)dAngleInner*(double)HoleCount)/(double)HoleCount;
			double dStartAngle2=(double)dAngleInner/2;

			for(int i=0;i<HoleCount;i++)
			{
				// Here both arcs sweep forward, and the two line edges join start to start and end
				// to end. The pieces are added separately rather than in boundary order as in the
				// GDI+ path.
				Outline.AddOpenArc(new MilPoint(0,0),dOR,dOR,
				                      StartAngle+dStartAngle1,dAngleDiffOuter);
				Outline.AddOpenArc(new MilPoint(0,0),dOR-2*DeltaR,dOR-2*DeltaR,
				                      StartAngle+dStartAngle2,dAngleDiffInner);
				Outline.AddEdge(new Curves.LineEdge(
				                      new MilPoint((dOR/2)*Math.Cos((StartAngle+dStartAngle1)*Math.PI/180),
				                                    dOR/2*Math.Sin((StartAngle+dStartAngle1)*Math.PI/180)),
				                      new MilPoint((dOR/2-DeltaR)*Math.Cos((StartAngle+dStartAngle2)*Math.PI/180),
				                                    (dOR/2-DeltaR)*Math.Sin((StartAngle+dStartAngle2)*Math.PI/180))));
				Outline.AddEdge(new Curves.LineEdge(
				                      new MilPoint((dOR/2-DeltaR)*Math.Cos((StartAngle+dStartAngle2+dAngleDiffInner)*Math.PI/180),
				                                    (dOR/2-DeltaR)*Math.Sin((StartAngle+dStartAngle2+dAngleDiffInner)*Math.PI/180)),
				                      new MilPoint(dOR/2*Math.Cos((StartAngle+dStartAngle1+dAngleDiffOuter)*Math.PI/180),
				                                    dOR/2*Math.Sin((StartAngle+dStartAngle1+dAngleDiffOuter)*Math.PI/180))));
				
				dStartAngle1+=dAngleOuter+dAngleDiffOuter;
				dStartAngle2+=dAngleInner+dAngleDiffInner;
			}
		}

		public override string ToString(int nDecimal)
		{
			if(AppHelper.Selection.UseMillimeters())
			{
				// 25.4 converts inches to millimeters. It is applied only to the three lengths,
				// each rounded to nDecimal places.
				double od=Math.Round(OuterRadius*25.4f,nDecimal);
				double id=Math.Round(InnerRadius*25.4f,nDecimal);
				double ow=Math.Round(Spacing*25.4f,nDecimal);
				return base.ToString()+od.ToString()+
					",".ToString()+id.ToString()+
					",".ToString()+StartAngle.ToString()+
					",".ToString()+HoleCount.ToString()+
					",".ToString()+ow.ToString();
			}
			else
			{
				double od=Math.Round(OuterRadius,nDecimal);
				double id=Math.Round(InnerRadius,nDecimal);
				double ow=Math.Round(Spacing,nDecimal);
				return base.ToString()+od.ToString()+
					",".ToString()+id.ToString()+
					",".ToString()+StartAngle.ToString()+
					",".ToString()+HoleCount.ToString()+
					",".ToString()+ow.ToString();
			}
		}

	}
}

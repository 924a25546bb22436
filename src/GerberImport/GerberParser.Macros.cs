/*
 * Builds reusable macro shapes from stored command lists. ProcessEntityGroup looks up a macro's
 * commands and hands them to ProcessCommandList. That method binds the positional parameters to
 * numbered variables, evaluates assignment commands, substitutes values into each command's text
 * and evaluates arithmetic fields. It then dispatches each command by its prefix to primitive
 * builders, which all add symbols and lines to one shared OutlineBuilder group and widen its
 * bounds. Finally it registers a TextSymbol sized from those bounds and stores the builder in the
 * document's properties under the macro name.
 */
using System;
using System.Collections;
using App.Schematic.Graphics;
using App.Geometry;
using App.Outlines;
using Geometry;
using Geometry2;
using Equality;
using Shapes.Square;
using CadGeometry;
using Shapes.Text;
using CADClasses;
using Resources2;
using Utilities;
using Calculator;

namespace GerberImport {
    public partial class GerberParser {
        /// <summary>
        /// Adds one thick line primitive. After one table string is stripped, the comma fields are
        /// read in this order: exposure, width, start X, start Y, end X, end Y, then an optional
        /// rotation. A zero-length line returns before anything is added to the group or its
        /// observer.
        /// </summary>
        private void AddLineSegment(string data,ref OutlineBuilder builder) {
            data=data.Replace(Resources2.StringTable.Get(14240),"");
            int exposure=int.Parse(TakeToken(ref data,','));
            SquareSymbol symbol=new SquareSymbol();
            symbol.Size=symbol.Size2=ParseLength(TakeToken(ref data,','));
            SchematicLine line=new SchematicLine();
            line.UseRawPath=true;
            line.GraphicType=Graphic_Type.Line;
            line.Layer=builder.Group;
            line.StartPoint.X=ParseLength(TakeToken(ref data,','));
            line.StartPoint.Y=ParseLength(TakeToken(ref data,','));
            line.EndPoint.X=ParseLength(TakeToken(ref data,','));
            line.EndPoint.Y=ParseLength(TakeToken(ref data,','));
            double length=GeometryMath.Distance(line.StartPoint,line.EndPoint);
            if(length<=0d) {
                return;
            }
            // A line shorter than its width is swapped for a line across it. For example, start
            // (0,0), end (2,0) and width 10 give length 2, so the width becomes 2, the centre is
            // (1,0), the unit normal is (0,1), and the new ends are (1,5) and (1,-5).
            if(length<symbol.Size2) {
                double originalSize=symbol.Size2;
                symbol.Size=symbol.Size2=length;
                MilPoint center=GeometryMath.MidPoint(line.StartPoint,line.EndPoint);
                double normalX=-(line.EndPoint.Y-line.StartPoint.Y)/length;
                double normalY=(line.EndPoint.X-line.StartPoint.X)/length;
                line.StartPoint=new MilPoint(center.X+originalSize/2d*normalX,
                    center.Y+originalSize/2d*normalY);
				line.EndPoint=new MilPoint(center.X-originalSize/2d*normalX,
                    center.Y-originalSize/2d*normalY);
			}
			// The new symbol id is one above the largest id the observer currently holds, so it
			// does not collide with the existing ids.
			symbol.Id=builder.Group.Observer.MaxId()+1;
			symbol.Kind=Symbol_Type.s;
			symbol.Bounds=new RectangleD(-symbol.Size2/2d,-symbol.Size2/2d,symbol.Size2,symbol.Size2);
			builder.Group.Observer.Add(symbol);
			// Math.Cos and Math.Sin take radians, so the degree angle is multiplied by pi/180.
			// Each end is then pushed out by half the width; if the angle is 0 and the width is 2,
			// the start moves from X=0 to -1 and the end from X=10 to 11.
			double angle=GeometryMath.AngleDegrees(line.StartPoint,line.EndPoint);
			double offsetX=symbol.Size2/2d*Math.Cos(angle*0.017453292519943295);
			double offsetY=symbol.Size2/2d*Math.Sin(angle*0.017453292519943295);
			line.StartPoint.X-=offsetX;
			line.StartPoint.Y-=offsetY;
			line.EndPoint.X+=offsetX;
			line.EndPoint.Y+=offsetY;
			line.LineWidth=symbol.Size2;
			line.StartSymbolId=symbol.Id;
			line.EndSymbolId=symbol.Id;
			// Exposure 0 gives an unfilled line and any other value a filled one. Exposure 2
			// instead takes the inverse of the parser's isReady flag.
			line.IsFilled=exposure==0 ? false : true;
			if(exposure==2) {
				line.IsFilled=!isReady;
			}
			// The line's bounds are padded by half the line width on each side.
			line.Bounds=GeometryMath.GetLineBounds(line.StartPoint,line.EndPoint,line.LineWidth/2d);
			// Anything left in the data after the six coordinates is read as a rotation, and a
			// rotation of zero is not applied.
			if(data.Length>0) {
				double rotation=double.Parse(TakeToken(ref data,','),AppHelper.NumberFormat);
				if(rotation!=0d) {
					line.Rotate(rotation);
				}
			}
			builder.Group.Bounds=GeometryMath.CombineBounds(builder.Group.Bounds,line.Bounds);
			builder.Group.Selectables.Add(line);
		}

        /// <summary>
        /// Adds a rectangle as one thick line running along its longer side, with the shorter side
        /// as the line width. The comma fields are exposure, width, height, left and bottom, then
        /// an optional rotation.
        /// </summary>
        private void AddSquareElement(string data,ref OutlineBuilder builder) {
            data=data.Replace(Resources2.StringTable.Get(14240),"");
            int exposure=int.Parse(TakeToken(ref data,','));
            SquareSymbol symbol=new SquareSymbol();
            symbol.Id=builder.Group.Observer.MaxId()+1;
            symbol.Kind=Symbol_Type.s;
            SchematicLine line=new SchematicLine();
            line.UseRawPath=true;
            line.GraphicType=Graphic_Type.Line;
            line.Layer=builder.Group;
            double width=ParseLength(TakeToken(ref data,','));
            double height=ParseLength(TakeToken(ref data,','));
            double left=ParseLength(TakeToken(ref data,','));
            double bottom=ParseLength(TakeToken(ref data,','));
            // For example, width 10, height 2 and a corner at (0,0) give width 2 and a line from
            // (1,1) to (9,1). Each end is inset by half the short side. Equal sides fall to the
            // else branch and give a zero-length line at the centre.
            if(width>height) {
                symbol.Size=symbol.Size2=height;
                line.StartPoint.X=left+height/2d;
                line.StartPoint.Y=bottom+height/2d;
                line.EndPoint.X=line.StartPoint.X
                    +width-height;
                line.EndPoint.Y=line.StartPoint.Y;
                line.LineWidth=height;
            } else {
                symbol.Size=symbol.Size2=width;
                line.StartPoint.X=left+width/2d;
                line.StartPoint.Y=bottom+width/2d;
                line.EndPoint.X=line.StartPoint.X;
                line.EndPoint.Y=line.StartPoint.Y
                    +height-width;
                line.LineWidth=width;
            }
            symbol.Bounds=new RectangleD(-symbol.Size2/2d
                ,-symbol.Size2/2d,symbol.Size2,symbol.Size2);
            builder.Group.Observer.Add(symbol);
            line.StartSymbolId=symbol.Id;
            line.EndSymbolId=symbol.Id;
            line.IsFilled=exposure==0 ? false : true;
			if(exposure==2) {
                line.IsFilled=!isReady;
            }
			line.Bounds=GeometryMath.GetLineBounds(line.StartPoint,line.EndPoint,line.LineWidth/2d);
            if(data.Length>0) {
                double rotation=double.Parse(TakeToken(ref data,','),AppHelper.NumberFormat);
                if(rotation!=0d) {
                    line.Rotate(rotation);
                }
            }
            builder.Group.Bounds=GeometryMath.CombineBounds(
                builder.Group.Bounds,line.Bounds);
            builder.Group.Selectables.Add(line);
		}

        /// <summary>
        /// Expands one macro into a new OutlineBuilder and stores it in Document.Group.Properties
        /// under name. Exceptions from parsing are not caught here; they reach ProcessEntityGroup.
        /// </summary>
        private void ProcessCommandList(ArrayList commands,string parameters,string name,int number) {
            OutlineBuilder builder=new OutlineBuilder();
            builder.Group.IsMacro=true;
            builder.GroupName=name;
            // These two values are declared outside the command loop. If an assignment matches
            // none of the operator strings, it reuses the operation and operator text of the
            // previous assignment.
            mathOperation operation=mathOperation.NoOperation;
            string operatorText="";
            parameters=parameters.Replace(Resources2.StringTable.Get(14240),"");
            parameters=parameters.Replace(Resources2.StringTable.Get(13952),"");
            // The parameters are split on 'X', and piece i (counting from 1) is stored under table
            // string 16116 followed by i. Empty pieces are skipped but still advance the count, so
            // "1.5XX0.2" fills variables 1 and 3 only.
            string[] values=
                parameters.Split(new char[] { 'X' });
            Hashtable variables=new Hashtable();
            for(int i=1; i<=values.Length; i++) {
                if(values[i - 1]!="") {
                    variables.Add(Resources2.StringTable.Get(16116)
                        +i.ToString(),
                        double.Parse(values[i-1],
                        AppHelper.NumberFormat));
                }
            }

            string text="";
            SurfaceShape sketchShape=null;
            SurfaceShape polygonShape=null;
            // Commands that start with table string 16122 are skipped entirely.
            foreach(string command in commands) {
                if(!command.StartsWith(Resources2.StringTable.Get(16122))) {
                    text=command.Replace(Resources2.StringTable.Get(6544),"");
                    // A command holding the marker string 16130 is an assignment. The variable
                    // name is the text before the marker, and the expression starts at the marker.
                    if(text.IndexOf(Resources2.StringTable.Get(16130))
                        >-1) {
                        text=text.Replace(Resources2.StringTable.Get(16136),
                            Resources2.StringTable.Get(14234))
                            .Replace(Resources2.StringTable.Get(16144),
                            Resources2.StringTable.Get(14234))
                            .Replace(Resources2.StringTable.Get(16152),
                            Resources2.StringTable.Get(14228));
                        string variableName=text.Substring(0, text.IndexOf(Resources2.StringTable.Get(16130)));
                        string expression=text.Substring(text.IndexOf(Resources2.StringTable.Get(16130)));
                        if(expression.StartsWith(Resources2.StringTable.Get(14228))) {
                            expression=expression.Substring(1);
                        }

                        // The operator is picked by priority: 104 first, then 14464, then 14228.
                        // The string 14234 only counts when it is found at index 1 or later, so a
                        // leading one is read as a sign rather than as the operator.
                        if(expression.IndexOf(Resources2.StringTable.Get(104))>-1) {
                            operation=mathOperation.Division;
                            operatorText=Resources2.StringTable.Get(104);
                        } else if(expression.IndexOf(Resources2.StringTable.Get(14464))>-1) {
                            operation=mathOperation.Multiplication;
                            operatorText=Resources2.StringTable.Get(14464);
                        } else if(expression.IndexOf(Resources2.StringTable.Get(14228))>-1) {
                            operation=mathOperation.Addition;
                            operatorText=Resources2.StringTable.Get(14228);
                        } else if(expression.IndexOf(
                            Resources2.StringTable.Get(14234),1)>=1) {
                            operation=mathOperation.Substraction;
                            operatorText=Resources2.StringTable.Get(14234);
                        } else if(expression.IndexOf(Resources2.StringTable.Get(5188))>
                            -1) {
                            operation=mathOperation.NoOperation;
                            operatorText=Resources2.StringTable.Get(5188);
                        }
                        if(expression.IndexOf(operatorText)>-1) {
                            expression=expression.Replace(Resources2.StringTable.Get(16130),"");
                            double left;
                            int startIndex=0;
                            // A leading sign character is skipped when the split point is
                            // searched, so the left operand keeps its sign.
                            if(expression.StartsWith(Resources2.StringTable.Get(14234))) {
                                startIndex=1;
                            }
                            string leftText=expression.Substring(0,expression.IndexOf(operatorText,startIndex));
                            string rightText=expression.Substring(expression.IndexOf(operatorText,startIndex));
                            rightText=rightText.Replace(operatorText,"");
                            // An unknown variable reads as 0 on the left and 1 on the right. A
                            // literal that does not parse throws out of this method.
                            if(leftText.StartsWith(Resources2.StringTable.Get(16116))) {
                                if(variables.ContainsKey(leftText)) {
                                    left=(double)variables[leftText];
                                } else {
                                    left=0;
                                }
                            } else {
                                left=double.Parse(leftText,AppHelper.NumberFormat);
                            }

                            double right;
                            if(rightText.StartsWith(Resources2.StringTable.Get(16116))) {
                                if(variables.ContainsKey(rightText)) {
                                    right=(double)variables[rightText];
                                } else {
                                    right=1;
                                }
                            } else {
                                right=double.Parse(rightText,AppHelper.NumberFormat);
                            }
                            double result=double.NaN;
                            try {
                                // Only the four arithmetic cases run. NoOperation leaves the
                                // result NaN, so no variable is written. For example, left 3,
                                // right 4 and Multiplication store 12, rounded to 8 decimals and
                                // replacing any earlier value.
                                switch(operation) {
                                    case mathOperation.Division:
                                        result=left/right;
                                        break;
                                    case mathOperation.Multiplication:
                                        result=left*right;
                                        break;
                                    case mathOperation.Substraction:
                                        result=left-right;
                                        break;
                                    case mathOperation.Addition:
                                        result=left+right;
                                        break;
                                    case mathOperation.Expotention:
                                        result=Math.Pow(left,right);
                                        break;
                                }
                                if(!double.IsNaN(result)) {
                                    result= Math.Round(result,8);
                                    if(!variables.ContainsKey(variableName)) {
                                        variables.Add(variableName,result);
                                    } else {
                                        variables[variableName]=result;
                                    }
                                }
                            } catch(Exception ex) {
                                // A failure here is logged together with the document label, and
                                // processing then goes on with the next step.
                                Log.Append(Resources2.StringTable.Get(16160)+Document.Label+Resources2.StringTable.Get(16210)+ex);
                                Log.AppendLine();
                            }
                        }
                    }

                    // The keys are sorted and then reversed, so a key ending in 12 is replaced
                    // before the key ending in 1 and is not partly overwritten. Going through
                    // decimal keeps the text free of exponent notation, and values that decimal
                    // cannot hold throw and are logged.
                    var keys=new ArrayList(variables.Keys);
                    keys.Sort();
                    keys.Reverse();
                    foreach(var key in keys) {
                        try {
                            if(variables[key] is double) {
                                double value=(double)variables[key];
                                text= text.Replace(key.ToString(),
                                    ((decimal)value).ToString(AppHelper.NumberFormat));
                            }
                        } catch(Exception ex) {
                            Log.Append(Resources2.StringTable.Get(16218)+Document.Label+Resources2.StringTable.Get(16210)+ex);
                            Log.AppendLine();
                        }
					}

                    // Each comma field is cut at the assignment marker, and the fields are joined
                    // again with table string 13898.
                    string[] fields=text.Split(',');
                    string field="";
                    for(int i=0; i<fields.Length; i++) {
                        if(fields[i].IndexOf(Resources2.StringTable.Get(16130))>-1) {
                            fields[i]=
                                fields[i].Substring(0,fields[i].IndexOf(Resources2.StringTable.Get(16130)));
                        }
                    }
                    text="";
                    foreach(var part in fields) {
                        if (text.Length >0) {
                            text+=Resources2.StringTable.Get(13898);
                        }
                        text+=part;
                    }
                    // Each field has the same sign replacements and loses one leading 14228
                    // character. The stored field keeps that text, while the copy sent to the
                    // evaluator also has x or X turned into '*'.
                    for(int i=0; i<fields.Length; i++) {

                        field=fields[i];
                        field=field.Replace(Resources2.StringTable.Get(16136),
                            Resources2.StringTable.Get(14234))
                            .Replace(Resources2.StringTable.Get(16144),
                            Resources2.StringTable.Get(14234))
                            .Replace(Resources2.StringTable.Get(16152),
                            Resources2.StringTable.Get(14228))
                            .Replace(Resources2.StringTable.Get(16268),
                            Resources2.StringTable.Get(14228));
                        if(field.StartsWith(Resources2.StringTable.Get(14228))) {
                            field=field.Substring(1);
                        }
                        fields[i]=field;
                        field=field.Replace('x','*').Replace('X','*');
                        // Only fields holding an operator string are evaluated. On success the
                        // field becomes the decimal-formatted result; on failure it keeps the text
                        // stored just above.
                        if(field.Contains(Resources2.StringTable.Get(14240))
                            ||field.Contains(Resources2.StringTable.Get(104))
                            ||field.Contains(Resources2.StringTable.Get(14228))
                            ||field.Contains(Resources2.StringTable.Get(14234))) {
                            ExpressionEvaluator evaluator=new ExpressionEvaluator();
                            double evaluated;
                            if(evaluator.TryEvaluate(field,out evaluated)) {
                                fields[i]= ((decimal)evaluated).ToString(AppHelper.NumberFormat);
                            }
                        }
                    }
                    text="";
                    foreach(var part in fields) {
                        if(text.Length >0) {
                            text+=Resources2.StringTable.Get(13898);
                        }
                        text+=part;
                    }
                    // These prefix checks are independent ifs, not else-ifs, and each one drops a
                    // fixed prefix length of 2 or 3 characters. Two different prefixes both lead
                    // to AddLineSegment.
                    if(text.StartsWith(Resources2.StringTable.Get(16276))) {
                        string args=text.Substring(2);
                        ParseRotatedPad(args,ref builder);
                    }
                    if(text.StartsWith(Resources2.StringTable.Get(16284))) {
                        string args=text.Substring(2);
                        AddLineSegment(args,ref builder);
                    }
                    if(text.StartsWith(Resources2.StringTable.Get(16292))) {
                        string args=text.Substring(3);
                        AddLineSegment(args,ref builder);
                    }
                    if(text.StartsWith(Resources2.StringTable.Get(16302))) {
                        string args=text.Substring(3);
                        ParsePolygonPad(args,ref builder);
                    }
                    if(text.StartsWith(Resources2.StringTable.Get(16312))) {
                        string args=text.Substring(3);
                        AddSquareElement(args,ref builder);
                    }
                    // A sketch shape stays open across commands until a parse leaves it with
                    // exactly one contour. It is then filled unless that contour is hollow, the
                    // contour is marked solid, the contours are oriented and the reference is
                    // dropped, so the next such command starts a new shape.
                    if(text.StartsWith(Resources2.StringTable.Get(16322))) {
                        if(sketchShape==null) {
                            sketchShape=new SurfaceShape();
                            sketchShape.Layer=builder.Group;
                            builder.Group.Selectables.Add(sketchShape);
                        }
                        string args=text.Substring(2);
                        ParseSketchPath(args,ref sketchShape,builder.Group);
                        if(sketchShape.Contours.Count==1) {
                            sketchShape.IsFilled=
                                !((SegmentedCurve)sketchShape.Contours[0]).IsHollow;
                            ((SegmentedCurve)sketchShape.Contours[0]).IsHollow=false;
                            sketchShape.OrientContours();
                            sketchShape=null;
                        }
                    }
                    if(text.StartsWith(Resources2.StringTable.Get(16330))) {
                        string args=text.Substring(2);
                        ParsePadArray(args,ref builder);
                    }
                    // Regular polygons are collected with the same open-shape rule as the sketch
                    // shape above.
                    if(text.StartsWith(Resources2.StringTable.Get(16338))) {
                        if(polygonShape==null) {
                            polygonShape=new SurfaceShape();
                            polygonShape.Layer=builder.Group;
                            builder.Group.Selectables.Add(polygonShape);
                        }
                        string args=text.Substring(2);
                        ParseRegularPolygon(args,ref polygonShape,builder.Group);
                        if(polygonShape.Contours.Count==1) {
                            polygonShape.IsFilled=
                                !((SegmentedCurve)polygonShape.Contours[0]).IsHollow;
                            ((SegmentedCurve)polygonShape.Contours[0]).IsHollow=false;
                            polygonShape.OrientContours();
                            polygonShape=null;
                        }
                    }
                    if(text.StartsWith(Resources2.StringTable.Get(16346))) {
                        string args=text.Substring(2);
                        ParseApertureDefinition(args,ref builder);
                    }
                }
            }
            // Polygon groups are merged before the text symbol copies the group bounds.
            MergePolygonGroups(ref builder);
            TextSymbol symbol=new TextSymbol(name,number);
            symbol.Bounds=builder.Group.Bounds;
            Document.Group.Observer.Add(symbol);
            // A symbol that reports no positive diameter is sized from the larger side of its
            // bounds. For example, bounds 4 wide by 6 high give a size of 6.
            if(symbol.GetDiameter()<=0) {
                symbol.Size=Math.Max(symbol.Bounds.Height,
                    symbol.Bounds.Width);
            }
            // A macro with the same name replaces the builder stored earlier.
            if(!Document.Group.Properties.ContainsKey(name)) {
                Document.Group.Properties.Add(name,builder);
            } else {
                Document.Group.Properties[name]=builder;
            }
        }

        /// <summary>
        /// Looks up the command list for macroName and expands it. A missing or null entry returns
        /// without doing anything. Exceptions are discarded, so whatever was added before the throw
        /// stays, and the builder is not stored if the throw comes before that step.
        /// </summary>
        private void ProcessEntityGroup(string name,string macroName,int number,string parameters) {
            ArrayList commands=(ArrayList)MacroBlocks[macroName];
            if(commands==null) {
                return;
            }
            try {
                ProcessCommandList(commands,parameters,name,number);
            } catch(Exception ) {}
        }

        /// <summary>
        /// Counts characters up to and including the first non-digit that follows a run of digits.
        /// "ab12c3" gives 5, text with no non-digit after its digits gives its full length, and
        /// empty text gives 0.
        /// </summary>
        private int CountLeadingNumberChars(string text) {
            bool foundDigit=false;
            int count=0;
            foreach(char c in text) {
                count++;
                if(char.IsDigit(c)) {
                    foundDigit=true;
                    continue;
                } else {
                    if(foundDigit) {
                        break;
                    }
                }
            }
            return count;
        }
    }
}

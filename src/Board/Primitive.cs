using System.Drawing;
using System.Drawing.Drawing2D;
using App.Items;
using Canvas;
using Geometry;
using Geometry.Shapes;
using Geometry.Transforms;
using Geometry2;
using SymbolShapes;
using Viewport;

namespace Board
{
    /// <summary>
    /// One item of a layer: a track, an arc, a flash, a region or a region's contour. The base
    /// holds what every kind shares; each kind draws, tests and moves itself.
    /// </summary>
    public class Primitive
    {
        /// <summary>The group of the layer that holds this item.</summary>
        public ItemState Layer;

        public RectangleD Bounds = RectangleD.Empty;

        /// <summary>True for dark (adding) polarity, false for clear.</summary>
        public bool DarkPolarity = true;

        /// <summary>The aperture in the layer's table; -1 for none.</summary>
        public int ApertureIndex = -1;

        public CADClasses.Graphic_Type GraphicType;

        public bool IsSelected;

        /// <summary>Marked by the board's filter; see BoardCanvas.IsFiltered.</summary>
        public bool IsHighlighted;

        public Color Color = Color.Empty;

        public int AreaIndex = -1;

        public bool IsVisible = true;

        public int Id = -1;

        public bool IsClosed;

        public object Attributes;

        /// <summary>The D code or tool number the item was drawn with.</summary>
        public int ToolNumber = -1;

        /// <summary>For a track of a macro: the exposure, true when it adds.</summary>
        public bool IsFilled = true;

        public bool IsActive;

        public int Level;

        public int ListIndex = -1;

        public int SequenceNumber;

        public int GroupIndex = -1;

        /// <summary>The aperture of a track's start and end flash.</summary>
        public int StartSymbolId = -1;

        public int EndSymbolId = -1;

        /// <summary>Set on a region whose fill inverts the image polarity.</summary>
        public bool _surfaceFillapertureInv;

        public virtual void Update()
        {
        }

        public virtual GraphicsPath getGraphicPath()
        {
            return new GraphicsPath();
        }

        public virtual ShapePath getPolygon()
        {
            return new ShapePath();
        }

        public virtual RectangleD GetBounds()
        {
            return Bounds;
        }

        public virtual int getType()
        {
            return (int)GraphicType;
        }

        public virtual void Rotate(double angle)
        {
        }

        public virtual void MirrorX()
        {
        }

        public virtual void MirrorY()
        {
        }

        public virtual void SetOffset(double dx, double dy)
        {
        }

        public virtual void ScaleLocations(double sx, double sy)
        {
        }

        public virtual void DrawSelected(Graphics g, PixelCanvas canvas, Brush brush, SolidBrush fill, Pen pen, Color color, ViewTransform view, AffineTransform xf, bool outlineOnly)
        {
        }

        public virtual void Draw(Graphics g, PixelCanvas canvas, SolidBrush brush, Pen pen, Pen outlinePen, CADClasses.DrawModeEnum mode, ViewTransform view, AffineTransform xf)
        {
        }

        public virtual void DrawInfo(Graphics g, SolidBrush brush, Pen pen, ViewTransform view, bool force)
        {
        }

        public virtual bool PointInObject(MilPoint p)
        {
            return GetBounds().Contains(p);
        }

        public virtual string ToShortString()
        {
            return ToString();
        }

        internal virtual Primitive Clone()
        {
            return (Primitive)MemberwiseClone();
        }

        /// <summary>
        /// Adds the item to the board's selection, which raises its change event when fireEvent is
        /// set. An item of no loaded layer only has its flag set.
        /// </summary>
        public void Select(bool fireEvent)
        {
            App.Selection.SelectionManager selection = BoardSelection();
            if (selection != null)
            {
                selection.Select(this, fireEvent);
            }
            else
            {
                IsSelected = true;
            }
        }

        public void Deselect(bool fireEvent)
        {
            App.Selection.SelectionManager selection = BoardSelection();
            if (selection != null)
            {
                selection.Deselect(this, fireEvent);
            }
            else
            {
                IsSelected = false;
            }
        }

        /// <summary>The selection of the board that shows this item's layer, if there is one.</summary>
        private App.Selection.SelectionManager BoardSelection()
        {
            if (Layer == null || Layer.Owner == null || Layer.Owner.Document == null || Layer.Owner.Document.Host == null)
            {
                return null;
            }
            return Layer.Owner.Document.Host.Selection;
        }

        public bool IntersectsWith(RectangleD rect)
        {
            return GetBounds().IntersectsWith(rect);
        }

        public Color GetColor(CADClasses.DrawModeEnum mode)
        {
            return Color;
        }

        public void SetColor(Color color)
        {
            Color = color;
        }

        /// <summary>The turn of a flash's orientation code 0 to 7, in degrees.</summary>
        public static float OrientationAngle(int orientation)
        {
            return (float)SymbolBase.GetRotationAngle(orientation);
        }

        public static bool IsOrientationMirrored(int orientation)
        {
            return SymbolBase.IsMirrored(orientation);
        }

        /// <summary>The polarity and D code as the info texts show them.</summary>
        public string GetDescription()
        {
            return (DarkPolarity ? "dark" : "clear") + (ApertureIndex >= 0 ? " D" + ApertureIndex : "");
        }

        public static MilPoint MidPoint(MilPoint a, MilPoint b)
        {
            return Equality.GeometryMath.MidPoint(a, b);
        }
    }
}

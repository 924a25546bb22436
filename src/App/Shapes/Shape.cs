using System;
using System.Collections;
using System.Drawing;
using App.Items;
using Board;
using Canvas;
using DrawingLayers;
using Geometry;
using Geometry.Transforms;
using Geometry2;
using Viewport;

namespace App.Shapes
{
    /// <summary>
    /// One loaded layer: the file's primitives in its Group, drawn in the layer's colour.
    /// </summary>
    public class Shape
    {
        public ItemState Group;

        /// <summary>The layer's name, kept in its group where the items read it.</summary>
        public string Label
        {
            get { return Group.Label; }
            set { Group.Label = value; }
        }

        public DrawingDocument Document;

        /// <summary>The kind of layer, as the layer report shows it.</summary>
        public string Description = "";

        /// <summary>The format the layer's file was read with; null when it was not read from a file.</summary>
        public CamFormats.FormatSettings Context;

        /// <summary>False while an image polarity or a layer step hides the layer's fill.</summary>
        public bool IsMasked;

        private Color color = Color.Empty;

        public Shape(string name, DrawingDocument document, string path, TimeSpan? fileTime)
        {
            Document = document;
            Group = new ItemState();
            Group.Owner = this;
            Group.Label = name;
        }

        public Color GetColor()
        {
            return color;
        }

        public void SetColor(Color value)
        {
            color = value;
        }

        public virtual RectangleD GetBounds()
        {
            return Group.Bounds;
        }

        /// <summary>Sets the group's bounds to cover every primitive in it.</summary>
        public void UpdateGroupBounds()
        {
            RectangleD bounds = RectangleD.Empty;
            foreach (Primitive primitive in Group.Selectables)
            {
                bounds = Equality.GeometryMath.CombineBounds(bounds, primitive.GetBounds());
            }
            Group.SetBounds(bounds);
        }

        /// <summary>
        /// The layer drawn on a canvas of the view's size, in the layer's colour, on the key colour
        /// that PixelFilters.MergeWithKeyColor leaves out.
        /// </summary>
        public virtual PixelCanvas Draw(ViewTransform view, RectangleD clip)
        {
            PixelCanvas canvas = new PixelCanvas(view.ViewWidth, view.ViewHeight);
            Graphics graphics = canvas.GetGraphics();
            graphics.Clear(Utilities.AppHelper.TextColor);
            graphics.TranslateTransform((float)view.Offset.X, (float)view.Offset.Y);
            graphics.ScaleTransform((float)view.Scale, -(float)view.Scale);
            AffineTransform transform = new AffineTransform();
            transform.Offset(view.Offset.X, view.ViewHeight - view.Offset.Y, false);
            transform.Scale(view.Scale, view.Scale, true);
            Color layerColor = color == Color.Empty ? Color.White : color;
            using (SolidBrush brush = new SolidBrush(layerColor))
            using (SolidBrush clearBrush = new SolidBrush(Utilities.AppHelper.TextColor))
            using (Pen pen = new Pen(layerColor))
            using (Pen outlinePen = new Pen(Utilities.AppHelper.TextColor))
            {
                foreach (Primitive primitive in Group.Selectables)
                {
                    if (primitive.IsVisible && primitive.GetBounds().IntersectsWith(clip))
                    {
                        primitive.Draw(graphics, canvas, primitive.DarkPolarity ? brush : clearBrush, pen, outlinePen, view.DrawMode, view, transform);
                    }
                }
            }
            graphics.ResetTransform();
            return canvas;
        }

        /// <summary>The smallest primitive under the point, or null.</summary>
        public Primitive HitTest(MilPoint point, bool includeAll)
        {
            Primitive best = null;
            foreach (Primitive primitive in HitTestAll(point, includeAll))
            {
                if (best == null || primitive.GetBounds().Area() < best.GetBounds().Area())
                {
                    best = primitive;
                }
            }
            return best;
        }

        /// <summary>Every primitive under the point; without includeAll, clear ones are left out.</summary>
        public ArrayList HitTestAll(MilPoint point, bool includeAll)
        {
            ArrayList hits = new ArrayList();
            foreach (Primitive primitive in Group.Selectables)
            {
                if ((includeAll || primitive.DarkPolarity) && primitive.GetBounds().Contains(point) && primitive.PointInObject(point))
                {
                    hits.Add(primitive);
                }
            }
            return hits;
        }

        /// <summary>Selects the primitive under the point; true when there was one.</summary>
        public bool SelectAtPoint(MilPoint point, bool includeAll)
        {
            Primitive hit = HitTest(point, includeAll);
            if (hit != null)
            {
                hit.Select(true);
            }
            return hit != null;
        }

        /// <summary>Selects every primitive whose bounds lie inside the rectangle.</summary>
        public void SelectInPolygon(RectangleD area, bool fireEvent)
        {
            foreach (Primitive primitive in Group.Selectables)
            {
                if (area.Contains(primitive.GetBounds()))
                {
                    primitive.Select(fireEvent);
                }
            }
        }
    }
}

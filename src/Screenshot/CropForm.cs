/*
 * Shows a captured image full-size in a borderless modal window and lets the user drag out a
 * rectangle with the left button, drawn as a crawling dashed outline, then keeps only that region.
 * The constructor blocks in ShowDialog until the form closes, so when it returns CapturedImage
 * holds either the cropped bitmap or the uncropped copy. Mouse down starts a new SelectionTracker,
 * and mouse move updates its end and recomputes the dash period. A 50 ms timer shifts the dash
 * offset, and OnPaint reads both values to draw. Mouse up crops and closes.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Screenshot {
    public class CropForm : Form {
        private Timer animationTimer;
        /// <summary>
        /// Length in pixels of one dash plus its gap. It stays zero until the first drag move,
        /// which keeps the timer and the outline idle.
        /// </summary>
        private int dashLength;
        /// <summary>
        /// Shift of the dash pattern along the outline, cycling from 0 through dashLength.
        /// </summary>
        private int dashOffset;
        private Bitmap image;
        private Rectangle selectionRectangle;
        private Pen selectionPen;
        private RegionSelection.SelectionTracker tracker;

        public CropForm(Bitmap source) {
            selectionRectangle = Rectangle.Empty;
            tracker = new RegionSelection.SelectionTracker();
            selectionPen = new Pen(Brushes.Goldenrod, 1f);
            // Works on a copy, so the form can replace its own bitmap without touching the
            // caller's.
            image = (Bitmap)source.Clone(new RectangleF(0, 0, source.Width, source.Height), source.PixelFormat);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            base.Size = image.Size;
            base.FormBorderStyle = FormBorderStyle.None;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            this.Cursor = Cursors.Cross;
            this.BackgroundImage = image;
            base.Load += new System.EventHandler(OnFormLoad);
            animationTimer = new Timer();
            animationTimer.Interval = 50;
            animationTimer.Tick += new System.EventHandler(OnAnimationTick);
            animationTimer.Start();
            this.ShowDialog();
        }

        private void OnAnimationTick(object sender, EventArgs e) {
            if (dashLength > 0) {
                // Moves the pattern one pixel per tick and wraps once it passes the period, so the
                // dashes seem to crawl around the outline.
                dashOffset++;
                if (dashOffset > dashLength) {
                    dashOffset = 0;
                }
                base.Invalidate();
            }
        }

        /// <summary>
        /// CapturedImage hands out this same bitmap object, so it is disposed along with the form.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && image != null) {
                image.Dispose();
            }
            base.Dispose(disposing);
        }

        public Bitmap CapturedImage() {
            return image;
        }

        private void OnFormLoad(object sender, EventArgs e) {
            int left = System.Windows.Forms.SystemInformation.VirtualScreen.Left;
            int top = System.Windows.Forms.SystemInformation.VirtualScreen.Top;
            // Places the borderless form at the virtual screen's origin so each image pixel covers
            // the screen pixel it was captured from, and mouse coordinates equal image
            // coordinates.
            this.Location = new Point(left, top);
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            // A selection narrower or shorter than one period gets a static outline drawn with the
            // pen's own dash style, which is then reset to solid for later calls.
            if (tracker.CurrentRectangle().Width < dashLength || tracker.CurrentRectangle().Height < dashLength) {
                selectionPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                e.Graphics.DrawRectangle(selectionPen, tracker.CurrentRectangle());
                selectionPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
            } else if (tracker.CurrentRectangle() != Rectangle.Empty && dashLength > 0) {
                // Otherwise the outline is walked clockwise: top edge left to right, right edge
                // downward, bottom edge right to left, left edge upward. Each period draws a dash
                // of dashLength / 2 pixels and then a gap, and the phase carries across every
                // corner.
                int overflow = 0;
                int lastEnd = 0;
                int x = 0;
                int y = tracker.CurrentRectangle().Top;
                // A dash that began before the top-left corner would still show here, so its tail
                // is drawn first.
                if (dashOffset > dashLength / 2) {
                    e.Graphics.DrawLine(selectionPen, new Point(tracker.CurrentRectangle().Left, y), new Point(tracker.CurrentRectangle().Left + dashOffset - dashLength / 2, y));
                }
                // Example: width 100, dashLength 10 and dashOffset 3 draw dashes from 3 to 8, 13
                // to 18 and so on up to 93 to 98, leaving lastEnd at 98.
                for (x = dashOffset; x < tracker.CurrentRectangle().Width; x += dashLength) {
                    int segmentEnd = x + dashLength / 2;
                    if (segmentEnd > tracker.CurrentRectangle().Width) {
                        overflow = segmentEnd - tracker.CurrentRectangle().Width;
                        segmentEnd = tracker.CurrentRectangle().Width;
                    }
                    e.Graphics.DrawLine(selectionPen, new Point(tracker.CurrentRectangle().Left + x, y), new Point(tracker.CurrentRectangle().Left + segmentEnd, y));
                    lastEnd = segmentEnd;
                }
                x = tracker.CurrentRectangle().Right;
                // A dash cut off at the corner continues for overflow pixels down the next edge,
                // and the following dash starts a full gap after it.
                if (overflow > 0) {
                    e.Graphics.DrawLine(selectionPen, new Point(x, tracker.CurrentRectangle().Top), new Point(x, tracker.CurrentRectangle().Top + overflow));
                    overflow += dashLength / 2;
                } else {
                    // Otherwise the gap begun on the previous edge is finished here: in the
                    // example the remaining 2 pixels leave 5 - 2 = 3, so the right edge's first
                    // dash starts 3 pixels down.
                    overflow = dashLength / 2 - (tracker.CurrentRectangle().Width - lastEnd);
                }
                for (y = overflow; y < tracker.CurrentRectangle().Height; y += dashLength) {
                    int segmentEnd = y + dashLength / 2;
                    if (segmentEnd > tracker.CurrentRectangle().Height) {
                        overflow = segmentEnd - tracker.CurrentRectangle().Height;
                        segmentEnd = tracker.CurrentRectangle().Height;
                    } else {
                        overflow = 0;
                    }
                    e.Graphics.DrawLine(selectionPen, new Point(x, tracker.CurrentRectangle().Top + y), new Point(x, tracker.CurrentRectangle().Top + segmentEnd));
                    lastEnd = segmentEnd;
                }
                y = tracker.CurrentRectangle().Bottom;
                if (overflow > 0) {
                    e.Graphics.DrawLine(selectionPen, new Point(tracker.CurrentRectangle().Right, y), new Point(tracker.CurrentRectangle().Right - overflow, y));
                    overflow += dashLength / 2;
                } else {
                    overflow = dashLength / 2 - (tracker.CurrentRectangle().Height - lastEnd);
                }
                // On the bottom edge x and segmentEnd are distances leftward from Right.
                for (x = overflow; x < tracker.CurrentRectangle().Width; x += dashLength) {
                    int segmentEnd = x + dashLength / 2;
                    if (segmentEnd > tracker.CurrentRectangle().Width) {
                        overflow = segmentEnd - tracker.CurrentRectangle().Width;
                        segmentEnd = tracker.CurrentRectangle().Width;
                    } else {
                        overflow = 0;
                    }
                    e.Graphics.DrawLine(selectionPen, new Point(tracker.CurrentRectangle().Right - x, y), new Point(tracker.CurrentRectangle().Right - segmentEnd, y));
                    lastEnd = segmentEnd;
                }
                x = tracker.CurrentRectangle().Left;
                if (overflow > 0) {
                    e.Graphics.DrawLine(selectionPen, new Point(x, tracker.CurrentRectangle().Bottom), new Point(x, tracker.CurrentRectangle().Bottom - overflow));
                    overflow += dashLength / 2;
                } else {
                    overflow = dashLength / 2 - (tracker.CurrentRectangle().Width - lastEnd);
                }
                // The same scheme runs up the left edge, with y measured upward from Bottom.
                for (y = overflow; y < tracker.CurrentRectangle().Height; y += dashLength) {
                    int segmentEnd = y + dashLength / 2;
                    if (segmentEnd > tracker.CurrentRectangle().Height) {
                        overflow = segmentEnd - tracker.CurrentRectangle().Height;
                        segmentEnd = tracker.CurrentRectangle().Height;
                    }
                    e.Graphics.DrawLine(selectionPen, new Point(x, tracker.CurrentRectangle().Bottom - y), new Point(x, tracker.CurrentRectangle().Bottom - segmentEnd));
                    lastEnd = segmentEnd;
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e) {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left) {
                return;
            }
            // A new press starts a fresh selection at the pointer. The end point starts at the
            // same point until the mouse moves.
            tracker = new RegionSelection.SelectionTracker(e.X, e.Y);
            tracker.SetEndX(e.X);
            tracker.SetEndY(e.Y);
        }

        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            // A selection that is zero on either axis, such as a click without a drag, leaves the
            // image uncropped. Either way the form closes, which ends ShowDialog.
            if (tracker.CurrentRectangle().Width != 0 && tracker.CurrentRectangle().Height != 0) {
                base.Invalidate();
                // Client coordinates match image pixels because the form is image-sized and sits
                // at the virtual-screen origin.
                image = image.Clone(tracker.CurrentRectangle(), image.PixelFormat);
            }
            this.Close();
        }

        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            // Only a held left button extends the selection; plain hovering changes nothing.
            if (e.Button != MouseButtons.Left) {
                return;
            }
            tracker.SetEndX(e.X);
            tracker.SetEndY(e.Y);
            if (tracker.CurrentRectangle() != Rectangle.Empty) {
                // Brings the period to between 10 and 19 pixels for any perimeter of 10 or more. A
                // 100 by 50 selection has perimeter 300, 300 / 10 = 30, and 300 / 30 = 10. A
                // perimeter below 10 is kept whole as the period, which avoids dividing by zero.
                dashLength = 2 * tracker.CurrentRectangle().Width + 2 * tracker.CurrentRectangle().Height;
                if (dashLength / 10 > 0) {
                    dashLength /= dashLength / 10;
                }
            }
            base.Invalidate();
        }
    }
}

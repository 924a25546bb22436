/*
 * Turns the two corners of a drag into a rectangle whose Location is its top-left corner and whose
 * Size is never negative. The start is fixed when the object is built, and SetEndX and SetEndY set
 * the end one axis at a time. CurrentRectangle recomputes the corners from both points on every
 * call, so the setters and the getter can be called in any order.
 */
using System.Drawing;

namespace RegionSelection {
    public class SelectionTracker {
        /// <summary>
        /// The anchor of the drag; only a constructor sets it.
        /// </summary>
        private Point startPoint;
        private Point endPoint;
        /// <summary>
        /// Derived corners and size, overwritten by Normalize each time CurrentRectangle runs.
        /// </summary>
        private Point topLeft;
        private Point bottomRight;
        private Size selectionSize;
        private Rectangle rectangle;

        /// <summary>
        /// The end point stays at (0, 0) until the setters run, so with start (50, 40) a rectangle
        /// read before then spans from (0, 0) with size 50 by 40.
        /// </summary>
        public SelectionTracker(int x, int y) {
            startPoint = Point.Empty;
            endPoint = Point.Empty;
            topLeft = Point.Empty;
            bottomRight = Point.Empty;
            selectionSize = Size.Empty;
            startPoint.X = x;
            startPoint.Y = y;
            topLeft.X = x;
            topLeft.Y = y;
            rectangle = Rectangle.Empty;
        }

        public SelectionTracker() {
            startPoint = Point.Empty;
            endPoint = Point.Empty;
            topLeft = Point.Empty;
            bottomRight = Point.Empty;
            selectionSize = Size.Empty;
            startPoint.X = 0;
            startPoint.Y = 0;
            topLeft.X = 0;
            topLeft.Y = 0;
            rectangle = Rectangle.Empty;
        }

        public void SetEndX(int x) {
            endPoint.X = x;
        }

        public void SetEndY(int y) {
            endPoint.Y = y;
        }

        /// <summary>
        /// The four branches of Normalize cover every combination of the two axes, so exactly one
        /// runs and Width and Height are never negative.
        /// </summary>
        public Rectangle CurrentRectangle() {
            Normalize();
            rectangle.Location = topLeft;
            rectangle.Size = selectionSize;
            return rectangle;
        }

        /// <summary>
        /// Picks the corner that is top-left for each of the four drag directions. If the end
        /// matches the start on an axis, the size on that axis is zero.
        /// </summary>
        private void Normalize() {
            if (endPoint.X >= startPoint.X && endPoint.Y >= startPoint.Y) {
                topLeft = startPoint;
                bottomRight = endPoint;
                selectionSize = new Size(bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
            } else if (endPoint.X < startPoint.X && endPoint.Y < startPoint.Y) {
                bottomRight = startPoint;
                topLeft = endPoint;
                selectionSize = new Size(bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
            } else if (endPoint.X < startPoint.X && endPoint.Y >= startPoint.Y) {
                // Dragging left and down: for start (50, 40) and end (20, 70), the top-left
                // becomes (20, 40), the bottom-right (50, 70) and the size 30 by 30.
                topLeft.X = endPoint.X;
                topLeft.Y = startPoint.Y;
                bottomRight.X = startPoint.X;
                bottomRight.Y = endPoint.Y;
                selectionSize = new Size(bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
            } else if (endPoint.X >= startPoint.X && endPoint.Y < startPoint.Y) {
                topLeft.X = startPoint.X;
                topLeft.Y = endPoint.Y;
                bottomRight.X = endPoint.X;
                bottomRight.Y = startPoint.Y;
                selectionSize = new Size(bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y);
            }

        }
    }
}

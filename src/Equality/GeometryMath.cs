using Geometry;

namespace Equality
{
    /// <summary>
    /// Shared geometry helpers.
    /// </summary>
    public static class GeometryMath
    {
        /// <summary>
        /// The rectangle spanned by the given extents, maxima first.
        /// </summary>
        public static RectangleD BoundsFromExtents(double maxX, double maxY, double minX, double minY)
        {
            return new RectangleD(minX, minY, maxX - minX, maxY - minY);
        }
    }
}

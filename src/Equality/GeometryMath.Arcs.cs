using System;

namespace Equality
{
    public static partial class GeometryMath
    {
        /// <summary>True when the arc passes the angle, going from its start angle by its sweep.</summary>
        public static bool IsAngleInArc(CadArcShapes.ArcShape arc, int angle)
        {
            double along = arc.SweepAngle >= 0.0 ? angle - arc.StartAngle : arc.StartAngle - angle;
            along = ((along % 360.0) + 360.0) % 360.0;
            return along <= Math.Abs(arc.SweepAngle);
        }
    }
}

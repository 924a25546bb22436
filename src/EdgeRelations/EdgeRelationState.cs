/*
 * Holds a segment's relation to an outline and whether its start and end points are interior.
 * Reset returns the state to NotIncluded with both flags false.
 */
using System.Drawing.Drawing2D;
using System.Diagnostics;

namespace EdgeRelations
{
    [DebuggerDisplay("{Relation} - {IsStartInterior}/{IsEndInterior}")]
    public class EdgeRelationState
    {
        public Polygon.EdgeOutlineRelation Relation;

        public bool IsStartInterior;

        public bool IsEndInterior;

        public void Reset()
        {
            this.IsStartInterior = false;
            this.IsEndInterior = false;
            this.Relation = Polygon.EdgeOutlineRelation.NotIncluded;
        }
    }
}

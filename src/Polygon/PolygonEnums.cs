/*
 * Enumerations for how two shapes relate, how an edge sits in an outline, and whether an edge is a
 * line or an arc.
 */
namespace Polygon
{
    public enum ERelation
    {
        IsNotRelated,
        IsEqual,
        IsIntersecting,
        IsContained,
        IsContaining,
        IsColiniar,
        IsTangent,
        IsInterior
    }

    public enum EdgeOutlineRelation
    {
        NotIncluded,
        Included,
        ReverseIncluded,
    };

    public enum EdgeType
    {
        Line = 0,
        /// <summary>
        /// Arc is the value 0x1 and Line is zero.
        /// </summary>
        Arc = 0x1,
    };
}

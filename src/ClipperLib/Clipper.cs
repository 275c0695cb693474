/*
 * Internal enums for an edge's side and its horizontal direction.
 */
namespace ClipperLib
{
    //used internally ...
    internal enum EdgeSide { esLeft, esRight };
    internal enum Direction { dRightToLeft, dLeftToRight };
}

/*
 * Public clipping options: fill rule, boolean operation, offset join style and path end type.
 */
namespace ClipperLib
{
  public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative }
  public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
  public enum JoinType { jtSquare, jtRound, jtMiter };
  public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound };
}

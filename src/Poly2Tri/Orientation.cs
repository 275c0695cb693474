/*
 * Orientation result: clockwise, counterclockwise, or collinear with no turn.
 */
namespace Poly2Tri
{
    public enum Orientation
    {
        CW,
        CCW,
        Collinear
    }
}

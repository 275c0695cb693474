/*
 * Marks an input path as a subject or a clip polygon.
 */
namespace ClipperLib
{
    public enum PolyType { ptSubject, ptClip }
}

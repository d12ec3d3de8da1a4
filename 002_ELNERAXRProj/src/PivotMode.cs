/*
 * Where a pivot is placed: on a vertex, an edge or a triangle, or set manually.
 */
namespace ELNERA.XRProj
{
    public enum PivotMode { VERTEX, EDGE, TRIANGLE, MANUAL }
}

/*
 * Triangulation settings: DTSweep is the only algorithm, with three input modes.
 */
namespace Poly2Tri
{
	public enum TriangulationAlgorithm
	{
		DTSweep
	}

	public enum TriangulationMode
	{
		Unconstrained,
		Constrained,
		Polygon
	}
}

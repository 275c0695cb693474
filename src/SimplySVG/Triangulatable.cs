using System.Collections.Generic;
using UnityEngine;

namespace SimplySVG
{	
	/// <summary>
	/// An SVG element that can be converted to triangles (to be used with Unity meshes)
	/// </summary>
	public interface Triangulatable
	{
		/// <summary>
		/// Triangle entries are indices into meshVertices, and Unity meshes need one color per
		/// vertex.
		/// </summary>
		bool Triangulate(CascadeContext parentCascadeContext, ImportSettings options, ref List<Vector3> meshVertices, ref List<int> meshTriangles, ref List<Color> meshVertexColors);
	}
}

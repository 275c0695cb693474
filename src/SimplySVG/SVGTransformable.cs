using UnityEngine;

namespace SimplySVG
{	
	/// <summary>
	/// An SVG element that can be transformed.
	/// </summary>
	public interface SVGTransformable
	{
		TransformAttributes GetLocalTransformation();
		/// <summary>
		/// The attribute arrives as a raw name and value string, and parsing is left to the
		/// implementer.
		/// </summary>
		bool AddTransformAttribute(string attributeName, string attributeValue);
	}
}

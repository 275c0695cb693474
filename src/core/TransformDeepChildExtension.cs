/*
 * Extension that finds a descendant Transform by name at any depth.
 */
using UnityEngine;

namespace core
{
    // recursively search for child with specific name

    public static class TransformDeepChildExtension
    {
        /// <summary>
        /// Direct children are checked first, then the search goes depth-first. If child B has a
        /// grandchild named "X" and sibling C is also named "X", C is returned.
        /// </summary>
        public static Transform FindDeepChild(this Transform aParent, string aName)
        {
            var result = aParent.Find(aName);

            if (result != null)
                return result;

            foreach (Transform child in aParent)
            {
                result = child.FindDeepChild(aName);

                if (result != null)
                    return result;
            }

            return null;
        }
    }
}

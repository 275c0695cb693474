/*
 * Extensions for clearing a Transform's children and for collecting enemy sprite objects. Unity's
 * Object.Destroy takes effect at the end of the frame, so children stay in the hierarchy during
 * the loops and indices remain valid. The same children are still returned by GetChild until then.
 */
using System.Collections.Generic;
using Enemies;
using UnityEngine;

namespace core.utilities
{
    public static class TransformUtilities
    {
        public static void DestroyAllChildren(this Transform parent)
        {
            if (parent.childCount <= 0) return;
            
            // childCount does not shrink inside this loop, because destruction is deferred, so
            // every child is visited once.
            for (var i = 0; i <= parent.childCount - 1; i++)
            {
                Object.Destroy(parent.GetChild(i).gameObject);
            }
        }
        
        /// <summary>
        /// Matching is a case-sensitive substring test on each direct child's name, e.g. "Enemy"
        /// matches "Enemy(Clone)".
        /// </summary>
        public static void DestroyChildrenCondition(Transform parent, string nameToDestroy)
        {
            for (var i = 0; i <= parent.childCount - 1; i++)
            {
                if (parent.GetChild(i).name.Contains(nameToDestroy))
                {
                    Object.Destroy(parent.GetChild(i).gameObject);
                }
            }
        }
        
        /// <summary>
        /// Requires at least one child; with none, GetChild(-1) throws.
        /// </summary>
        public static void DestroyLastChild(this Transform parent)
        {
            Object.Destroy(parent.GetChild(parent.childCount - 1).gameObject);
        }

        public static List<GameObject> GetEnemiesSprites(Transform parent)
        {
            var spritesList = new List<GameObject>();

            // Returns null for a parent with no children, but an empty list if children exist and
            // none qualify.
            if (parent.childCount <= 0) return null;
            
            for (var i = 0; i <= parent.childCount - 1; i++)
            {
                var childrenObject = parent.GetChild(i).gameObject;
                // Children named with "Container" contribute their own children, excluding those
                // tagged "body"; every other child is added directly.
                if (childrenObject.name.Contains("Container"))
                {
                    for (var j = 0; j < childrenObject.transform.childCount - 1; j++)
                    {
                        // Each inspected container child must carry EnemyBehavior, or GetComponent
                        // returns null and reading EnemyBTag throws.
                        if (childrenObject.transform.GetChild(j).GetComponent<EnemyBehavior>().EnemyBTag != "body")
                        {
                            spritesList.Add(childrenObject.transform.GetChild(j).gameObject);
                        }
                    }
                }
                else
                {
                    spritesList.Add(childrenObject);
                }
            }

            return spritesList;
        }
    }
}

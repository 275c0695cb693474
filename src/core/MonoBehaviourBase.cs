/*
 * Base MonoBehaviour with component and hierarchy helpers. They get or add a component on this or
 * another object, add a component by type name, check descendants for a component, and walk up the
 * parents by tag or by name. The helpers keep no state and do not call each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using core.utilities;
using Debug = UnityEngine.Debug;

namespace core
{
    public class MonoBehaviourBase : MonoBehaviour
    {
        /// <summary>
        /// Returns the component already on this object when IsNull reports one, so repeated calls
        /// never stack a second copy.
        /// </summary>
        protected T AddComponent<T>() where T : Component
        {
            T aComponent = gameObject.GetComponent<T>();

            if (aComponent.IsNull())
            {
                aComponent = gameObject.AddComponent<T>();
            }

            return aComponent;
        }

        protected Component AddComponent(GameObject gameObj, string componentName)
        {
            // Type.GetType needs the namespace-qualified name, and an assembly-qualified one for
            // types outside the calling assembly and mscorlib.
            return gameObj.AddComponent(Type.GetType(componentName));
        }

        protected static bool HasComponent<T>(GameObject go) where T : Component
        {
            // Covers this object and its active descendants only, because GetComponentsInChildren
            // skips inactive ones by default.
            return go.GetComponentsInChildren<T>().FirstOrDefault() != null;
        }

        protected static T AddOrGetComponent<T>(GameObject gameObj) where T : Component
        {
            T aComponent = gameObj.GetComponent<T>();

            if (aComponent.IsNull())
            {
                aComponent = gameObj.AddComponent<T>();
            }

            return aComponent;
        }

        protected static List<T> GetComponentFromChildren<T>(Transform tr) where T : Component
        {
            return tr.GetComponentsInChildren<T>().ToList();
        }

        protected static GameObject FindParentWithTag(GameObject childObject, string tag)
        {
            Transform t = childObject.transform;


            // The search starts at the parent, so the object itself never matches. It returns the
            // nearest tagged ancestor, or null once it passes the root.
            while (t.parent != null)
            {
                if (t.parent.CompareTag(tag))
                {
                    return t.parent.gameObject;
                }

                t = t.parent.transform;
            }

            return null;
        }

        protected static GameObject FindParentByName(GameObject childObject, string nameToSearch)
        {
            Transform t = childObject.transform;

            while (t.parent != null)
            {
                var parentGameObject = t.parent.gameObject;

                // Exact, case-sensitive name match. The nearest ancestor wins and the object
                // itself is skipped.
                if (parentGameObject.name == nameToSearch)
                {
                    return parentGameObject;
                }

                t = t.parent.transform;
            }

            return null;
        }

        protected void ReviewException(Exception e)
        {
        }
    }
}

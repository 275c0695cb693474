/*
 * Marks its GameObject in Awake so it survives scene loads.
 */
using UnityEngine;

namespace core.utilities
{
    public class DontDestroyObject : MonoBehaviour
    {
        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }
    }
}

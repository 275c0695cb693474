/*
 * Forces a full managed garbage collection and blocks until pending finalizers run, and separately
 * starts Unity's unload of unreferenced assets, returning its AsyncOperation to await.
 */
using System;
using UnityEngine;

namespace core.utilities
{
    public static class GarbageManager
    {
        public static void Collect()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public static AsyncOperation UnloadAssets()
        {
            return Resources.UnloadUnusedAssets();
        }
    }
}

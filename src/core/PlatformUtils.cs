/*
 * Platform queries and first-run checks, plus creating the persistent data folder when it is
 * missing.
 */
using Plugins.core;
using UnityEngine;
using System.IO;

namespace core
{
    public static class PlatformUtils
    {
        static RuntimePlatform Platform
        {
            get
            {
                // Fixed to Android whatever the device, so IsTouchInterface always returns true.
                return RuntimePlatform.Android;
            }
        }

        public static bool IsTouchInterface
        {
            get
            {
                return Platform == RuntimePlatform.Android || Platform == RuntimePlatform.IPhonePlayer;
            }
        }

        public static void CheckExistingPlayerDirectory()
        {
            var path = PlatformPath.GetPersistentPath();

            // Directory.CreateDirectory also creates any missing parent folders of the path.
            if(!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        public static bool IsFirstTimeInit()
        {
            // Only the key's presence counts, not its value; this method never writes the key.
            if (PlayerPrefs.HasKey("NotFirstTime"))
            {
                return false;
            }
            else
            {
                return true;
            }
         
        }
    }
}

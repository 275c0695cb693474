using UnityEngine;

namespace Plugins.core
{
    /// <summary>
    /// Where the game keeps its files on the device: settings.json, the language files, the
    /// tracks data and the save files.
    /// </summary>
    public static class PlatformPath
    {
        /// <summary>
        /// The writable data folder of the device.
        /// </summary>
        public static string GetPersistentPath()
        {
            return Application.persistentDataPath;
        }
    }
}

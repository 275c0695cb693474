/*
 * Thin wrappers over PlayerPrefs, each bound to one fixed key string. Getters fall back to the
 * PlayerPrefs default, so an unsaved key reads as 0; for example, a first run sees a device delay
 * of 0 and a synching setting of 0.
 */
using UnityEngine;

namespace core.configs
{
    public static class Settings
    {
        //Function that update the players preferences
        public static void SavePlayersInit(string value)
        {
            // No getter here reads NotFirstTime back.
            PlayerPrefs.SetString("NotFirstTime", value);
        }

        public static float GetPlayersDelay()
        {
            return PlayerPrefs.GetFloat("DeviceDelay");
        }

        public static void SaveDeviceDelay(float delay)
        {
            PlayerPrefs.SetFloat("DeviceDelay", delay);
        }

        public static int GetSynchingSetting()
        {
            return PlayerPrefs.GetInt("SettingSynch");
        }

        public static void SaveSynchingSetting(int setting)
        {
            PlayerPrefs.SetInt("SettingSynch", setting);
        }
        
        public static int GetPlayHeadphoneNotice()
        {
            return PlayerPrefs.GetInt("PlayHeadphoneNotice");
        }
        
        public static void SavePlayHeadphoneNotice(int play)
        {
            PlayerPrefs.SetInt("PlayHeadphoneNotice", play);
        }
        
        //Framerate
        public static void SetFramerate()
        {
            // Only a request for 90 frames per second; it applies once this method runs.
            Application.targetFrameRate = 90;
        }
    }
}

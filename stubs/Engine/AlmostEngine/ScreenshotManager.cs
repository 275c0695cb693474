// Stand-in for Ultimate Screenshot Creator (AlmostEngine.Screenshot): a capture writes a blank PNG of the screen's size for
// each active resolution under the configured file name in the data folder, and the resolution keeps the file's full path.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AlmostEngine.Screenshot
{
    public class ScreenshotResolution
    {
        public bool m_Active = true;
        public string m_FileName;  // full path of the last capture at this resolution
    }

    public class ScreenshotConfig
    {
        public string m_FileName = "Screenshot";  // relative names go to the data folder; ".png" is added when there is no extension
        public List<ScreenshotResolution> m_Resolutions = new List<ScreenshotResolution> { new ScreenshotResolution() };

        public ScreenshotResolution GetFirstActiveResolution()
        {
            return m_Resolutions.Find(r => r.m_Active);
        }
    }

    public class ScreenshotManager : MonoBehaviour
    {
        public ScreenshotConfig m_Config = new ScreenshotConfig();

        // The screen is read once the frame is drawn, at the end of the frame.
        public IEnumerator CaptureAllCoroutine()
        {
            yield return new WaitForEndOfFrame();
            List<ScreenshotResolution> active = m_Config.m_Resolutions.FindAll(r => r.m_Active);
            foreach (ScreenshotResolution resolution in active)
            {
                int width = Math.Max(1, Screen.width);
                int height = Math.Max(1, Screen.height);
                string name = m_Config.m_FileName;
                if (!Path.HasExtension(name))
                {
                    name += ".png";
                }
                resolution.m_FileName = Path.Combine(Application.persistentDataPath, name);
                Directory.CreateDirectory(Path.GetDirectoryName(resolution.m_FileName));
                File.WriteAllBytes(resolution.m_FileName, BlankPng.Encode(width, height));
            }
        }
    }
}

// Stand-in for Ultimate Screenshot Creator (AlmostEngine.Screenshot): a capture writes a blank PNG for each active
// resolution under the configured file name in the data folder, and the resolution keeps the file's full path.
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
        public int m_Width;   // 0: the screen's width
        public int m_Height;  // 0: the screen's height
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
        public static Action onCaptureBeginDelegate = () => { };
        public static Action onCaptureEndDelegate = () => { };

        public ScreenshotConfig m_Config = new ScreenshotConfig();
        public bool m_IsCapturing;

        static ScreenshotManager()
        {
            StandIn.Engine.Resetting += () =>
            {
                onCaptureBeginDelegate = () => { };
                onCaptureEndDelegate = () => { };
            };
        }

        public void Capture()
        {
            if (!m_IsCapturing)
            {
                StartCoroutine(CaptureAllCoroutine());
            }
        }

        // The screen is read once the frame is drawn, at the end of the frame.
        public IEnumerator CaptureAllCoroutine()
        {
            m_IsCapturing = true;
            onCaptureBeginDelegate?.Invoke();
            yield return new WaitForEndOfFrame();
            List<ScreenshotResolution> active = m_Config.m_Resolutions.FindAll(r => r.m_Active);
            foreach (ScreenshotResolution resolution in active)
            {
                int width = Math.Max(1, resolution.m_Width > 0 ? resolution.m_Width : Screen.width);
                int height = Math.Max(1, resolution.m_Height > 0 ? resolution.m_Height : Screen.height);
                string name = m_Config.m_FileName + (active.Count > 1 ? "_" + width + "x" + height : "");
                if (!Path.HasExtension(name))
                {
                    name += ".png";
                }
                resolution.m_FileName = Path.Combine(Application.persistentDataPath, name);
                Directory.CreateDirectory(Path.GetDirectoryName(resolution.m_FileName));
                File.WriteAllBytes(resolution.m_FileName, BlankPng.Encode(width, height));
            }
            m_IsCapturing = false;
            onCaptureEndDelegate?.Invoke();
        }
    }
}

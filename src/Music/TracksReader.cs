/*
 * Loads track data from a JSON file at Start and hands it to TrackProbability. The file is first
 * copied from streaming assets into persistent storage and then read from that copy, so later runs
 * use the persistent copy unless the bundled file is newer.
 */
using System.IO;
using Koreographer;
using Plugins.core;
using UnityEngine;

namespace Music
{
    public class TracksReader : MonoBehaviour
    {
        public string FileName = "data_tracks.json";
        public TrackProbability TrackProbability;

        private TrackProbability.ThemesCollection _themeList;
        private string _jsonResult;

        void Start()
        {
            ReadFile();
        }

        void ReadFile()
        {
            // Copies the bundled file into persistent storage first when it is missing there or
            // older there.
            UnpackMobileFile();

            // If no copy could be made, nothing is read and TrackProbability gets no data.
            if (File.Exists(PlatformPath.GetPersistentPath() + "/" + FileName))
            {
                _jsonResult = File.ReadAllText(PlatformPath.GetPersistentPath() + "/" + FileName);

                DeserializeData();
            }
        }

        private void UnpackMobileFile()
        {
            var filePath = Path.Combine(PlatformPath.GetPersistentPath(), FileName);
            var basePath = Path.Combine(Application.streamingAssetsPath, FileName);

            Debug.Log("Dest " + filePath + " --- " + basePath);
            if (File.Exists(filePath)
                && File.GetLastWriteTimeUtc(basePath) <= File.GetLastWriteTimeUtc(filePath))
            {
                return;
            }

            // A "://" path means streaming assets can be reached only as a URL, so WWW is used and
            // polled in a busy loop that blocks the frame until the read completes.
            if (basePath.Contains("://"))
            {
                var req = new WWW(basePath);
                while (!req.isDone)
                {
                }

                if (string.IsNullOrEmpty(req.error))
                {
                    File.WriteAllBytes(filePath, req.bytes);
                    _jsonResult = req.text;
                }
                else
                {
                    Debug.LogWarning("Error: The file " + FileName + " doesn't exit in the Streaming Assets folder.");
                }

                req.Dispose();
            }
            else if (File.Exists(basePath))
            {
                File.Copy(basePath, filePath, true);
            }
            else
            {
                Debug.LogWarning("Error: The file " + FileName + " doesn't exit in the Streaming Assets folder.");
            }
        }

        void DeserializeData()
        {
            // JsonUtility maps the text onto ThemesCollection; the text read from the persistent
            // file replaces any set during the WWW copy.
            _themeList = JsonUtility.FromJson<TrackProbability.ThemesCollection>(_jsonResult);
            TrackProbability.SetDataFileThemes(_themeList);
        }
    }
}

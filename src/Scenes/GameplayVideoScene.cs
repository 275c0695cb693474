using Demos;
using Game;
using Menus;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The GameplayVideo scene, the idle demo: "GameplayVideo" plays the gameplay video (VideoPlayer
    /// with VideoPlayerManager); "Canvas" carries ResumeGameAfterKeyPress, which fades in the
    /// how-to-play image and goes on to the game on any key or touch, and the LoadScene it goes with.
    /// </summary>
    internal static class GameplayVideoScene
    {
        /// <summary>
        /// Length of the gameplay video.
        /// </summary>
        private const double VideoSeconds = 60;

        public static void Build()
        {
            MainCamera();

            var video = Node("GameplayVideo");
            var videoPlayer = video.AddComponent<VideoPlayer>();
            videoPlayer.clip = new VideoClip("GameplayVideo", VideoSeconds);
            video.AddComponent<VideoPlayerManager>();

            var canvas = Node("Canvas").transform;
            canvas.gameObject.AddComponent<LoadScene>();
            var resume = canvas.gameObject.AddComponent<ResumeGameAfterKeyPress>();
            resume.GameplayVideo = videoPlayer;
            // Starts transparent: it fades in as the scene wakes.
            resume.HowToPlayImage = Ui<Image>("HowToPlayImage", canvas);
            resume.HowToPlayImage.color = new Color(1f, 1f, 1f, 0f);
            resume.HowToPlayImage.sprite = Placeholder<Sprite>("HowToPlay");

            // PlayerSettingsController fills the option menus of the scene's Referencer; this
            // scene has none to fill.
            Node("Referencer").AddComponent<ObjectReference>();
        }
    }
}

using Game;
using UnityEngine.UI;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The LoadScreen scene: ScenesLoader shows the sonar logo while the previous scene's assets
    /// are freed, then loads the scene whose index Loader.GoToScene kept in PlayerPrefs
    /// ("CurrentSceneLoaded"). The loading sprite, beats and press-a-key text belong to the
    /// key-press load, which nothing starts.
    /// </summary>
    internal static class LoadScreenScene
    {
        public static void Build()
        {
            var canvas = Node("Canvas").transform;
            var scenesLoader = canvas.gameObject.AddComponent<ScenesLoader>();
            scenesLoader.SonarLogo = Ui<Image>("SonarLogo", canvas, false).gameObject;
            scenesLoader.HowToPlayShower = Ui<Image>("HowToPlayShower", canvas).gameObject;
            scenesLoader.LoadingSprite = Ui<Image>("LoadingSprite", canvas).gameObject;
            scenesLoader.LoadingBeats = Ui<Image>("LoadingBeats", canvas).gameObject;
            scenesLoader.KeyPresserText = Localized("KeyPresserText", canvas, "anyKey").gameObject;
            scenesLoader.KeyPresserText.SetActive(false);

            // PlayerSettingsController fills the option menus of the scene's Referencer; this
            // scene has none to fill.
            Node("Referencer").AddComponent<ObjectReference>();
        }
    }
}

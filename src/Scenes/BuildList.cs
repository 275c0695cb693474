using System.Collections.Generic;
using StandIn;

namespace SceneSetups
{
    /// <summary>
    /// The scenes of the build settings, in the order of core.configs.Scenes.Order, each with the setup
    /// that creates its objects.
    /// </summary>
    public static class BuildList
    {
        public static IReadOnlyList<SceneSetup> Scenes => new[]
        {
            new SceneSetup(core.configs.Scenes.PreloadScreen, PreloadScene.Build),
            new SceneSetup(core.configs.Scenes.MainMenuScreen, MainMenuScene.Build),
            new SceneSetup(core.configs.Scenes.SynchronizeSoundScreen, SynchronizeSoundScene.Build),
            new SceneSetup(core.configs.Scenes.LoadScreen, LoadScreenScene.Build),
            new SceneSetup(core.configs.Scenes.SonarScreen, SonarScene.Build),
            new SceneSetup(core.configs.Scenes.CreditsScreen, CreditsScene.Build),
            new SceneSetup(core.configs.Scenes.RankingScreen, RankingScene.Build),
            new SceneSetup(core.configs.Scenes.Tutorial, TutorialScene.Build),
            new SceneSetup(core.configs.Scenes.VideoScreen, GameplayVideoScene.Build),
        };
    }
}

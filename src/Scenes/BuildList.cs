using System.Collections.Generic;
using core.configs;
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
            new SceneSetup(core.configs.Scenes.PreloadScreen, () => { }),
            new SceneSetup(core.configs.Scenes.MainMenuScreen, () => { }),
            new SceneSetup(core.configs.Scenes.SynchronizeSoundScreen, () => { }),
            new SceneSetup(core.configs.Scenes.LoadScreen, () => { }),
            new SceneSetup(core.configs.Scenes.SonarScreen, () => { }),
            new SceneSetup(core.configs.Scenes.CreditsScreen, () => { }),
            new SceneSetup(core.configs.Scenes.RankingScreen, () => { }),
            new SceneSetup(core.configs.Scenes.Tutorial, () => { }),
            new SceneSetup(core.configs.Scenes.VideoScreen, () => { }),
        };
    }
}

using Player;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlayerSaveTests
    {
        [Fact]
        public void UnlockedThemesAreKeptForTheNextStart()
        {
            string dataPath;
            using (var run = new GameRun())
            {
                dataPath = run.DataPath;
                Object.FindObjectOfType<PlayerSaveManager>().SaveUnlockedThemes("110000000000");
            }

            using (new GameRun(dataPath))
            {
                var saveManager = Object.FindObjectOfType<PlayerSaveManager>();
                Assert.Equal("110000000000", saveManager.GetUnlockedThemes());
                Assert.True(saveManager.NextThemeIsUnlocked(0));
                Assert.False(saveManager.NextThemeIsUnlocked(1));
            }
        }
    }
}

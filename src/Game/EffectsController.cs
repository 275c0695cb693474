using UnityEngine;

namespace Game
{
    /// <summary>
    /// Keeps the music-driven theme effects on the theme that is playing. Each theme has its own
    /// effect object in VfxManager, moving to the audio of that theme, so changing the song swaps
    /// the active effect: only the new theme's one stays on.
    /// </summary>
    public class EffectsController : MonoBehaviour
    {
        public VfxManager VfxManager;

        /// <summary>
        /// Called when the sonar scene starts on a theme other than the first and at every theme
        /// change. VfxManager needs an effect for every song index, the final song (12) included.
        /// </summary>
        public void ChangeAudioSource(int activeSong)
        {
            VfxManager.DisableAllEffects();
            VfxManager.EnableThemeEffect(activeSong);
        }
    }
}

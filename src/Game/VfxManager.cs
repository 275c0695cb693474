/*
 * Activates theme effect objects by list index. EnableThemeEffect leaves the others active, so
 * DisableAllEffects must run first if only one should show. An index outside the list throws.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class VfxManager : MonoBehaviour
    {
        public List<GameObject> ThemesEffects;

        private int _currentEffect;

        public void EnableThemeEffect(int effect)
        {
            ThemesEffects[effect].SetActive(true);
            _currentEffect = effect;
        }

        public void DisableAllEffects()
        {
            for (var a = 0; a < ThemesEffects.Count; a++)
            {
                ThemesEffects[a].SetActive(false);
            }
        }
    }
}

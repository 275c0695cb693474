/*
 * Resets the shared shield count to 50 and rewrites the shield tag as "x" plus the shield status,
 * through an object reference looked up once in Start.
 */
using core.configs;
using core.utilities;
using Game;
using UnityEngine;

namespace Code.Scripts.Game.UI
{
    public class AddShieldsHelper : MonoBehaviour
    {
        private ObjectReference _objectReference;

        private void Start()
        {
            _objectReference = Finder.FindObjectReference();
        }

        public void AddShields()
        {
            Shields.CurrentShields = 50;
            _objectReference.ShieldTag.text = "x" + Shields.GetShieldStatus();
        }
    }
}

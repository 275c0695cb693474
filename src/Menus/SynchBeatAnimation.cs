/*
 * Two coroutines for sync beat visuals, each meant to run through StartCoroutine. One plays the
 * drop animation and destroys its object after 1.5 seconds; the other plays the visual-assist
 * animation and disables the Animator after 1 second.
 */
using System.Collections;
using UnityEngine;

namespace Menus
{
    public class SynchBeatAnimation : MonoBehaviour
    {
        public IEnumerator AnimateBeatRepresentation()
        {
            float startTime = Time.time;

            GetComponent<Animator>().Play("synchBeat_elipse_drop");

            while (Time.time < startTime + 1.5f)
            {
                yield return null;
            }

            // Destroys the whole GameObject, so this component is gone once the drop ends.
            Destroy(gameObject);
        }

        public IEnumerator AnimateBeatVisualAssist()
        {
            float startTime = Time.time;

            var animator = GetComponent<Animator>();
            animator.Play("synchBeat_visual_assist");

            while (Time.time < startTime + 1f)
            {
                yield return null;
            }

            animator.enabled = false;
        }
    }
}

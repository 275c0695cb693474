/*
 * Snaps the Image to opaque white, then fades it linearly to transparent over 1.75 seconds, so
 * each call restarts the fade from full.
 */
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.UI;


using core.configs;
using DG.Tweening;

namespace Game.UI
{
	public class ItemFadeOut : MonoBehaviour
	{
		public Image Sprite;

		public void FadeOut()
		{
			Sprite.color = Colors.White;
			Sprite.DOColor(Colors.Transparent, 1.75f).SetEase(Ease.Linear);
		}
	}
}

/*
 * Spins this transform clockwise forever, one full turn every RotationTime seconds. It also fades
 * out any object that enters its 2D trigger and carries an ItemFadeOut.
 */
using UnityEngine;
using core.configs;
using DG.Tweening;

namespace Game.UI
{
	public class LoadingAnimation : MonoBehaviour
	{
		public float RotationTime;
		
		private Transform _myTransform;
		private Tweener _rotationTween;

		private void Awake()
		{
			_myTransform = transform;
			RotateEndless();
		}

		private void RotateEndless()
		{
			// Incremental loops add another -360 degrees each cycle instead of snapping back.
			_myTransform.DORotate(new Vector3(0, 0, -360), RotationTime, RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
		}

		private void OnTriggerEnter2D(Collider2D other)
		{
			var fadeOut = other.GetComponent<ItemFadeOut>();
			
			if (fadeOut != null)
			{
				fadeOut.FadeOut();
			}
			
		}
	}
}

/*
 * Text selector that also drives a LineSelector: selecting shows it with LineSelectorType, and
 * deselecting fades it out and stops it.
 */
using Menus;
using UnityEngine;

namespace Game.UI
{
	public class UIMainMenuSelector : UITextSelector
	{
		public LineSelector LineSelector;

		public int LineSelectorType = -1;

		protected override void Select()
		{
			base.Select();
			SetSelector(true);
		}

		protected override void Deselect()
		{
			base.Deselect();
			SetSelector(false);
		}

		private void SetSelector(bool visible)
		{
			if (!visible)
			{
				LineSelector.FadeOutAndStop();
				return;
			}

			LineSelector.ShowSelector(LineSelectorType);
		}
	}
}

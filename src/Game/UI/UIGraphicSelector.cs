/*
 * Option selector that, on top of the base selection logic, shows SelectorGraphic while selected
 * and hides it on deselection.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIGraphicSelector : UIOptionSelectorBase
	{
		public GameObject SelectorGraphic;

		protected override void Select()
		{
			base.Select();
			SetSelectorGraphic(true);
		}

		protected override void Deselect()
		{
			base.Deselect();
			SetSelectorGraphic(false);
		}

		private void SetSelectorGraphic(bool selected)
		{
			SelectorGraphic.SetActive(selected);
		}
	}
}

/*
 * Text selector that also swaps the sprite of TextUnderline: HoverUnderline while selected and
 * RegularUnderline after deselection, next to the glow handled by UITextSelector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	public class UIUnderlinedTextSelector : UITextSelector
	{
		public Image TextUnderline;

		public Sprite HoverUnderline;

		public Sprite RegularUnderline;

		protected override void Select()
		{
			base.Select();
			SetSelectedText(WhiteText);
			SetSelectedUnderline(true);
		}

		protected override void Deselect()
		{
			base.Deselect();
			DeselectText();
			SetSelectedUnderline(false);
		}

		private void SetSelectedUnderline(bool selected)
		{
			TextUnderline.sprite = selected ? HoverUnderline : RegularUnderline;
		}
	}
}

/*
 * Option selector that makes its TextMeshPro label glow while selected and turns the glow off when
 * deselected.
 */
using core;
using core.configs;
using core.utilities;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UITextSelector : UIOptionSelectorBase
	{
		public TextMeshProUGUI OptionText;

		public bool WhiteText;

		private GameManager _gameManager;
		private Material _glowMaterial;

		protected override void Reference()
		{
			base.Reference();
			_gameManager = Finder.FindGameManager();
		}

		protected override void Select()
		{
			base.Select();
			SetSelectedText(WhiteText);
		}

		protected override void Deselect()
		{
			base.Deselect();
			DeselectText();
		}

		public void SetSelectedText(bool isWhite = false)
		{
			// The material is copied before glow is changed, so other texts using the shared
			// material stay unlit; the copy of the last selection goes.
			_glowMaterial = TextUtils.CopyFontMaterial(OptionText, _glowMaterial);
			OptionText.fontSharedMaterial.SetFloat(ShaderUtilities.ID_GlowPower, 1f);

			// White glow when isWhite is set; otherwise green, with GreenButtonFull for language
			// code 8 and GreenButton for any other code.
			if (isWhite)
			{
				OptionText.fontSharedMaterial.SetColor(ShaderUtilities.ID_GlowColor, Colors.WhiteTrans);
			}
			else
			{
				var currentColor = _gameManager.CurrentActiveLanguage == 8
					? Colors.GreenButtonFull
					: Colors.GreenButton;
				OptionText.fontSharedMaterial.SetColor(ShaderUtilities.ID_GlowColor, currentColor);
			}

			OptionText.fontSharedMaterial.SetInt("Glow", 1);
			// Recomputes the mesh padding so it fits the glow just set on the material.
			OptionText.UpdateMeshPadding();
		}

		public void DeselectText()
		{
			// Deselecting keeps the copied material and only sets its glow power and its Glow
			// value back to 0.
			OptionText.fontSharedMaterial.SetFloat(ShaderUtilities.ID_GlowPower, 0f);
			OptionText.fontSharedMaterial.SetInt("Glow", 0);
			OptionText.UpdateMeshPadding();
		}
	}
}

/*
 * Text selector that, when selected, also makes a list of other button texts glow and calls
 * SelectCurrentScrollbar on the leaderboard scrollbars with Vector2.zero. On deselection it
 * removes that glow and disables the snap scroll. The glow goes on per-text copies of a font
 * material, chosen by the active language code read from the GameManager.
 */
using core.configs;
using core.utilities;
using Game.Leaderboards;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIMultiButtonSelector : UITextSelector
	{
		public Material FontMaterial;
		public Material CyrillicFontMat;
		public Material ChiJapFontMat;
		public Material KorFontMat;
		public Material LatinFontMat;
		
		public ScrollSnapRect MultiButtonsScroll;
		public LeaderboardsScrollControl ScrollBars;
		public System.Collections.Generic.List<TextMeshProUGUI> OtherButtonsTexts;

		private GameManager _gameManager;
		
		private void Start()
		{
			// Also called from SetSelectedTextsAll, so the GameManager is looked up again before
			// its language is read.
			_gameManager = Finder.FindGameManager();
		}

		protected override void Select()
        {
            base.Select();
            SetSelectedTextsAll();
            ScrollBars.SelectCurrentScrollbar(Vector2.zero);
        }

        protected override void Deselect()
        {
            base.Deselect();
            DeselectAllTexts();
            MultiButtonsScroll.enabled = false;
        }

        private void SetSelectedTextsAll()
        {
            Start();
            
            for (var i = 0; i < OtherButtonsTexts.Count; i++)
            {
	            // Codes 5 and 9 pick CyrillicFontMat, 6 and 7 ChiJapFontMat, 8 KorFontMat and any
	            // other code LatinFontMat; with a non-empty list FontMaterial is overwritten, so
	            // its Inspector value is replaced.
	            switch (_gameManager.CurrentActiveLanguage)
	            {
		            case 5:
		            case 9:
			            FontMaterial = CyrillicFontMat;
			            break;
		            case 6:
		            case 7:
			            FontMaterial = ChiJapFontMat;
			            break;
		            case 8:
			            FontMaterial = KorFontMat;
			            break;
		            default:
			            FontMaterial = LatinFontMat;
			            break;
	            }
	            
                // Each text gets a fresh copy at glow power 1; the glow color follows WhiteText
                // from UITextSelector.
                OtherButtonsTexts[i].fontSharedMaterial = Instantiate(FontMaterial);
                OtherButtonsTexts[i].fontSharedMaterial.SetFloat(ShaderUtilities.ID_GlowPower, 1f);

                if (WhiteText)
                {
                    OtherButtonsTexts[i].fontSharedMaterial.SetColor(ShaderUtilities.ID_GlowColor, Colors.WhiteTrans);
                }
                else
                {
                    OtherButtonsTexts[i].fontSharedMaterial.SetColor(ShaderUtilities.ID_GlowColor, Colors.GreenButton);
                }

                OtherButtonsTexts[i].UpdateMeshPadding();
            }
        }

        public void DeselectAllTexts()
        {
            for (var i = 0; i < OtherButtonsTexts.Count; i++)
            {
                // Switches each text back to its font asset's material and sets glow power 0 on
                // that material itself, which other texts using the same font also read.
                OtherButtonsTexts[i].fontSharedMaterial = OtherButtonsTexts[i].font.material;
                OtherButtonsTexts[i].fontSharedMaterial.SetFloat(ShaderUtilities.ID_GlowPower, 0f);
                OtherButtonsTexts[i].UpdateMeshPadding();
            }
        }
	}
}

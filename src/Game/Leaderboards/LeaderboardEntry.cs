/*
 * Fills in and styles one leaderboard row. The setters store rank, username, score and star state
 * in public fields and copy them into the TextMeshPro labels. Ranks 1 to 3 also get glow on all
 * three labels, and rank 1 also shows the medal. SetRank has to run before SetMedal, SetGlow or
 * SetGlowPlayer, because those read Rank and do nothing for any other value.
 */
using core.configs;
using core.utilities;
using DG.Tweening;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Leaderboards
{
	public class LeaderboardEntry : MonoBehaviour
	{
		public bool IsDefaultEntry;
		
		public RectTransform MyRectTransform;

		public int Rank;

		public string Username;

		public string Highscore;
		public string StarDefault;

		public GameObject Medal;

		public Image Star;

		public TextMeshProUGUI LabelRank;
		public TextMeshProUGUI LabelUsername;
		public TextMeshProUGUI LabelHighscore;

		public RankingShower RankingShower;

		public void SetMedal()
		{
			if (Rank != 1)
				return;
			Medal.SetActive(true);
		}

		public void SetGlow()
		{
			if (Rank != 1 && Rank != 2 && Rank != 3)
				return;

			GlowSharedMaterial(LabelRank, Colors.WhiteTrans, 1f);
			GlowSharedMaterial(LabelUsername, Colors.WhiteTrans, 1f);
			GlowSharedMaterial(LabelHighscore, Colors.WhiteTrans, 1f);
		}

		public void SetGlowPlayer(int color)
		{
			if (Rank != 1 && Rank != 2 && Rank != 3)
				return;

			// The glow color comes from the player's color index, at 0.35 power, weaker than the
			// white glow at 1.0 that SetGlow uses.
			var actualColor = Colors.GetPlayersColor(color);
			
			GlowSharedMaterial(LabelRank, actualColor, 0.35f);
			GlowSharedMaterial(LabelUsername, actualColor, 0.35f);
			GlowSharedMaterial(LabelHighscore, actualColor, 0.35f);
		}
		
		private void GlowSharedMaterial(TextMeshProUGUI thisText, Color thisColor, float glowPower)
		{
			// Each label gets its own copy of its current shared material, so the glow does not
			// spread to other texts using that material; UpdateMeshPadding then resizes the
			// padding for the new glow.
			thisText.fontSharedMaterial = Instantiate(thisText.fontSharedMaterial);
			thisText.fontSharedMaterial.SetFloat(ShaderUtilities.ID_GlowPower, glowPower);
			thisText.fontSharedMaterial.SetColor(ShaderUtilities.ID_GlowColor, thisColor);
			thisText.UpdateMeshPadding();
		}
		
		public void SetColor(int color)
		{
			var currentColor = Colors.GetPlayersColor(color);
			
			LabelRank.color = currentColor;
			LabelUsername.color = currentColor;
			LabelHighscore.color = currentColor;
		}

		public void SetRank(int rank)
		{
			Rank = rank;
			// A rank of 0 shows as "-"; any other value, including a negative one, is printed as
			// its digits.
			LabelRank.text = Rank == 0 ? "-" : Rank.ToString();
		}

		public void SetUsername(string username)
		{
			Username = username;
			LabelUsername.text = Username;
		}

		public void SetHighscore(string score)
		{
			Highscore = score;
			LabelHighscore.text = TextUtils.GetScoreNoFormat(Highscore);
		}

		public void SetTransform()
		{
			MyRectTransform = GetComponent<RectTransform>();

			// Points the first RankingShower found in the scene at this row's RectTransform.
			RankingShower = FindObjectOfType<RankingShower>();
			RankingShower.SetTarget(MyRectTransform);
		}

		public void SetLevelReached(int level)
		{
		}

		public void SetStarsPlus(int starsPlus)
		{
		}

		public void SetStar(string star)
		{
			StarDefault = star;
			// Only the exact string "true" fades the star in to full alpha over 0.2 seconds; any
			// other value, null included, fades it out.
			Star.DOFade(star == "true" ? 1 : 0, 0.2f);
		}
	}
}

/*
 * Controls the sync screen's continue button. Each frame its sprite follows
 * SynchronizingController.ContinueEnabled and the selector's state, and pointer hover stops the
 * beat while the button is usable. A Button click saves the sync state through PlayerManager.
 * SynchClick, when continue is enabled, grants a one-time achievement and loads the sonar scene.
 */
using Game.UI;
using Koreographer;
using Player;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using core;
using core.configs;
using core.utilities;

namespace Menus
{
	public class SaveSynchState : MonoBehaviour
	{
		public Image ContinueImage;

		public Sprite ContinueActive;
		public Sprite ContinueHover;
		public Sprite ContinueDisabled;

		public SynchronizingController SynchronizingController;
		public LoadScene LoadScene;
		public UIOptionSelectorBase ButtonSelector;

		private bool _hovering;

		private static PlayerManager _playerManager;

		private void Awake()
		{
			ContinueImage.sprite = ContinueDisabled;

			_playerManager = FindObjectOfType<PlayerManager>();

			GetComponent<Button>().onClick.AddListener(SaveSynch);
		}

		private static void SaveSynch()
		{
			_playerManager.SaveSynchState();
		}

		/// <summary>
		/// The selected check runs second, so a selected button shows the hover sprite even without
		/// pointer hover.
		/// </summary>
		private void Update()
		{
			if (!_hovering)
			{
				ContinueImage.sprite = SynchronizingController.ContinueEnabled ? ContinueActive : ContinueDisabled;
			}

			if (ButtonSelector.AmISelected)
			{
				ContinueImage.sprite = SynchronizingController.ContinueEnabled ? ContinueHover : ContinueDisabled;
			}
		}

		/// <summary>
		/// Does nothing while continue is disabled; otherwise beats are stopped before the scene
		/// load starts.
		/// </summary>
		public void SynchClick()
		{
			if (!SynchronizingController.ContinueEnabled)
			{
				return;
			}
			
			SynchronizingController.CanBeat = false;

			if (PlayerPrefs.GetInt("LetsGetItOn") == 0)
			{
				AchievementsManager.UnlockAchievement("GetItOn");
				PlayerPrefs.SetInt("LetsGetItOn", 1);
				AchievementsManager.AddNewAchievementCompleted();
			}
			
			LoadScene.LoadNewScene("SonarScene");
		}

		public void ShowHover()
		{
			if (!SynchronizingController.ContinueEnabled)
			{
				return;
			}
			SynchronizingController.CanBeat = false;
			
			_hovering = true;

			ContinueImage.sprite = ContinueHover;
		}

		/// <summary>
		/// Always re-enables beats, even when ShowHover returned early because continue was
		/// disabled.
		/// </summary>
		public void HideHover()
		{
			SynchronizingController.CanBeat = true;
			
			_hovering = false;

			ContinueImage.sprite = SynchronizingController.ContinueEnabled ? ContinueActive : ContinueDisabled;
		}
	}
}

/*
 * Holds scene objects assigned in the inspector, grouped by header, so other scripts can reach
 * them through one component. PauseController, for example, uses the pause fields to fade and show
 * its menus. The component also drives a loading label. ShowLoadingText fades the label in and
 * starts a looping dotted-text sequence, and HideLoadingText kills that sequence and fades the
 * label out. HideLoadingTextExtra then deactivates the label. ShowLoadingText must run before
 * HideLoadingText so that the sequence being killed exists.
 */
namespace Game
{
	using UnityEngine.UI;
	using UnityEngine;
    using Radar;
	using SonicBloom.Koreo;
	using DG.Tweening;
	using Koreographer;
	using Code.Scripts.Menus;
	using TMPro;
	using UI;
	
	public class ObjectReference : MonoBehaviour
	{
		[Header("General")]
		public GameObject MouseBlocker;
		
		[Header("Gameplay")]
		public GameObject RadarBase;
		/// <summary>
		/// HudView and HUDView (under Pause) are two separate fields whose names differ only in
		/// case.
		/// </summary>
		public GameObject HudView;
		public GameObject ShieldView;
		public GameObject Compass;
		public GameObject EnemiesHolder;
		public GameObject EnemyType1;
		public GameObject EnemyType2;
		public GameObject EnemyType3;
		public GameObject EnemyType4;
		public GameObject Enemy2LineSegment;
		public BackgroundFade BlackBackground;
		public Animator DangerAlertImage;
		public TextMeshProUGUI LoadingText;
		/// <summary>
		/// Reassigned on each AnimateLoadingText call, so HideLoadingText stops only the latest
		/// sequence.
		/// </summary>
		private Sequence _loadingSequence;
		
		[Header("Pause")]
		public GameObject PauseMenu;
		public GameObject PauseMenuOnSave;
		/// <summary>
		/// PauseController fades this to 0.55 alpha when the regular pause menu opens and back to 0
		/// when it closes.
		/// </summary>
		public Image BlackBg;
		/// <summary>
		/// Used instead of BlackBg when PauseController.BlockPause is set.
		/// </summary>
		public Image BlackBgSave;
		public Animator BoxContainerAnim;
		public Animator BoxContainerAnimSave;
		/// <summary>
		/// On opening the pause menu in SonarScene, this text is filled from OfficialThemeName.
		/// </summary>
		public TextMeshProUGUI ThemeNamePause;
		public TextMeshProUGUI OfficialThemeName;
		public GameObject HUDView;
		
		[Header("Game Over")]
		public GameObject GameOverScreen;
		public TextMeshProUGUI GameOverTitle;
		public GameObject ScoreValueGameOver;
		public GameObject HighscoreValueGameOver;
		
		[Header("Finish Song")]
		public GameObject FinishedSongMenu;
		public TextMeshProUGUI ThemeNameFinishedSong;
		public GameObject ScoreValueFinishedSong;
		public GameObject HighscoreValueFinishedSong;
		
		[Header("Finish Game")]
		public GameObject FinishedGameMenu;
		public GameObject ScoreValueFinishedGame;
		public GameObject HighscoreValueFinishedGame;

		[Header("Models")]
		public GameObject SubmarineObject;

		[Header("VFX")]
		public GameObject VFXContainer;
		
		[Header("Radar Detectors")]
		public MetronomeDetector MetronomeDetector;
		
		[Header("2D Visualization")]
		public tk2dSprite LineAttack;
		public tk2dSprite FailEffectL;
		public tk2dSprite FailEffectR;
		public GameObject SuccessAttack;
		public tk2dSprite SuccessAttackSprite;
		public tk2dSpriteAnimator SuccessAttackAnimator;
		public GameObject CircleAttack;
		public tk2dSprite CircleAttackSprite;
		
		[Header("Scores")]
		public Menus.ScoreHolder ScoresList;
		
		[Header("HUD")]
		public GameObject ScoreValueHUD;
		public GameObject HighscoreValueHUD;
		public GameObject SpreeScoreValue;
		public GameObject SpreeGlow1, SpreeGlow2, SpreeGlow3;
		public GameObject SpreeScoreMultiplierValue;
		public GameObject SpreeScoreMultiplierTag;
	
		[Header("Tutorial")]
		public GameObject BeatAudioDetectors;

		[Header("Shield")]
		public TextMeshProUGUI ShieldTag;
		public Transform ShieldText;
		
		[Header("Synchronization")]
		public Koreography SynchKoreo;
		public AudioReference AudioReference;
		public SynchronizingController SynchronizingController;
		public BeatCounter BeatCounter;

		[Header("Options")]
		public TMP_Dropdown QualityDropdown;
		public TMP_Dropdown ResolutionDropdown;
		public TMP_Dropdown LanguageDropdown;
		public TMP_Dropdown LanguageMobileDropdown;
		public Toggle FullscrenToggle;

		[Header("Loading")] public GameObject LoadingCanvas;
		public LoadingServerManager LoadingServerManager;

		public void SetBlocker(bool blockEnabled) => MouseBlocker.SetActive(blockEnabled);

		public void ShowLoadingText(string savingText)
		{
			LoadingText.gameObject.SetActive(true);
			// The half-second fade-in runs at the same time as the dot animation started below.
			LoadingText.DOFade(1, .5f);

			AnimateLoadingText(savingText);
		}
		
		private void AnimateLoadingText(string savingText)
		{
			// One cycle shows the text with three, one and then two dots, taking 0.8 s each, 2.4 s
			// in all. SetLoops(5) repeats the cycle for about 12 s, then the label stays on two
			// dots.
			_loadingSequence = DOTween.Sequence().Append(LoadingText.DOText(savingText + "...", .8f))
				.Append(LoadingText.DOText(savingText + ".", .8f)).Append(LoadingText.DOText(savingText + "..", .8f))
				.SetLoops(5);
		}

		public void HideLoadingText()
		{
			_loadingSequence.Kill();
			// A 0.01 s fade hides the label almost at once but leaves it active;
			// HideLoadingTextExtra deactivates it.
			LoadingText.DOFade(0, .01f);
		}
		
		public void HideLoadingTextExtra()
		{
			LoadingText.gameObject.SetActive(false);
		}
	}
}

/*
 * Opens and closes a pause menu in SonarScene and Tutorial. It freezes time through Time.timeScale
 * and broadcasts the pause state through EventDispatcher. Update toggles the menu on the Pause
 * input unless a transition is animating or pause has become unwanted after a finished song or an
 * enemy game over. Opening sets GameManager.OnPause, stops time and fades in one of two menus,
 * chosen by BlockPause. Closing fades the menu out, then a realtime coroutine hides it, clears
 * OnPause and restores time. SetNewScene runs on Awake, song start and scene change, and rebinds
 * GameManager and ObjectReference.
 */
namespace Game
{
	using System.Collections;
	using core;
	using DG.Tweening;
	using UnityEngine;
	using core.utilities;
	using UI;
	
	public class PauseController : MonoBehaviourBase
	{
		[HideInInspector] public bool PauseShowing;
		/// <summary>
		/// Selects the save variant of the menu (PauseMenuOnSave, BlackBgSave,
		/// BoxContainerAnimSave). Close and its coroutine read it again, so it must keep the same
		/// value from open to close. SetNewScene resets it to false.
		/// </summary>
		[HideInInspector] public bool BlockPause = false;
		
		private GameManager _gameManager;
		
		// References
		private ObjectReference _objectReference;

		// Open or closed, as the Pause key toggles the menu
		private bool _pauseOpen;
		// True for the Delay time between switching menu states
		private bool _animatingPause;
		/// <summary>
		/// Blocks Update's toggle and HandlePause in play scenes until SetNewScene clears it.
		/// </summary>
		private bool _unwanted;
		
		private void Awake()
		{
			// Subscribe to events
			EventDispatcher.SongStartEvent += SetNewScene;
			EventDispatcher.SceneChangeEvent += SetNewScene;
			EventDispatcher.FinishedSongEvent += SetUnWantedCases;
			EventDispatcher.GameOverEnemyEvent += SetUnWantedCases;

			// First time the manager is instantiated
			SetNewScene();
		}

		private void OnDestroy()
		{
			EventDispatcher.SongStartEvent -= SetNewScene;
			EventDispatcher.SceneChangeEvent -= SetNewScene;
			EventDispatcher.FinishedSongEvent -= SetUnWantedCases;
			EventDispatcher.GameOverEnemyEvent -= SetUnWantedCases;
		}

		private void SetNewScene()
		{
			BlockPause = false;
			
			_unwanted = false;
			// GameManager has to sit on this same GameObject.
			_gameManager = GetComponent<GameManager>();
			
			// The scene was just instanced successfully
			_gameManager.SetSceneOn();
			// The reference is looked up again after every scene change or song start.
			_objectReference = Finder.FindObjectReference();
		}
		
		// Pause becomes unwanted on every scene except tutorial
		private void SetUnWantedCases()
		{
			if (_gameManager.OnScene == "Tutorial") return;
			_unwanted = true;
		}
		
		// Pause becomes unwanted on every scene except tutorial
		private void SetUnWantedCases(GameObject element)
		{
			// This overload only matches GameOverEnemyEvent's signature; element is not read.
			if (_gameManager.OnScene == "Tutorial") return;
			_unwanted = true;
		}

		private void Update()
		{
			// If we are in the animation, cancel any posible pause
			if (_animatingPause || _unwanted)
				return;

			// Enable/disable pause menu
			if (InputHandler.Pause())
			{
				// Flipped before handling, so the next Pause press closes the menu.
				_pauseOpen = !_pauseOpen;
				HandlePauseWithCancel(_pauseOpen);
			}
		}

		/// <summary>
		/// Public entry point that can only open the menu, unlike the key toggle, which can also
		/// close it.
		/// </summary>
		public void HandlePause(bool isPaused)
		{
			if (_gameManager.OnScene == "SynchronizeSound")
				HandlePauseSynch();
			else if (_gameManager.OnScene == "SonarScene" || _gameManager.OnScene == "Tutorial")
			{
				if (_unwanted) return;
				if (isPaused)
					OpenPauseContainer();
			}
		}
		
		private void HandlePauseWithCancel(bool isPaused)
		{
			if (_gameManager.OnScene == "SynchronizeSound")
				HandlePauseSynch();
			else if (_gameManager.OnScene == "SonarScene" || _gameManager.OnScene == "Tutorial")
			{
				if (_unwanted) return;
				if (isPaused)
				{
					OpenPauseContainer();
				}
				else
				{
					ClosePauseContainer();
				}
			}
		}

		private void HandlePauseSynch()
		{
			OpenPauseContainer();
		}
		
		#region Pause
		
		public void OpenPauseContainer()
		{
			if (_gameManager.OnScene != "SonarScene" && _gameManager.OnScene != "Tutorial") return;
			// Block the animation of pausing until its finished
			_animatingPause = true;
			// In step with the Pause key's toggle when a button opens the menu.
			_pauseOpen = true;
			
			_gameManager.OnPause = true;
			PauseShowing = true;
			EventDispatcher.OnPause(_gameManager.OnPause);
			EventDispatcher.OnMusicPause();
			// With timeScale at 0, the fades use SetUpdate(true) to run on unscaled time.
			Time.timeScale = 0f;

			if (!BlockPause)
			{
				// The Pause key stays ignored until this 0.75 s fade completes and clears
				// _animatingPause.
				_objectReference.BlackBg.DOFade(.55f, .75f).SetUpdate(true).OnComplete(DisablePauseAnimationFlag);
				if (_gameManager.OnScene == "SonarScene")
					_objectReference.ThemeNamePause.text = _objectReference.OfficialThemeName.text;

				_objectReference.PauseMenu.SetActive(true);
				_objectReference.BoxContainerAnim.Play("boxPause_in");
			}
			else
			{
				_objectReference.BlackBgSave.DOFade(.55f, .75f).SetUpdate(true).OnComplete(DisablePauseAnimationFlag);

				_objectReference.PauseMenuOnSave.SetActive(true);
				_objectReference.BoxContainerAnimSave.Play("boxPause_in");
			}
			
			AudioHelper.LaunchTheme("Pause_Click");
		}

		public void ClosePauseContainer()
		{
			// Only MainMenu is excluded here, whereas opening is limited to SonarScene and
			// Tutorial.
			if (_gameManager.OnScene == "MainMenu") return;
			_animatingPause = true;
			_pauseOpen = false;

			PauseShowing = false;
			AudioHelper.LaunchTheme("Exit");

			if (!BlockPause)
			{
				_objectReference.BlackBg.DOFade(0, .65f).SetUpdate(true);
				_objectReference.BoxContainerAnim.Play("boxPause_out");
			}
			else
			{
				_objectReference.BlackBgSave.DOFade(0, .65f).SetUpdate(true);
				_objectReference.BoxContainerAnimSave.Play("boxPause_out");
			}

			AudioHelper.FadeOutAndStop("Pause_Ambiance");

			StartCoroutine(ClosePauseAnim());
		}

		private IEnumerator ClosePauseAnim()
		{
			// Has an effect only in SynchronizeSound, where it stops beats during the close
			// animation.
			SetCanBeat(false);
			// A realtime wait is used because timeScale is still 0 here, and a scaled wait would
			// never elapse.
			yield return new WaitForSecondsRealtime(.7f);
			SetCanBeat(true);

			if (!BlockPause)
			{
				_objectReference.PauseMenu.SetActive(false); 
			}
			else
			{
				_objectReference.PauseMenuOnSave.SetActive(false);
			}

			_gameManager.OnPause = false;
			EventDispatcher.OnPause(_gameManager.OnPause);
			EventDispatcher.OnMusicPause();
			Time.timeScale = 1f;

			// The extra 0.1 s brings the Pause-key lockout after closing to about 0.8 s.
			yield return new WaitForSecondsRealtime(.1f);
			DisablePauseAnimationFlag();
		}

		/// <summary>
		/// Forces the unpaused state at once, with no fade or menu animation, and then rebinds the
		/// scene references.
		/// </summary>
		public void ResetPauseOnSceneChange()
		{
			_pauseOpen = false;
			_animatingPause = true;
			PauseShowing = false;
			_gameManager.OnPause = false;

			EventDispatcher.OnPause(_gameManager.OnPause);
			EventDispatcher.OnMusicPause();
			Time.timeScale = 1f;

			DisablePauseAnimationFlag();
			SetNewScene();
		}

		private void DisablePauseAnimationFlag() => _animatingPause = false;
		
		private void SetCanBeat(bool canBeat)
		{
			if (_gameManager.OnScene != "SynchronizeSound")
				return;
			 
			Finder.FindSynchronizingController().CanBeat = canBeat;
		}
		
		/// <summary>
		/// Pauses time and broadcasts the state without showing a menu, playing sound or changing
		/// _pauseOpen or PauseShowing.
		/// </summary>
		public void PauseInGameElements()
		{
			_gameManager.OnPause = true;
			EventDispatcher.OnPause(_gameManager.OnPause);
			Time.timeScale = 0f;
		}
		
		public void ResumeInGameElements()
		{
			_gameManager.OnPause = false;
			EventDispatcher.OnPause(_gameManager.OnPause);
			Time.timeScale = 1f;
		}
		#endregion
	}
}

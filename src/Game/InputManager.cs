using Code.Scripts;
using core;
using DG.Tweening;
using Koreographer;
using Rewired;
using Rewired.ComponentControls;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Random = UnityEngine.Random;


namespace Game
{
	using core.utilities;
	using Menus;
	using UI;

	/// <summary>
	/// Turns touch, mouse, keyboard and gamepad input into attack, hold, release, skip and sync
	/// events, picking the path by platform and by the scene name held in GameManager.
	/// </summary>
	public class InputManager : MonoBehaviour
	{

		/// <summary>
		/// A second attack within this many seconds of the first counts as one double attack;
		/// later, it counts as a secondary attack.
		/// </summary>
		public float DoubleAttackTimeDifference = 0.15f;
		public bool CanShoot = false;
		[HideInInspector] public float LastBasicAttackToR;
		[HideInInspector] public bool BasicAttackPressed = false;
		[HideInInspector] public float MaxTimeBetweenRTaps = 0.2f;
		[HideInInspector] public InputHandler.LastController LastInput = InputHandler.LastController.Keyboard;
		[HideInInspector] public bool BombExploded;
		public MenuSelectionsManager MenuSelectionsManager;
		public Texture2D MainCursor;
		public Texture2D TextCursor;

		/// <summary>
		/// Stays null in scenes with no TouchRegion; the touch callbacks and the subscription check
		/// for that.
		/// </summary>
		private TouchRegion _touch;

		// Mobile
		private int _touchCount;

		// Calls
		private GameManager _gameManager;
		/// <summary>
		/// Time.time of the last basic press, set to 0 on release; the double-attack timing window
		/// is measured from it.
		/// </summary>
		private float _attackATimePressed;
		private float _attackBTimePressed;

		private bool _secondTouchPressed;
		private bool _blockLastInputCheck;

		#region Setup

		/// <summary>
		/// Awake calls SetNewScene once by hand, because SceneChangeEvent only fires on later scene
		/// changes.
		/// </summary>
		private void Awake()
		{
			// Subscribe to events
			ReInput.ControllerConnectedEvent += ControllerConnected;
			EventDispatcher.SceneChangeEvent += SetNewScene;
			EventDispatcher.WriteModeEvent += SetCursorSprite;

			// First time the manager is instantiated
			SetNewScene();
		}

		/// <summary>
		/// Unsubscribes from the static events so they never call back into a destroyed object.
		/// </summary>
		private void OnDestroy()
		{
			ReInput.ControllerConnectedEvent -= ControllerConnected;
			EventDispatcher.SceneChangeEvent -= SetNewScene;
			EventDispatcher.WriteModeEvent -= SetCursorSprite;
		}

		private void Start()
		{
			InputHandler.SetMouseAsDefaultControl();
			LastInput = InputHandler.LastController.Keyboard;
		}

		/// <summary>
		/// Runs again on every scene change, so the GameManager and TouchRegion lookups are always
		/// redone for the new scene.
		/// </summary>
		private void SetNewScene()
		{
			InputHandler.FirstInputCaching();

			_gameManager = FindObjectOfType<GameManager>();
			_touch = FindObjectOfType<TouchRegion>();

			// The scene was just instanced successfully
			_gameManager.SetSceneOn();
			SubscribeToTouchEvents();
		}

		private void SetInputTypeDetectionState(bool state) => _blockLastInputCheck = state;

		private void SetCursorSprite(bool writing)
		{
			// While writing, the text cursor is shown and last-input detection stops, so typing
			// doesn't change LastInput.
			Cursor.SetCursor(writing ? TextCursor : MainCursor, Vector2.zero, CursorMode.ForceSoftware);
			SetInputTypeDetectionState(writing);
		}

		#endregion Setup

		#region Touch Callbacks

		// Subscribe to events using the Touch Region Component (Mobile)
		private void SubscribeToTouchEvents()
		{
			if (_touch == null)
				return;

			// Removing before adding means a handler is never attached twice when the same
			// TouchRegion is kept across scene changes.
			_touch.PointerDownEvent -= OnTouchDown;
			_touch.PointerUpEvent -= OnTouchRelease;
			_touch.PointerDownEvent += OnTouchDown;
			_touch.PointerUpEvent += OnTouchRelease;
		}

		// Event when a finger/cursor makes contact
		private void OnTouchDown(UnityEngine.EventSystems.PointerEventData touchInfo)
		{
			if (_touch == null)
				return;

			// Fingers are counted while input is off too, so the count always matches the screen.
			_touchCount++;
			if (!InputHandler.InputEnabled)
				return;

			// On touch devices one finger is a basic press and a second finger is a double attack;
			// a third or later finger does nothing here.
			if (PlatformUtils.IsTouchInterface)
			{
				// A first finger that the mouse path has already taken this frame is not taken twice.
				if (_touchCount == 1 && !BasicAttackPressed)
					ProcessInputBeatAMobile();
				else if (_touchCount == 2)
					ProcessDoubleAttack();
			}
			else
				ProcessInputBeatADesktop();
		}

		// Check for holding while touching on the GUI (Mainly for mobile platforms)
		private void TouchControl()
		{
			// Called every frame. One finger means a basic hold, two or more mean a double hold,
			// and no finger clears both.
			if (_touchCount == 1)
			{
				_secondTouchPressed = false;
				ProcessGenericHold();
			}
			else if (_touchCount > 1)
				_secondTouchPressed = true;
			else _secondTouchPressed = false;

			if (!_secondTouchPressed)
				return;

			ProcessDoubleHold();
		}

		// Event when a finger/cursor releases contact
		private void OnTouchRelease(UnityEngine.EventSystems.PointerEventData touchInfo)
		{
			if (_touch == null)
				return;

			if (!InputHandler.InputEnabled)
			{
				_touchCount--;
				return;
			}

			// With more than one pointer down, the release counts as a double release, even if the
			// first finger is the one lifted.
			if (_touchCount > 1)
				ProcessDoubleRelease();
			else ProcessGenericRelease();
			// The count goes down after the check, so that check still sees the pointers that were
			// down before this release.
			_touchCount--;
		}

		#endregion Touch Callbacks

		#region Update

		private void Update()
		{
			// Runs before the input-enabled check, so LastInput stays current while input is off.
			DetectLastInput();

			if (!InputHandler.InputEnabled)
				return;

			if (PlatformUtils.IsTouchInterface)
				MobilePlayers();
			else DesktopPlayers();

			TouchControl();
		}

		/// <summary>
		/// Mobile players handler
		/// </summary>
		private void MobilePlayers()
		{
			// The !BasicAttackPressed check keeps a held press from firing a new attack before its
			// release is seen.
			if (InputHandler.ProcessInputAsKillBeatA() && !BasicAttackPressed)
				ProcessInputBeatAMobile();
			if (InputHandler.ProcessInputAsKillBeatAReleased())
				ProcessGenericRelease();
			if (InputHandler.ProcessAttackHold())
				ProcessGenericHold();
		}

		/// <summary>
		/// Desktop (Standalone platforms) players handler
		/// </summary>
		private void DesktopPlayers()
		{
			// Credits only listens for any key to skip; no attack input is handled there.
			if (_gameManager.OnScene == "Credits")
			{
				CreditsControls();
				return;
			}

			if (_gameManager.OnScene == "MainMenu" && _gameManager.SkipEnabled && InputHandler.ProcessAnyKeyMainMenu())
				EventDispatcher.OnSkip();
			
			if (InputHandler.ProcessInputAsKillBeatA() && !BasicAttackPressed)
				ProcessInputBeatADesktop();
			if (InputHandler.ProcessInputAsKillBeatAReleased())
				ProcessGenericRelease();
			if (InputHandler.ProcessAttackHold())
				ProcessGenericHold();
			if (InputHandler.ProcessDoubleAttackHold())
				ProcessGenericHoldInverted();
			if (InputHandler.ProcessDoubleAttackReleased())
				ProcessDoubleRelease();
		}

		#endregion Update

		#region Input Mechanics

		/// <summary>
		/// With no player controller, input is treated as keyboard.
		/// </summary>
		private void DetectLastInput()
		{
			if (_blockLastInputCheck) return;

			Controller currentCtrl = InputHandler.GetPlayerController();
			LastInput = currentCtrl == null
				? InputHandler.LastController.Keyboard
				: InputHandler.CheckLastInputUsed(currentCtrl);
		}

		// Mobile "Update" processor
		private void ProcessInputBeatAMobile()
		{
			// First press in the synchronization track
			// Synchronize on the player's beat
			if (_gameManager.OnScene == "SynchronizeSound")
			{
				EventDispatcher.OnSynchronize();
				return;
			}

			// First press in the main menu "Skip" the actual scene
			// First press in credits
			// Skip main menu
			if ((_gameManager.OnScene == "MainMenu" && _gameManager.SkipEnabled)
			    || _gameManager.OnScene == "Credits")
			{
				EventDispatcher.OnSkip();
				return;
			}

			ProcessGenericPress();
		}

		// PC "Update" processor
		private void ProcessInputBeatADesktop()
		{
			// First press in the synchronization track
			// Synchronize on the player's beat
			if (_gameManager.OnScene == "SynchronizeSound")
			{
				EventDispatcher.OnSynchronize();
				return;
			}

			ProcessGenericPress();
		}

		// Generic input press handler
		private void ProcessGenericPress()
		{
			BasicAttackPressed = true;
			_attackATimePressed = Time.time;
			// Called with 0, the basic enemy type, which is the only value ProcessEnemy acts on.
			ProcessEnemy(0);
		}

		// Generic input release handler
		private void ProcessGenericRelease()
		{
			BombExploded = false;
			BasicAttackPressed = false;
			_attackATimePressed = 0;
			EventDispatcher.OnEnemyBRelease();
		}

		// Generic input double release handler
		private void ProcessDoubleRelease()
		{
			BombExploded = false;
			_attackBTimePressed = 0;
			EventDispatcher.OnDoubleReleased();
		}

		private void ProcessGenericHold()
		{
			// After BombExploded is set, holds are ignored until the next release clears it.
			if (BombExploded) return;

			if (_gameManager.OnScene != "SonarScene" && _gameManager.OnScene != "Tutorial") return;

			EventDispatcher.OnAttackHold();

			if (InputHandler.ProcessInputAsKillBeatDouble())
				ProcessDoubleAttack();
		}

		private void ProcessGenericHoldInverted()
		{
			if (_gameManager.OnScene != "SonarScene" && _gameManager.OnScene != "Tutorial") return;

			// Set on the hold's first frame only (a double release clears it), so the double-attack
			// window runs from the press.
			if (_attackBTimePressed == 0) _attackBTimePressed = Time.time;
			EventDispatcher.OnDoubleHold();

			if (InputHandler.ProcessInputAsKillBeatA())
				ProcessDoubleAttackInverted();

			if (InputHandler.ProcessAttackHold())
				ProcessDoubleHold();
		}
		
		private void ProcessDoubleHold()
		{
			if (BombExploded) return;

			if (_gameManager.OnScene != "SonarScene" && _gameManager.OnScene != "Tutorial") return;

			EventDispatcher.OnDoubleHold();
		}

		private void ProcessDoubleAttack()
		{
			// A second press within DoubleAttackTimeDifference of the first is a double attack.
			// Example: first press at 10.00s, second at 10.12s, so 0.12 <= 0.15 and it is a
			// double. If no first press happened, the time is 0 and the press becomes a secondary
			// attack.
			if (Time.time - _attackATimePressed <= DoubleAttackTimeDifference)
			{
				EventDispatcher.OnAttackDoubleEnemy();
				return;
			}

			EventDispatcher.OnAttackSecondaryEnemy();

			if (InputHandler.ProcessDoubleAttackHold())
				ProcessDoubleHold();
		}

		private void ProcessDoubleAttackInverted()
		{
			// This is the reverse order: the double button is held first, and the basic press has
			// to fall inside the window.
			if (Time.time - _attackBTimePressed > DoubleAttackTimeDifference) return;

			EventDispatcher.OnAttackDoubleEnemy();
			ProcessEnemy(0);
		}

		private static void CreditsControls()
		{
			if (InputHandler.ProcessAnyKey())
				EventDispatcher.OnSkip();
		}

		#endregion Input Mechanics

		#region Process songs

		/// <summary>
		/// Shooting is dropped while CanShoot is off or the game is paused.
		/// </summary>
		private void ProcessEnemy(int enemy)
		{
			if (!CanShoot || _gameManager.OnPause)
				return;

			if (enemy == 0)
				EventDispatcher.OnAttackEnemyBasic("BeatA");
		}
		#endregion Process songs

		#region Helpers

		private void ControllerConnected(ControllerStatusChangedEventArgs args)
		{
			// Sets the light color again on a newly connected controller so it matches the current
			// one.
			DualShockLightManager.SetDS4Light(DualShockLightManager.CurrentLightColor);
		}

		#endregion Helpers
	}
}

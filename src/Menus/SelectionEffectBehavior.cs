/*
 * Moves and resizes a selection highlight onto the button that EventDispatcher reports as
 * selected, then plays its appear animation. Buttons named in IsDiscarded are ignored, and the
 * highlight stays where it was. Placement depends on the GameManager's current scene and the
 * button's name. In SonarScene and Tutorial, world positions are copied, with an offset for the
 * pause button; elsewhere, specific buttons use world position and the rest use local position.
 */
using Game;
using UnityEngine;
using core;
using core.utilities;

namespace Menus
{
	public class SelectionEffectBehavior : MonoBehaviour
	{
		private Animator _animator;

		private Transform _myTransform;
		private RectTransform _myRectTransform;

		private Transform _btnSelectedTransform;
		private RectTransform _btnSelectedRectTransform;

		private GameObject _btnSelectedGo;

		private GameManager _gameManager;

		private void Awake()
		{
			// Subscribed here and removed in OnDestroy, so a destroyed highlight is not called by
			// later selection events.
			EventDispatcher.ButtonSelectedEvent += ManageSelected;

			_animator = GetComponent<Animator>();
			_myTransform = GetComponent<Transform>();
			_myRectTransform = GetComponent<RectTransform>();

			_gameManager = Finder.FindGameManager();

			_btnSelectedTransform = null;
			_btnSelectedRectTransform = null;
		}

		private void OnDestroy()
		{
			EventDispatcher.ButtonSelectedEvent -= ManageSelected;
		}

		private void ManageSelected(GameObject btnSelected)
		{
			// Null or listed buttons leave the previous selection fields unchanged.
			if (btnSelected == null || IsDiscarded(btnSelected.name))
			{
				return;
			}

			_btnSelectedGo = btnSelected;
			_btnSelectedTransform = btnSelected.GetComponent<Transform>();
			_btnSelectedRectTransform = btnSelected.GetComponent<RectTransform>();

			ShowSelectionEffect();
		}

		private void ShowSelectionEffect()
		{
			Debug.Log("_btnSelectedGo.name " + _btnSelectedGo.name);
			if (_gameManager.OnScene == "SonarScene" || _gameManager.OnScene == "Tutorial")
			{
				if (_btnSelectedGo.name == "PauseBtn")
				{
					Debug.Log("_btnSelectedGo.name if " + _btnSelectedGo.name);
					var pos = _btnSelectedTransform.position;
					// Offsets the highlight 60 units left and 60 down from the pause button's
					// world position.
					_myTransform.position = new Vector3(pos.x - 60, pos.y - 60, pos.z);
				}
				else
				{
					_myTransform.position = _btnSelectedTransform.position;
				}
			}
			else
			{
				if (_btnSelectedGo.name == "AcceptBtn")
				{
					var pos = _btnSelectedTransform.position;
					_myTransform.position = new Vector3(pos.x-60, pos.y, pos.z);
				}
				else if (_btnSelectedGo.name == "CreateBtn")
				{
					_myTransform.position = _btnSelectedTransform.position;
				}
				else
				{
					_myTransform.localPosition = _btnSelectedTransform.localPosition;
				}

			}

			Resize();
			SelectorAnimation();
		}

		private void Resize()
		{
			// Play buttons keep the highlight's current size.
			if (_btnSelectedGo.name == "PlayBtn" || _btnSelectedGo.name == "PlayBtnSelector")
			{
				return;
			}

			// Width moves part of the way toward 300. In SonarScene or Tutorial, a 100-wide button
			// gives (300 − 100) / 1.3 + 100 ≈ 253.8; elsewhere it gives (300 − 100) / 2 + 100 =
			// 200. A 400-wide button gives 350 or about 323, between 300 and its own width.
			var btnWitdh = _btnSelectedRectTransform.sizeDelta.x;
			if (_gameManager.OnScene == "SonarScene" || _gameManager.OnScene == "Tutorial")
			{
				btnWitdh = (300 - btnWitdh) / 1.3f + btnWitdh;
			}
			else
			{
				btnWitdh = (300 - btnWitdh) / 2 + btnWitdh;
			}


			// Height uses the same value, so the highlight is always square.
			_myRectTransform.sizeDelta = new Vector2(btnWitdh, btnWitdh);
		}

		private void SelectorAnimation()
		{
			StartAnimation();
		}

		private void StartAnimation()
		{
			_animator.Play("selectionEffect_on");
		}

		/// <summary>
		/// Names are matched exactly and case-sensitively; any match suppresses the highlight.
		/// </summary>
		private bool IsDiscarded(string btnName)
		{
			return btnName == "ResolutionsSelector" ||
			       btnName == "FullscreenSelector" ||
			       btnName == "Music Selector" ||
			       btnName == "SFX Selector" ||
			       btnName == "LanguageSelector" ||
			       btnName == "SynchBtn" ||
			       btnName == "TutorialBtn" ||
			       btnName == "ControlsBtn" ||
			       btnName == "CreditsBtn" ||
			       btnName == "TwitterBtn" ||
			       btnName == "MainAttackSelector" ||
			       btnName == "DualAttackSelector" ||
			       btnName == "BackSelector" ||
			       btnName == "UpSelector" ||
			       btnName == "DownSelector" ||
			       btnName == "LeftSelector" ||
			       btnName == "RightSelector" ||
			       btnName == "ResetBtn" ||
			       btnName == "ApplyBtn" ||
			       btnName == "UsernameSelector" ||
			       btnName == "RecoverAccount" ||
			       btnName == "PinCodeSelector" ||
			       btnName == "BackBtn" ||
			       btnName == "CancelArea" ||
			       btnName == "ColorBlue" ||
			       btnName == "ColorRed" ||
			       btnName == "ColorLightBlue" ||
			       btnName == "ColorOrange" ||
			       btnName == "ColorPurple" ||
			       btnName == "ColorYellow" ||
			       btnName == "ColorPink" ||
			       btnName == "ColorGreen" ||
			       btnName == "ColorLightPink" ||
			       btnName == "ColorGreenBlue" ||
			       btnName == "RecoverBtn" ||
			       btnName == "KeySelector";
		}
	}
}

/*
 * Base for menu options driven by directional input and the mouse. Unity callbacks forward to
 * virtual hooks that subclasses extend: Awake to Init, Start to Reference, OnEnable to Setup,
 * OnDestroy to Cleanup, and Update through Gameplay to InputDetection. A selected option polls
 * InputHandler each frame and either hands the selection to a linked neighbour's PointerEnter or
 * clicks its own Button. Selection is kept in AmISelected and reported to the shared
 * MenuSelectionsManager.
 */
using System;
using Audio_SFX;
using core;
using core.utilities;
using UnityEngine;
using UnityEngine.UI;
using Cursor = UnityEngine.Cursor;
using Homebrew;
using Menus;
using Object = UnityEngine.Object;

namespace Game.UI
{
	public class UIOptionSelectorBase : MonoBehaviour
	{
		[Foldout("Active button relations", true)]
		public UIOptionSelectorBase SelectUp;
		public UIOptionSelectorBase SelectDown;
		public UIOptionSelectorBase SelectRight;
		public UIOptionSelectorBase SelectLeft;

		[Foldout("Inactive flag", true)]
		public bool Inactive;
		
		[Foldout("Button behaviour", true)]
		public SoundEffect SoundEffect;
		public Button ThisButton;
		public bool AmISelected;
		public bool StartSelected;
		public bool PlayEmptySound;
        public bool IgnoreClick;
        public bool IgnoreAttack;
        public bool IgnoreEnable;

		protected MenuSelectionsManager _selectionsManager;

		protected bool _checkButtonRelease;
		protected bool _firstSelection;

		protected void Awake()
		{
			Init();
		}

		protected void Start()
		{
			Reference();
		}

		protected void OnEnable()
		{
			Setup();
		}

		protected void OnDestroy()
		{
			Cleanup();
		}

		protected virtual void Init() // Can be optionally overridden
		{
			EventDispatcher.OptionDeselectMouseEvent += PointerExit;
		}

		protected virtual void Reference() // Can be optionally overridden
		{
			_selectionsManager = Finder.FindSelectionsManager();
		}
		
		protected virtual void Setup() // Can be optionally overridden
		{
            if (IgnoreEnable)
            {
                return;
            }

            // Options not marked StartSelected go back to unselected and non-interactable each
            // time they are enabled; a StartSelected option selects itself and clears the release
            // check so it reacts at once.
            if (!StartSelected)
			{
				_checkButtonRelease = false;
				ThisButton.interactable = false;
				AmISelected = false;
				return;
			}

			PointerEnter();
			_checkButtonRelease = false;
		}

		protected virtual void Cleanup() // Can be optionally overridden
		{
			EventDispatcher.OptionDeselectMouseEvent -= PointerExit;
		}

		protected void Update()
		{
			Gameplay();
		}

		protected virtual void Gameplay() // Can be optionally overridden
		{
			InputDetection();
		}

		protected virtual void InputDetection() // Can be optionally overridden
		{
			// Only the selected, enabled option handles input, and the early returns let at most
			// one action run per frame, in the order apply, up, down, right, left.
			if (!AmISelected || !enabled)
				return;

			// While the flag is set, input is ignored until a navigation release is seen, so the
			// press that moved the selection here is not handled again by this option.
			if (InputHandler.ProcessNavigationRelease() && _checkButtonRelease)
			{
				_checkButtonRelease = false;
				return;
			}

			if (_checkButtonRelease)
				return;

			if (InputHandler.Apply())
			{
				if(AmISelected && !IgnoreClick)
					PointerClick();
				
				return;
			}

			if (InputHandler.ProcessInputAsUp())
			{
				// A null neighbour plays the empty effect when PlayEmptySound is set; otherwise a
				// null or Inactive neighbour leaves the selection where it is.
				if (SelectUp == null && PlayEmptySound)
				{
					SoundEffect.PlayAudioSfx(SoundEffect.EffectToLaunchOnEmpty);
					return;
				}

				if (SelectUp != null && !SelectUp.Inactive)
				{
					SelectOption(SelectUp.PointerEnter);
				}

				return;
			}
			
			if (InputHandler.ProcessInputAsDown())
			{
				if (SelectDown == null && PlayEmptySound)
				{
					SoundEffect.PlayAudioSfx(SoundEffect.EffectToLaunchOnEmpty);
					return;
				}

				if (SelectDown != null && !SelectDown.Inactive)
				{
					SelectOption(SelectDown.PointerEnter);
				}

				return;
			}
			
			if (InputHandler.ProcessInputAsRight())
			{
				if (SelectRight == null && PlayEmptySound)
				{
					SoundEffect.PlayAudioSfx(SoundEffect.EffectToLaunchOnEmpty);
					return;
				}

				if (SelectRight != null && !SelectRight.Inactive)
				{
					SelectOption(SelectRight.PointerEnter);
				}
				
				return;
			}
			
			if (InputHandler.ProcessInputAsLeft())
			{
				if (SelectLeft == null && PlayEmptySound)
				{
					SoundEffect.PlayAudioSfx(SoundEffect.EffectToLaunchOnEmpty);
					return;
				}

				if (SelectLeft != null && !SelectLeft.Inactive)
				{
					SelectOption(SelectLeft.PointerEnter);
				}
			}
		}

		protected void OnMouseEnter()
		{
			// Mouse hover is ignored while the cursor is hidden.
			if (!Cursor.visible) return;
            
			MouseActivation();
		}

		protected virtual void MouseActivation()
		{
			EventDispatcher.OnMouseDeselect();
			SelectExternal();
		}

		protected virtual void PointerClick()
		{
			// A click needs an active, enabled Button on a selected option that is not Inactive
			// and does not ignore clicks.
			if(!ThisButton.isActiveAndEnabled || !AmISelected || Inactive || IgnoreClick) return;
			
			ThisButton.onClick.Invoke();
		}

		public virtual void PointerEnter()
		{
			if (!enabled)
				return;
			
			Select();
			AmISelected = true;
			// SelectExternal and Setup clear this flag right after calling here, so only
			// directional moves wait for a release.
			_checkButtonRelease = true;

			if (!IgnoreClick)
				ThisButton.interactable = true;
			
			PlaySelectionSound();
			EventDispatcher.OnSelectUiElement();
		}

		public virtual void PointerExit()
		{
			if (!enabled)
				return;
			
			ThisButton.interactable = false;
			AmISelected = false;
			Deselect();
			EventDispatcher.OnDeselectUiElement();
		}

		public virtual void SelectExternal()
		{
			PointerEnter();
			_checkButtonRelease = false;
		}

		public virtual void SetButtonsReleaseCheck(bool check)
		{
			_checkButtonRelease = check;
		}

		public virtual void SelectOption(Action enableButton)
		{
			enableButton();
		}

		public virtual void SetButtonActiveState(bool isInactive)
		{
			// Inactive also stops navigation into this option and stops PointerClick.
			Inactive = isInactive;
			ThisButton.enabled = !Inactive;
		}

		protected virtual void Select() // Can be optionally overridden
		{
			// Reference is called here because OnEnable, and so Setup, can select an option before
			// Start has run.
			if (_selectionsManager == null)
				Reference();

			_selectionsManager.DeselectCurrent();
			_selectionsManager.LastButtonSelected = gameObject;
			_selectionsManager.IsMenuOptionSelected = true;
		}

		protected virtual void Deselect() // Can be optionally overridden
		{
			if (_selectionsManager == null)
				Reference();

			// Only the most recently selected object clears IsMenuOptionSelected, so a late
			// deselection of an older option cannot clear the flag set by a newer one.
			if (_selectionsManager.LastButtonSelected == gameObject)
			{
				_selectionsManager.IsMenuOptionSelected = false;
			}
		}

		protected virtual void PlaySelectionSound()
		{
			// When _firstSelection is true, the hover sound is skipped once and the flag is
			// cleared.
			if (!_firstSelection)
				SoundEffect.PlayHoverSound();
			
			else
				_firstSelection = false;
		}
	}
}

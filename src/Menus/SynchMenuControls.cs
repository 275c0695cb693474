/*
 * Splits the sync screen into a sync zone and a menu zone. Up input selects the sync zone and down
 * input the menu zone. Each switch fades the inactive zone's overlay to dark and the active one's
 * to transparent. It also enables the exit and continue selectors only in the menu zone and lets
 * PlayerManager synchronize only in the sync zone. Only the darkened area's image and button take
 * clicks.
 */
using core;
using core.configs;
using core.utilities;
using DG.Tweening;
using Game.UI;
using Player;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Menus
{
	public class SynchMenuControls : MonoBehaviour
	{
		public Image MenuDarkArea;
		public Image SynchDarkArea;

		public Button MenuAreaButton;
		public Button SynchAreaButton;

		public UIOptionSelectorBase ExitButton;
		public UIOptionSelectorBase ContinueButton;

		public Zones ActiveZone;
		
		private PlayerManager _playerManager;

		public float SwitchSpeed = 0.2f;

		public enum Zones
		{
			SYNCH,
			MENU
		}

		/// <summary>
		/// SwitchButtonsState runs before ChangeActive here, so its raycast and interactable flags
		/// use the ActiveZone value set before Start. AssignPlayerManager must precede HandleSynch,
		/// which uses _playerManager.
		/// </summary>
		private void Start()
		{
			SwitchDarkenedArea(MenuDarkArea, SynchDarkArea);
			SwitchButtonsState(false);
			ChangeActive(Zones.SYNCH);
			AssignPlayerManager();
			HandleSynch(true);
		}

		private void AssignPlayerManager()
		{
			_playerManager = Finder.FindPlayerManager();
		}

		private void Update()
		{
			CheckInput();
		}

		private void CheckInput()
		{
			// Down is checked first, so a frame reporting both directions goes to the menu zone.
			if(InputHandler.ProcessInputAsDown())
			{
				SwitchActiveZone(Zones.MENU, SynchDarkArea, MenuDarkArea);
			}
			else if(InputHandler.ProcessInputAsUp())
			{
				SwitchActiveZone(Zones.SYNCH, MenuDarkArea, SynchDarkArea);
			}
		}

		public void SwitchActiveZone(Zones newZone, Image newDarkImage, Image newTransparentImage)
		{
			ChangeActive(newZone);
			SwitchDarkenedArea(newDarkImage, newTransparentImage);
			SwitchButtonsState(newZone == Zones.MENU);
			HandleSynch(newZone == Zones.SYNCH);
		}

		private void ChangeActive(Zones newZone)
		{
			if (ActiveZone != newZone)
			{
				ActiveZone = newZone;
			}
		}

		private void SwitchDarkenedArea(Image newDarkImage, Image newTransparentImage)
		{
			// Running color tweens are killed first so a quick switch back does not leave two
			// fades acting on one image.
			newDarkImage.DOKill();
			newTransparentImage.DOKill();
			
			newDarkImage.DOColor(Colors.Synch.DarkVisible, SwitchSpeed);
			newTransparentImage.DOColor(Colors.Synch.TransparentInvisible, SwitchSpeed);
		}

		private void SwitchButtonsState(bool active)
		{
			ExitButton.enabled = active;
			ContinueButton.enabled = active;
			
			MenuDarkArea.raycastTarget = ActiveZone == Zones.SYNCH;
			SynchDarkArea.raycastTarget = ActiveZone == Zones.MENU;

			MenuAreaButton.interactable = ActiveZone == Zones.SYNCH;
			SynchAreaButton.interactable = ActiveZone == Zones.MENU;
		}

		private void HandleSynch(bool active)
		{
			_playerManager.Synchronizable = active;
		}
	}
}

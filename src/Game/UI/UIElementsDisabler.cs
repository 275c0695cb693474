/*
 * Flips the enabled state of every listed Button and MonoBehaviour each time
 * SwitchButtonsStateEvent fires, subscribing in Awake and unsubscribing in OnDestroy.
 */
using System.Collections.Generic;
using core;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	public class UIElementsDisabler : MonoBehaviourBase
	{
		public List<Button> ButtonsToHandle;
		public List<MonoBehaviour> SelectorsToHandle;

		private void Awake()
		{
			EventDispatcher.SwitchButtonsStateEvent += SwitchButtonsState;
		}

		private void OnDestroy()
		{
			EventDispatcher.SwitchButtonsStateEvent -= SwitchButtonsState;
		}

		private void SwitchButtonsState()
		{
			// Because this toggles rather than sets, two events restore the first state, and an
			// item that was already off is turned on.
			for (var i = 0; i < ButtonsToHandle.Count; i++)
				ButtonsToHandle[i].enabled = !ButtonsToHandle[i].enabled;

			SwitchSelectorsState();
		}

		private void SwitchSelectorsState()
		{
			for (var i = 0; i < SelectorsToHandle.Count; i++)
				SelectorsToHandle[i].enabled = !SelectorsToHandle[i].enabled;
		}
	}
}

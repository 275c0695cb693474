/*
 * Exposes a list of DisplayScore entries assigned in the inspector.
 */
using System.Collections.Generic;
using HUD;
using UnityEngine;

namespace Menus
{
	public class ScoreHolder : MonoBehaviour
	{
		public List<DisplayScore> ScoresPool;
	}
}

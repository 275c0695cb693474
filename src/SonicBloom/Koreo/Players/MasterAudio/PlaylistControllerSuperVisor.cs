/*
 * Presents several Master Audio playlist-controller visors to Koreographer as one music playback
 * controller. Awake uses the assigned visor list or, if it is empty, adds a visor to every
 * PlaylistController instance. It then turns off each visor's own controller role, picks the first
 * visor as the default when none is set, and registers itself. Each clip query goes to the first
 * visor whose current clip name matches, so list order settles duplicates.
 */
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using UnityEngine;

namespace SonicBloom.Koreo.Players.MasterAudio
{
	/// <summary>
	/// A Koreographed Master Audio Playlist Controller Super Visor.  This MonoBehaviour supervises a Master Audio Playlist
	/// Controller allowing for the use of Koreographer's Timing APIs with music playing through the Playlist Controller component.
	/// </summary>
	[AddComponentMenu("Koreographer/Master Audio/Playlist Controller Super Visor")]
	public class PlaylistControllerSuperVisor : MonoBehaviour, IKoreographedPlayer
	{
		[Tooltip("Set a Playlist Controller Visor that will act as the default visor to determine the 'base' music layer.")]
		[SerializeField] PlaylistControllerVisor defaultVisor;
		[Header("Optional")]
		[Tooltip("This allows you to specify a certain subset of Master Audio Playlist Controllers to watch." +
			"  If not specified, all Playlist Controllers in the scene will be managed.")]
		[SerializeField] List<PlaylistControllerVisor> playlistVisors = new List<PlaylistControllerVisor>();

		void Awake()
		{
			// Auto-discovery runs only for an empty list; a partly filled list is used as is.
			if (playlistVisors.Count <= 0)
			{
				List<PlaylistController> pctrls = PlaylistController.Instances;

				for (int p = 0; p < pctrls.Count; p++)
				{
					playlistVisors.Add(pctrls[p].gameObject.AddComponent<PlaylistControllerVisor>());
				}
			}

			// Disable any music controller status of the managed Playlist Controller Visors.
			for (int i = 0; i < playlistVisors.Count; i++)
			{
				// Cleared so these visors stop claiming Koreographer's controller slot in
				// OnEnable, since this object takes that slot instead.
				playlistVisors[i].isMusicController = false;
			}

			if (playlistVisors.Count == 0)
			{
				Debug.LogWarning("No Playlist Controller Visors were created.  Please be sure to add at least one" +
					" Playlist Controller to the scene.  Disabling the Playlist Controller Super Visor.");
				// When Awake disables the component, OnEnable does not run, so this object is
				// never registered.
				enabled = false;
				return;
			}

			if (defaultVisor == null)
			{
				// Falls back to the first list entry, which after discovery is the visor on the
				// first PlaylistController instance.
				defaultVisor = playlistVisors[0];
			}

			// If we got here, we're all set and should become the Music Playback Controller for the Koreographer.
			Koreographer.Instance.musicPlaybackController = this;
		}

		void OnEnable()
		{
			// Runs after Awake and again after each disable/enable cycle, restoring the
			// registration.
			Koreographer.Instance.musicPlaybackController = this;
		}

		void OnDisable()
		{
			// Clears the slot only if it still points at this object, so another controller that
			// took over is left alone.
			if (Koreographer.Instance != null && ((IKoreographedPlayer)Koreographer.Instance.musicPlaybackController) == this)
			{
				Koreographer.Instance.musicPlaybackController = null;
			}
		}

		public int GetSampleTimeForClip(string clipName)
		{
			int time = 0;

			int visorCount = playlistVisors.Count;
			for (int i = 0; i < visorCount; i++)
			{
				PlaylistControllerVisor visor = playlistVisors[i];

				// The first matching visor wins and ends the loop; with no match the result stays
				// 0.
				if (visor.GetCurrentClipName() == clipName)
				{
					time = visor.GetSampleTimeForClip(clipName);
					break;
				}
			}
			
			return time;
		}

		public int GetTotalSampleTimeForClip(string clipName)
		{
			int total = 0;

			int visorCount = playlistVisors.Count;
			for (int i = 0; i < visorCount; i++)
			{
				PlaylistControllerVisor visor = playlistVisors[i];

				if (visor.GetCurrentClipName() == clipName)
				{
					total = visor.GetTotalSampleTimeForClip(clipName);
					break;
				}
			}
			
			return total;
		}

		public bool GetIsPlaying(string clipName)
		{
			bool isPlaying = false;

			int visorCount = playlistVisors.Count;
			for (int i = 0; i < visorCount; i++)
			{
				PlaylistControllerVisor visor = playlistVisors[i];

				if (visor.GetCurrentClipName() == clipName)
				{
					isPlaying = visor.GetIsPlaying(clipName);
					break;
				}
			}

			return isPlaying;
		}

		public float GetPitch(string clipName)
		{
			// A pitch of 1.0 is the neutral default returned when no visor reports the clip.
			float pitch = 1.0f;

			int visorCount = playlistVisors.Count;
			for (int i = 0; i < visorCount; i++)
			{
				PlaylistControllerVisor visor = playlistVisors[i];

				if (visor.GetCurrentClipName() == clipName)
				{
					pitch = visor.GetPitch(clipName);
					break;
				}
			}

			return pitch;
		}

		/// <summary>
		/// Only the default visor decides the reported clip, even if another visor is playing
		/// something else.
		/// </summary>
		public string GetCurrentClipName()
		{
			// Make sure we have a valid default visor.
			string clipName = string.Empty;
			// The default visor is null when Awake returned early with no visors, and an empty
			// string is then returned.
			if (defaultVisor != null)
			{
				clipName = defaultVisor.GetCurrentClipName();
			}

			return clipName;
		}
	}
}

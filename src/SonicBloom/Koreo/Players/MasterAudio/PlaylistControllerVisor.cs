using DarkTonic.MasterAudio;
using UnityEngine;

namespace SonicBloom.Koreo.Players.MasterAudio
{
	/// <summary>
	/// A Koreographed Master Audio Playlist Controller Visor.  This MonoBehaviour automatically watches a Master Audio Playlist
	/// Controller allowing for the use of Koreographer's Timing APIs with music playing through the Playlist Controller component.
	/// </summary>
	[RequireComponent(typeof(PlaylistController))]
	[AddComponentMenu("Koreographer/Master Audio/Playlist Controller Visor")]
	public class PlaylistControllerVisor : MonoBehaviour, IKoreographedPlayer
	{
		[Tooltip("Whether or not this Playlist Controller Visor should act as the Koreographer component's Music Playback Controller to enable the Music Time APIs.")]
		public bool isMusicController = true;

		private AudioSource sourceComOne;
		private AudioClip clipOne;
		private AudioVisor visorOne;
		private AudioSource sourceComTwo;
		private AudioClip clipTwo;
		private AudioVisor visorTwo;
		private PlaylistController playlistCom;
		private string activeClipName;

		void Awake()
		{
			// We need two AudioSources for the Playlist Controller.
			AudioSource[] sources = GetComponents<AudioSource>();
			// The Playlist Controller crossfades between two sources. Any other count cannot be
			// mapped to visorOne and visorTwo.
			if (sources.Length != 2)
			{
				Debug.LogWarning("Expected to find 2 Audio Sources for the Playlist Controller.  Instead, found: " + sources.Length + ".  Disabling the Playlist Controller Visor.");
				enabled = false;
				return;
			}

			// If we got here, we're good to go.
			sourceComOne = sources[0];
			sourceComTwo = sources[1];
			visorOne = new AudioVisor(sourceComOne);
			visorTwo = new AudioVisor(sourceComTwo);

			playlistCom = GetComponent<PlaylistController>();

			// Also grab the active clip if there is one.
			AudioClip activeClip = playlistCom.CurrentPlaylistClip;
			if (activeClip != null)
			{
				// With no clip yet, activeClipName stays null until the first SongChanged.
				activeClipName = activeClip.name;
			}

			// If we got here, we're all set.  Become the Music Playback Controller for Koreographer,
			// when this visor is meant to be it.
			if (isMusicController)
			{
				Koreographer.Instance.musicPlaybackController = this;
			}
		}

		void OnEnable()
		{
			if (isMusicController)
			{
				Koreographer.Instance.musicPlaybackController = this;
			}

			// These subscriptions are paired with removals in OnDisable, so repeated enable cycles
			// do not add the handlers twice.
			playlistCom.SongChanged += OnSongChanged;
			playlistCom.SongEnded += OnSongEnded;
		}

		void OnDisable()
		{
			if (Koreographer.Instance != null && ((IKoreographedPlayer)Koreographer.Instance.musicPlaybackController) == this)
			{
				Koreographer.Instance.musicPlaybackController = null;
			}

			playlistCom.SongChanged -= OnSongChanged;
			playlistCom.SongEnded -= OnSongEnded;
		}

		void Update()
		{
			// Monitor the current audio clips on both sources.  If they change, resync accordingly.
			if (sourceComOne.clip != clipOne)
			{
				// The controller swaps clips on its sources. Resync so the visor's sample time
				// follows the new clip rather than the old one.
				clipOne = sourceComOne.clip;
				visorOne?.ResyncTimings();
			}

			if (sourceComTwo.clip != clipTwo)
			{
				clipTwo = sourceComTwo.clip;
				visorTwo?.ResyncTimings();
			}

			// We need to do some checking to determine which source is active.
			if (playlistCom.IsCrossFading)
			{
				// During a crossfade both sources are playing, so both visors must advance.
				// Otherwise only the active source's visor is updated.
				visorOne?.Update();
				visorTwo?.Update();
			}
			else if (playlistCom.ActiveAudioSource == sourceComOne)
			{
				visorOne?.Update();
			}
			else if (playlistCom.ActiveAudioSource == sourceComTwo)
			{
				visorTwo?.Update();
			}
		}

		void OnSongChanged(string newSongName, MusicSetting songSetting)
		{
			activeClipName = newSongName;
		}

		void OnSongEnded(string songName, MusicSetting songSetting)
		{
			// Clear only if the song that ended is still the tracked one, so a later SongChanged
			// name is not wiped.
			if (activeClipName == songName)
			{
				activeClipName = string.Empty;
			}
		}

		public int GetSampleTimeForClip(string clipName)
		{
			int time = 0;

			// Make sure the clip name matches the active clip name.
			if (clipName == activeClipName)
			{
				// Time comes from the source the controller currently treats as its playlist
				// source. If that is neither of ours, this returns 0.
				AudioSource source = playlistCom.CurrentPlaylistSource;

				if (source == sourceComOne)
				{
					time = visorOne.GetCurrentTimeInSamples();
				}
				else if (source == sourceComTwo)
				{
					time = visorTwo.GetCurrentTimeInSamples();
				}
			}
			
			return time;
		}

		public int GetTotalSampleTimeForClip(string clipName)
		{
			int total = 0;

			// Make sure that the clip name matches the active clip name.
			if (clipName == activeClipName)
			{
				AudioClip clip = playlistCom.CurrentPlaylistClip;

				if (clip != null)
				{
					// Unity gives this per channel. For example, a 3 s clip at 44100 Hz gives
					// 132300.
					total = clip.samples;
				}
			}
			
			return total;
		}

		public bool GetIsPlaying(string clipName)
		{
			AudioSource source = playlistCom.CurrentPlaylistSource;
			// Playing also requires the name to match the tracked song.
			return (source != null && source.isPlaying && clipName == activeClipName);
		}

		public float GetPitch(string clipName)
		{
			float pitch = 1.0f;

			// Make sure the clip name matches the active clip name.
			if (clipName == activeClipName)
			{
				AudioSource source = playlistCom.CurrentPlaylistSource;

				if (source != null)
				{
					pitch = source.pitch;
				}
			}
			
			return pitch;
		}

		public string GetCurrentClipName()
		{
			return activeClipName;
		}
	}
}

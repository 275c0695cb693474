// Stand-in for Master Audio's DarkTonic.MasterAudio (MasterAudio, PlaySoundResult, SoundGroupVariation): a headless
// version for the game's scripts. No sound is made: a sound group is a child object of the "MasterAudio" object,
// its variations are children with an AudioSource; playing one logs "sound <group>", the AudioSource plays and the
// variation raises SoundFinished when it stops. Group volumes and fades are plain numbers that move on the clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>The outcome of PlaySound: the variation that plays the sound.</summary>
    public class PlaySoundResult
    {
        public SoundGroupVariation ActingVariation { get; set; }
    }

    /// <summary>
    /// One variation of a sound group: an AudioSource on the same object. A missing group gets one variation with a
    /// 0.5 s placeholder clip; scene setups may add their own group/variation children with longer clips.
    /// </summary>
    public class SoundGroupVariation : MonoBehaviour
    {
        public delegate void SoundFinishedEventHandler();

        private AudioSource _audio;
        private float _delayLeft;
        private bool _busy;

        public event SoundFinishedEventHandler SoundFinished;

        public AudioSource VarAudio => _audio != null ? _audio : (_audio = GetComponent<AudioSource>());

        internal float VolumePercentage { get; set; } = 1f;

        internal bool IsBusy => _busy;

        internal void Play(float delay)
        {
            _busy = true;
            _delayLeft = delay;
            if (delay <= 0f)
            {
                VarAudio.Play();
            }
        }

        internal void Stop()
        {
            VarAudio.Stop();
            Finish();
        }

        private void Update()
        {
            if (!_busy)
            {
                return;
            }
            if (_delayLeft > 0f)
            {
                _delayLeft -= Time.unscaledDeltaTime;
                if (_delayLeft <= 0f)
                {
                    VarAudio.Play();
                }
                return;
            }
            if (!VarAudio.isPlaying)
            {
                Finish();
            }
        }

        private void Finish()
        {
            if (!_busy)
            {
                return;
            }
            _busy = false;
            _delayLeft = 0f;
            SoundFinished?.Invoke();
        }
    }

    /// <summary>The Master Audio manager: static calls that play, stop and set the volume of named sound groups.</summary>
    public class MasterAudio : MonoBehaviour
    {
        private const float PlaceholderSeconds = 0.5f;
        private const int PlaceholderRate = 44100;

        private sealed class Fade
        {
            public string Group;
            public float From, To, Duration, Elapsed;
            public Action Done;
            public bool StopAfter, ResetAfter;
        }

        private static MasterAudio _instance;
        private static readonly Dictionary<string, float> _groupVolumes = new Dictionary<string, float>();
        private static readonly List<Fade> _fades = new List<Fade>();
        private static float _masterVolume = 1f;

        static MasterAudio()
        {
            StandIn.Engine.Resetting += () =>
            {
                _instance = null;
                _groupVolumes.Clear();
                _fades.Clear();
                _masterVolume = 1f;
            };
            StandIn.Engine.Updating += TickFades;
        }

        private static MasterAudio Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<MasterAudio>();
                }
                return _instance;
            }
        }

        /// <summary>The master volume of every sound group (0..1), a factor on each variation's volume besides the group's.</summary>
        public static float MasterVolumeLevel
        {
            get => _masterVolume;
            set
            {
                _masterVolume = value;
                if (Instance == null)
                {
                    return;
                }
                foreach (var v in Instance.GetComponentsInChildren<SoundGroupVariation>(true))
                {
                    v.VarAudio.volume = GetVolume(v.transform.parent.name) * v.VolumePercentage * _masterVolume;
                }
            }
        }

        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1f, float? pitch = null,
            float delaySoundTime = 0f, string variationName = null, double? timeToSchedulePlay = null,
            bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            Debug.Log("sound " + sType);
            // Master Audio needs its manager object to be in the scene already and only reports an
            // error when it is missing, while here the first PlaySound makes a bare "MasterAudio"
            // object to hang groups under.
            if (Instance == null)
            {
                _instance = new GameObject("MasterAudio").AddComponent<MasterAudio>();
            }
            var variations = Variations(sType);
            // Master Audio itself builds no group at run time: a name with no sound group only
            // gets a warning that it cannot be found, and nothing plays. Here a name with no
            // variations gets a group child (reused if one already exists) and one placeholder
            // variation, so a call with no variationName always finds a variation to play.
            if (variations.Count == 0)
            {
                var go = new GameObject(sType);
                go.transform.SetParent(Group(sType) ?? NewGroup(sType), false);
                go.AddComponent<AudioSource>().clip =
                    AudioClip.Create(sType, (int)(PlaceholderSeconds * PlaceholderRate), 1, PlaceholderRate, false);
                variations.Add(go.AddComponent<SoundGroupVariation>());
            }
            var chosen = variationName != null
                ? variations.Find(v => v.name == variationName)
                : variations.Find(v => !v.IsBusy) ?? variations[0];
            if (chosen == null)
            {
                return null;
            }
            if (chosen.IsBusy)
            {
                chosen.Stop();
            }
            chosen.VolumePercentage = volumePercentage;
            chosen.VarAudio.volume = GetVolume(sType) * volumePercentage * _masterVolume;
            if (pitch.HasValue)
            {
                chosen.VarAudio.pitch = pitch.Value;
            }
            chosen.Play(delaySoundTime);
            return new PlaySoundResult { ActingVariation = chosen };
        }

        public static void StopAllOfSound(string sType)
        {
            foreach (var v in Variations(sType))
            {
                v.Stop();
            }
        }

        public static void SetGroupVolume(string sType, float volumeLevel)
        {
            _groupVolumes[sType] = volumeLevel;
            foreach (var v in Variations(sType))
            {
                v.VarAudio.volume = volumeLevel * v.VolumePercentage * _masterVolume;
            }
        }

        public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime, Action completionCallback = null,
            bool willStopAfterFade = false, bool willResetVolumeAfterFade = false)
        {
            _fades.RemoveAll(f => f.Group == sType);
            var fade = new Fade
            {
                Group = sType, From = GetVolume(sType), To = newVolume, Duration = fadeTime, Done = completionCallback,
                StopAfter = willStopAfterFade, ResetAfter = willResetVolumeAfterFade
            };
            if (fadeTime <= 0f)
            {
                EndFade(fade);
                return;
            }
            _fades.Add(fade);
        }

        private static float GetVolume(string sType) => _groupVolumes.TryGetValue(sType, out var v) ? v : 1f;

        private static void TickFades()
        {
            foreach (var fade in _fades.ToArray())
            {
                fade.Elapsed += Time.unscaledDeltaTime;
                if (fade.Elapsed >= fade.Duration)
                {
                    _fades.Remove(fade);
                    EndFade(fade);
                }
                else
                {
                    SetGroupVolume(fade.Group, Mathf.Lerp(fade.From, fade.To, fade.Elapsed / fade.Duration));
                }
            }
        }

        private static void EndFade(Fade fade)
        {
            SetGroupVolume(fade.Group, fade.To);
            if (fade.StopAfter)
            {
                StopAllOfSound(fade.Group);
            }
            if (fade.ResetAfter)
            {
                SetGroupVolume(fade.Group, fade.From);
            }
            fade.Done?.Invoke();
        }

        private static Transform Group(string sType)
        {
            var ma = Instance;
            return ma != null ? ma.transform.Find(sType) : null;
        }

        private static Transform NewGroup(string sType)
        {
            var group = new GameObject(sType).transform;
            group.SetParent(Instance.transform, false);
            return group;
        }

        private static List<SoundGroupVariation> Variations(string sType)
        {
            var group = Group(sType);
            return group != null ? new List<SoundGroupVariation>(group.GetComponentsInChildren<SoundGroupVariation>(true))
                : new List<SoundGroupVariation>();
        }
    }
}

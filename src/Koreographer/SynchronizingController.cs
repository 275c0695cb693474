/*
 * Runs the delay calibration screen: the player taps along to a beat, each tap's offset from the
 * current or previous counted beat is stored, and once enough recent offsets agree the average is
 * saved as the device delay and a Continue button is enabled. CountBeats advances the beat
 * counter, and RegisterContinuedBeat turns a tap time into a delay, keeps the most recent delays,
 * and checks them against their average. Each failed check widens the accepted range a little and
 * hides Continue after a second unless a later check succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using core.configs;
using core.utilities;
using Game;
using DG.Tweening;
using Game.UI;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace Koreographer
{
    public class SynchronizingController : MonoBehaviour
    {
        public bool ReadyToSynch;
        /// <summary>
        /// Because the in-range count starts at -1, ContinuedBeats + 1 delays must fall within
        /// range, e.g. 6 of them for the default 5.
        /// </summary>
        public int ContinuedBeats = 5;
        public int MaxDelays = 7;
        /// <summary>
        /// Half-width of the accepted window around the average; grows by AddedRange after each
        /// failed check until it reaches MaxRangeAverage.
        /// </summary>
        public float RangeAverage = .035f;
        public TextMeshProUGUI DelayValue;

        public UIOptionSelectorBase ExitBtnSelector;
        public UIOptionSelectorBase SynchBtnSelector;
        public UIOptionSelectorBase ContinueBtnSelector;
        public Button ContinueBtn;
        public Image ContinueBtnImage;
        public GameObject BeatRepresentationPrefab;
        public GameObject BeatAssistancePrefab;
        public GameObject BeatHolder;
        public SynchScreen SynchScreen;
        public List<float> PlayerDelays = new List<float>();
        public Transform BeatBtn;
        public Animator ContinueImgAnimator;
        public bool CanBeat;
        public bool ActiveToSynch;
        public bool ContinueEnabled;
        
        private GameManager _gameManager;
        private InputManager _inputManager;
        private ClipController _clipCtrl;
        
        const float MaxRangeAverage = 0.07f;
        const float AddedRange = 0.003f;
        
        private float _lastDelay;
        private float _lastTime;
        private int _beats;
        private bool _firstSynchDone;
        private Vector3 _positionToSpawn;
        private ObjectReference _objectReference;
        
        #region Starting Scripts
        private void Start()
        {
            _clipCtrl = GetComponent<ClipController>();
            _objectReference = Finder.FindObjectReference();
            
            // Starts the lead-in and sets SamplesPerUnit the same way RhythmEnemyController does
            // for a theme.
            _clipCtrl.InitializeLeadIn();
            _objectReference.SynchKoreo = SonicBloom.Koreo.Koreographer.Instance.GetKoreographyAtIndex(0);
            _clipCtrl.SamplesPerUnit = _clipCtrl.SampleRate / _clipCtrl.NoteSpeed;
            
            _inputManager = Finder.FindInputManager();
            _gameManager = Finder.FindGameManager();
            _inputManager.BasicAttackPressed = false;
            _gameManager.SetSceneOn();
            
            // Synch starts selected and Continue starts hidden; taps only count while Synch is
            // selected.
            SynchBtnSelector.SelectExternal();
            
            HideContinueBtn();
            
            CanBeat = false;
        }

        private void HideContinueBtn()
        {
            if (ContinueBtnSelector.AmISelected)
            {
                // Selection is moved off Continue to its left neighbour before Continue is
                // disabled.
                ContinueBtnSelector.SelectOption(ContinueBtnSelector.SelectLeft.PointerEnter);
            }

            SynchScreen.HideSuccessTitle();
            ContinueBtn.interactable = false;
            ContinueBtnImage.raycastTarget = false;
            ContinueEnabled = false;
            ContinueImgAnimator.enabled = false;

            ExitBtnSelector.SelectLeft = null;
            SynchBtnSelector.SelectRight = null;
            ExitBtnSelector.StartSelected = false;
            SynchBtnSelector.StartSelected = true;
            ContinueBtnSelector.StartSelected = false;
            
            ContinueBtnSelector.enabled = false;
            ContinueBtnSelector.SelectExternal();
        }
        
        private void ShowContinueBtn()
        {
            // Can be called twice in one check, from the exact-count case and from
            // SynchronizeDevice; this guard keeps the animation from restarting.
            if(ContinueEnabled)
            {
                return;    
            }
            
            SynchScreen.ShowSuccessTitle();
            ContinueBtn.interactable = true;
            ContinueBtnImage.raycastTarget = true;
            ContinueEnabled = true;
            ContinueImgAnimator.enabled = true;
            
            ContinueImgAnimator.Play("continueImg_On");
            
            // Links Exit and Synch to Continue so the selection can move onto it; HideContinueBtn
            // unlinks them.
            ExitBtnSelector.SelectLeft = ContinueBtnSelector;
            SynchBtnSelector.SelectRight = ContinueBtnSelector;
            
            ContinueBtnSelector.enabled = true;
            
        }

        private IEnumerator WaitAndEnableContinue()
        {
            var startTime = Time.time;

            while (Time.time < startTime + 0.1f)
            {
                yield return null;
            }
            
            ContinueBtnSelector.StartSelected = true;
            ContinueBtnSelector.enabled = true;
            ContinueBtnSelector.SelectExternal();
        }
        #endregion
        
        public void StartBeatSynch()
        {
            ReadyToSynch = true;
            StartCoroutine(SynchScreen.HideFirstPart());
            // Beat visuals later spawn here, so this must run before CreateBeatRepresentations.
            _positionToSpawn = BeatBtn.position;
        }

        public void CreateBeatRepresentations()
        {
            RegularSynch();
        }
        
        public void CountBeats()
        {
            _beats++;
            
            Debug.Log("BEAT  " + _beats);
        }

        public void RegisterContinuedBeat(float time)
        {
            if (!CanBeat || !SynchBtnSelector.AmISelected)
            {
                return;
            }
            Debug.Log("TIME: ----- " + time);
            // E.g. 5 beats counted and a tap at 4.12 give 0.88, which GetDelay re-bases to 0.12
            // against the previous beat.
            var fixTime = GetDelay(time);
            
            // Takes the integer part, whatever the culture's decimal mark.
            var wholeSeconds = fixTime.ToString(CultureInfo.InvariantCulture).Split('.')[0];

            // Delays from 1 up to just under 2 are reduced by one, e.g. 1.05 becomes 0.05.
            if (wholeSeconds == "1")
            {
                fixTime -= 1;
            }
            
            DelayValue.text = TextUtils.GetDelayText(System.Math.Round(fixTime, 3).ToString(CultureInfo.InvariantCulture));
            
            PlayerDelays.Add(fixTime);

            // The average is taken before ArrangeDelays trims the list, so up to MaxDelays + 1
            // values take part.
            var currentAverage = CalculateAverage();
            
            CheckIfEnoughDelays(currentAverage);
            ArrangeDelays();
        }

        public void SynchEventExternal()
        {
            core.EventDispatcher.OnSynchronize();
        }
        #region Old Methods You May never know what they did
        

        private void FirstSynch()
        {
            var beatAnimation = Instantiate(BeatAssistancePrefab, _positionToSpawn, Quaternion.identity, BeatHolder.transform).GetComponent<SynchBeatAnimation>();
            StartCoroutine(beatAnimation.AnimateBeatVisualAssist());

            _firstSynchDone = true;
        }
        
        private void RegularSynch()
        {
            if (!SynchBtnSelector.AmISelected)
            {
                return;
            }
            
            var beatAnimation = Instantiate(BeatRepresentationPrefab, _positionToSpawn, Quaternion.identity, BeatHolder.transform).GetComponent<SynchBeatAnimation>();
            SynchScreen.FlickrSymbol();
           
            StartCoroutine(beatAnimation.AnimateBeatRepresentation());
        }
        #endregion

        private float CalculateAverage()
        {
            return PlayerDelays.Average();
        }

        private void CheckIfEnoughDelays(float average)
        {   
            if(PlayerDelays.Count < ContinuedBeats)
                return;

            var numberSynched = -1;
            
            for (var i = 0; i < PlayerDelays.Count; i++)
            {
                if (IsInRange(PlayerDelays[i], average))
                {
                    numberSynched++;
                }
            }

            // Only a count of exactly ContinuedBeats shows Continue here; the branch below also
            // shows it through SynchronizeDevice when Synch is selected.
            if (numberSynched == ContinuedBeats)
            {
                ShowContinueBtn();
            }
                
            
            if (numberSynched >= ContinuedBeats)
            {
                SynchronizeDevice();
            }
            else
            {
                AddRange();
                StartCoroutine(DisableContinueOption());
            }
        }

        private bool IsInRange(float currentDelay, float currentAverage)
        {
            var lowerEnd = currentAverage - RangeAverage;
            var upperEnd = currentAverage + RangeAverage;
            
            // Bounds are exclusive; e.g. average 0.1 with range 0.035 accepts delays strictly
            // between 0.065 and 0.135.
            return currentDelay > lowerEnd && currentDelay < upperEnd;
        }

        private void AddRange()
        {
            // From the default 0.035 this stops after about a dozen widenings, at around 0.071.
            if (RangeAverage >= MaxRangeAverage)
                return;
            
            RangeAverage += AddedRange;
        }
        
        private void ArrangeDelays()
        {
            if(PlayerDelays.Count <= MaxDelays)
                return;
            // One delay is added per call, so removing the oldest one keeps the list at MaxDelays.
            PlayerDelays.RemoveAt(0);
        }

        private void SynchronizeDevice()
        {
            if (!SynchBtnSelector.AmISelected)
            {
                return;
            }

            // DisableContinueOption clears this flag and checks it again after its wait.
            _gameManager.Synchronized = true;
            
            var average = CalculateAverage();
            DelayValue.text = TextUtils.GetDelayText(System.Math.Round(average, 3).ToString(CultureInfo.InvariantCulture));
            
            ShowContinueBtn();
            // The average of the recent delays, not the latest one, is stored.
            Settings.SaveDeviceDelay(average);
        }
        
        private IEnumerator DisableContinueOption()
        {
            // When not synchronized the coroutine only waits a frame before going on.
            if (!_gameManager.Synchronized)
            {
                yield return null;
            }

            _gameManager.Synchronized = false;
            var startTime = Time.time;
            
            while (Time.time < startTime + 1f)
            {
                yield return null;
            }
            
            // A success during the wait sets Synchronized again and keeps Continue visible.
            if (!_gameManager.Synchronized)
            {
                HideContinueBtn();
            }
        }

        #region Math
        private float GetDelay(float time)
        {
            // Distance from the current beat count; a distance between 0.6 and 1.001 is measured
            // from the previous beat instead.
            var delay = System.Math.Abs(_beats - time);

            if (delay > 0.6f && delay <= 1.001f)
            {
                delay = System.Math.Abs(_beats - 1 - time);
            }

            return delay;
        }
        #endregion
    }
}

/*
 * Turns the text events of the active song's "Master" Koreography track into lists of beat times,
 * then walks a beat clock each frame and fires whatever is scheduled on the beat that comes due.
 * GetMasterTrack must run first: it fetches the clip controller and beat length, empties every
 * schedule and parses the events. StartTiming then arms the clock that Update advances. Each due
 * beat goes through CheckModifier, which raises dispatcher events for song end, game end,
 * countdowns, finish line and speed, drops bombs and starts cone resizes. The sprite animator's
 * completion callback carries out a resize by moving the current size one step per clip until it
 * meets the target.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Code.Scripts.Game.UI;
using core.utilities;
using DG.Tweening;
using Game;
using Koreographer;
using Music;
using SonicBloom.Koreo;
using UnityEngine;

namespace Radar
{
    public class CompassModifier : MonoBehaviour
    {
        public ThemeReferencer ThemeReferencer;
        public NextTheme NextTheme;
        /// <summary>
        /// Collider extents for the current cone. ChangeConeSize replaces it with one of the five
        /// configured cones, and SetParameters copies it into the collider points.
        /// </summary>
        public Vector2 Size = core.configs.Cones.Cone4;
        public BombShower BombShower;
        public FinishLineBehavior FinishLineBehavior;
        public tk2dSpriteAnimator SpriteAnimator;
        /// <summary>
        /// Prefix of the animation clip names for the current size, built as "Compass" plus
        /// _currentSizeCone, e.g. "Compass3" for the starting size.
        /// </summary>
        public string CompassType;
        /// <summary>
        /// Time in seconds of the last bomb event parsed from the track; each bomb entry overwrites
        /// it in track order.
        /// </summary>
        public float BombTime;
        /// <summary>
        /// Set to true when an "updatespeed" beat comes due; nothing in this class clears it.
        /// </summary>
        public bool SpeedChanged;

        /// <summary>
        /// Cone size the animator is showing now; it moves one step at a time towards
        /// _finalSizeCone as clips finish.
        /// </summary>
        private int _currentSizeCone = 3;
        private int _finalSizeCone;

        private List<KoreographyEvent> _masterEvents = new List<KoreographyEvent>();
        /// <summary>
        /// All schedules are keyed by beat time rounded to three decimals, the same rounding Update
        /// applies, so a due beat is found by exact decimal equality. The dictionaries hold one
        /// value per time, so two speed entries or two cone entries at the same rounded time make
        /// Add throw.
        /// </summary>
        private readonly Dictionary<decimal, int> _masterSizeTimes = new Dictionary<decimal, int>();
        private readonly Dictionary<decimal, float> _masterSpeedTimes = new Dictionary<decimal, float>();
        private readonly List<decimal> _masterSpeedChangeTime = new List<decimal>();
        private readonly List<decimal> _masterBombTimes = new List<decimal>();
        private readonly List<decimal> _masterEndSongTime = new List<decimal>();
        private readonly List<decimal> _masterUnplayableTime = new List<decimal>();
        private readonly List<decimal> _masterFinishedSongTime = new List<decimal>();
        private readonly List<decimal> _masterEndGame = new List<decimal>();
        
        private readonly List<decimal> _masterCounter3 = new List<decimal>();
        private readonly List<decimal> _masterCounter2 = new List<decimal>();
        private readonly List<decimal> _masterCounter1 = new List<decimal>();
        private readonly List<decimal> _masterCounter0 = new List<decimal>();
        private readonly List<decimal> _masterFinishLine = new List<decimal>();
        private readonly List<decimal> _masterTransitionNote = new List<decimal>();

        /// <summary>
        /// Starts at zero, so the first action fires once _passedTime goes above zero.
        /// </summary>
        private decimal _nextActionTime = 0.0m;
        private decimal _passedTime;
        /// <summary>
        /// Beat length set by GetMasterTrack; Update advances _nextActionTime by this much once per
        /// due beat.
        /// </summary>
        private decimal _timeBetweenBeats;
        /// <summary>
        /// Gate for Update: StartTiming sets it, and an end-song beat clears it.
        /// </summary>
        private bool _songStarted;

        private PolygonCollider2D _compassCollider;
        private ClipController _clipCtrl;
        private GameManager _gameManager;

        private void Start()
        {
            _compassCollider = GetComponent<PolygonCollider2D>();
            _gameManager = FindObjectOfType<GameManager>();
            
            // The completion callback drives cone resizing: each transition or idle clip that ends
            // decides which clip plays next.
            SpriteAnimator.AnimationCompleted = AnimationCompleted;
            
            SetCompassType();
        }
        
        private void SetCompassType() => CompassType = "Compass" + _currentSizeCone;

        public void GetMasterTrack()
        {
            // _clipCtrl is set here and not in Start, so StartTiming, which reads it, must only
            // run after this method.
            _clipCtrl = Finder.FindClipController();
            _timeBetweenBeats = _clipCtrl.BeatLengthInSeconds;
            
            // The active song index picks the Koreography, and its "Master" track holds every
            // scheduled event for that song.
            var koreography = ThemeReferencer.KoreographyThemes[NextTheme.ActiveSong];
            var masterTrack = koreography.GetTrackByID("Master");
            _masterEvents = masterTrack.GetAllEvents();
            // Emptying the schedules first stops a previous song's times from firing, and stops
            // the dictionaries from throwing when the same time is added again.
            ClearMasterTimes();


            if (_masterEvents.Count != 0)
            {
                AssignTimeChanges();
            }
        }

        private void ClearMasterTimes()
        {
            _masterSizeTimes.Clear();
            _masterSpeedTimes.Clear();
            _masterSpeedChangeTime.Clear();
            _masterBombTimes.Clear();
            _masterEndSongTime.Clear();
            _masterUnplayableTime.Clear();
            _masterFinishedSongTime.Clear();
            _masterEndGame.Clear();
            
            _masterCounter3.Clear();
            _masterCounter2.Clear();
            _masterCounter1.Clear();
            _masterCounter0.Clear();
            _masterFinishLine.Clear();
            _masterTransitionNote.Clear();
        }

        private void Update()
        {
            if (!_songStarted)
            {
                return;
            }

            // The frame time is converted to decimal so the running clock compares exactly with
            // the decimal schedule times.
            _passedTime += (decimal) Time.deltaTime;
            // At most one beat is handled per frame: the next action time moves forward one beat,
            // is rounded to three decimals and is checked. With a 0.5 s beat, StartTiming sets
            // _passedTime to -0.5. After 0.5 s of play the clock passes 0, _nextActionTime becomes
            // 0.5 and beat 0.5 is checked, so each beat time t is checked once t seconds have
            // passed.
            if (_passedTime > _nextActionTime)
            {
                _nextActionTime += _timeBetweenBeats;
                var comparisonTime = Math.Round(_nextActionTime, 3);
                CheckModifier(comparisonTime);
            }
        }

        /// <summary>
        /// The clip controller converts each event's position to a beat time in seconds. The time
        /// is rounded to three decimals to match Update, and only events that carry text are
        /// parsed.
        /// </summary>
        private void AssignTimeChanges()
        {
            for (var i = 0; i < _masterEvents.Count; ++i)
            {
                var koreographyEvent = _masterEvents[i];
                var time = _clipCtrl.GetBeatTimeInDecimal(koreographyEvent);
                time = Math.Round(time, 3);
                if (koreographyEvent.HasTextPayload())
                {
                    DecomposeString(time, koreographyEvent.GetTextValue());
                }
            }
        }

        /// <summary>
        /// Parses one text payload split on ';'. A single keyword such as "endsong" or "counter3"
        /// adds the time to its list and returns. Any other payload is read as three segments,
        /// speed, cone and bomb, each split on '_'. A first token of "none" leaves that part out.
        /// For example, "speed_x1.5;cone_2;bomb" schedules speed 1.5, cone size 2 and a bomb at
        /// this time.
        /// </summary>
        private void DecomposeString(decimal time, string value)
        {
            var decomposed = value.Split(";"[0]);

            switch (decomposed[0])
            {
                case "endsong":
                    _masterEndSongTime.Add(time);
                    return;
                case "endgame":
                    _masterEndGame.Add(time);
                    return;
                case "updatespeed":
                    _masterSpeedChangeTime.Add(time);
                    return;
                case "unplayable":
                    _masterUnplayableTime.Add(time);
                    return;
                case "finishedSong":
                    _masterFinishedSongTime.Add(time);
                    return;
                
                case "counter3":
                    _masterCounter3.Add(time);
                    return;
                case "counter2":
                    _masterCounter2.Add(time);
                    return;
                case "counter1":
                    _masterCounter1.Add(time);
                    return;
                case "counter0":
                    _masterCounter0.Add(time);
                    return;
                
                case "showFinishLine":
                    _masterFinishLine.Add(time);
                    return;
                case "transitionNote":
                    _masterTransitionNote.Add(time);
                    return;
            }

            // The keywords handled above never reach this point, so only a first segment that
            // contains '_' or "none" goes on to the compound parse; any other unknown keyword is
            // dropped without a log.
            if (decomposed[0] != "endsong" && decomposed[0] != "updatespeed" && decomposed[0] != "unplayable"
                                           && !decomposed[0].Contains("_") && !decomposed[0].Contains("none"))
            {
                return;
            }

            // The payload needs at least three segments. A speed or cone segment that is not
            // "none" also needs a part after '_'.
            var speed = decomposed[0].Split("_"[0]);
            var cone = decomposed[1].Split("_"[0]);
            var bomb = decomposed[2].Split("_"[0]);

            // A malformed compound payload is logged with its time and skipped whole, so none of
            // its speed, cone or bomb parts are stored.
            if (ErrorTypoChecker(speed, cone, bomb))
            {
                Debug.LogError("Hay un fallo de sintaxis en el tiempo " + time + " con valor " + value);
                return;
            }

            if (speed[0] != "none")
            {
                // The speed value is whatever follows the first "x", e.g. "speed_x1.5" gives 1.5
                // with a dot for the decimal mark on every device. When no x is present, IndexOf
                // gives -1 and the whole segment is parsed. A parse failure stores 0.
                var charIndex = speed[1].IndexOf("x", StringComparison.CurrentCulture);
                float.TryParse(speed[1].Substring(charIndex + 1), NumberStyles.Float, CultureInfo.InvariantCulture,
                    out var result);
                _masterSpeedTimes.Add(time, result);
            }

            if (cone[0] != "none")
            {
                // int.TryParse uses the current culture here. A value that does not parse, such as
                // a digit with letters around it, is stored as 0.
                int.TryParse(cone[1], out var result);
                _masterSizeTimes.Add(time, result);
            }

            // Each bomb entry also moves the finish line: SetFinishLine gets its time before the
            // time is scheduled.
            if (bomb[0] == "none") return;

            BombTime = (float) time;
            FinishLineBehavior.SetFinishLine((float) time);
            _masterBombTimes.Add(time);
        }

        /// <summary>
        /// Returns true when the payload is malformed. That is the case when a segment's first
        /// token holds neither its keyword nor "none", or when the cone number contains none of the
        /// digits 1 to 5. All tests are substring matches, not exact comparisons.
        /// </summary>
        private static bool ErrorTypoChecker(IReadOnlyList<string> speed, IReadOnlyList<string> cone,
            IReadOnlyList<string> bomb)
        {
            var speedCorrect = speed[0].Contains("speed") || speed[0].Contains("none");
            var coneCorrect = cone[0].Contains("cone") || cone[0].Contains("none");

            var coneNumber = true;

            if (cone[0].Contains("cone"))
            {
                coneNumber = cone[1].Contains("1") ||
                             cone[1].Contains("2") ||
                             cone[1].Contains("3") ||
                             cone[1].Contains("4") ||
                             cone[1].Contains("5");
            }
            
            
            var bombCorrect = bomb[0].Contains("bomb") || bomb[0].Contains("none");

            return !speedCorrect || !coneCorrect || !bombCorrect || !coneNumber;
        }

        /// <summary>
        /// Runs every check for one beat in a fixed order. The end-song check comes first and stops
        /// the clock, but the remaining checks still run for this same beat.
        /// </summary>
        private void CheckModifier(decimal compareTime)
        {
            CheckSongEndedTime(compareTime);
            CheckGameEndedTime(compareTime);
            CheckUnplayableTime(compareTime);
            CheckFinishedSong(compareTime);
            CheckSpeedTime(compareTime);
            CheckSpeedChangeTime(compareTime);
            CheckSizeTime(compareTime);
            CheckBombTimes(compareTime);
            CheckCounter3(compareTime);
            CheckCounter2(compareTime);
            CheckCounter1(compareTime);
            CheckCounter0(compareTime);
            CheckFinishLine(compareTime);
            CheckTransitionNote(compareTime);
        }

        /// <summary>
        /// The clock stops even when the game has already ended; GameHasEnded only gates the event
        /// raised by CallEndSong.
        /// </summary>
        private void CheckSongEndedTime(decimal compareTime)
        {
            if (_masterEndSongTime.Contains(compareTime))
            {
                _songStarted = false;
                CallEndSong();
            }
        }

        private void CheckGameEndedTime(decimal compareTime)
        {
            if (_masterEndGame.Contains(compareTime))
                CallEndGame();
        }

        private void CheckUnplayableTime(decimal compareTime)
        {
            if (_masterUnplayableTime.Contains(compareTime))
                MakeUnplayable();
        }

        private void CheckFinishedSong(decimal compareTime)
        {
            if (_masterFinishedSongTime.Contains(compareTime))
                SendFinishedSong();
        }

        /// <summary>
        /// The stored value goes to the dispatcher as it is, so a speed that failed to parse is
        /// sent as 0.
        /// </summary>
        private void CheckSpeedTime(decimal compareTime)
        {
            if (_masterSpeedTimes.ContainsKey(compareTime))
                ChangeDataSpeed(_masterSpeedTimes[compareTime]);
        }

        private void CheckSpeedChangeTime(decimal compareTime)
        {
            if(_masterSpeedChangeTime.Contains(compareTime))
                ChangeMetronomeSpeed();
        }

        /// <summary>
        /// A due cone entry starts a resize towards that size; the animation then reaches it over
        /// several clips.
        /// </summary>
        private void CheckSizeTime(decimal compareTime)
        {
            if (_masterSizeTimes.ContainsKey(compareTime)) 
                ChangeConeSize(_masterSizeTimes[compareTime]);
        }

        private void CheckBombTimes(decimal compareTime)
        {
            if (_masterBombTimes.Contains(compareTime))
                ActivateBomb(compareTime);
        }
        
        private void CheckCounter3(decimal compareTime)
        {
            if (_masterCounter3.Contains(compareTime))
                core.EventDispatcher.OnShowCountdown(3);
        }
        
        private void CheckCounter2(decimal compareTime)
        {
            if (_masterCounter2.Contains(compareTime))
                core.EventDispatcher.OnShowCountdown(2);
        }
        
        private void CheckCounter1(decimal compareTime)
        {
            if (_masterCounter1.Contains(compareTime))
                core.EventDispatcher.OnShowCountdown(1);
        }
        
        private void CheckCounter0(decimal compareTime)
        {
            if (_masterCounter0.Contains(compareTime))
                core.EventDispatcher.OnShowCountdown(0);
        }
        
        /// <summary>
        /// The finish line is not shown once the game has ended. The countdown, speed, speed-change
        /// and transition-note checks have no such gate.
        /// </summary>
        private void CheckFinishLine(decimal compareTime)
        {
            if (_gameManager.GameHasEnded)
                return;
            
            if (_masterFinishLine.Contains(compareTime))
                core.EventDispatcher.OnSetFinishLine();
        }

        private void CheckTransitionNote(decimal compareTime)
        {
            if (_masterTransitionNote.Contains(compareTime))
                core.EventDispatcher.OnTransitionNote();
        }

        /// <summary>
        /// CallEndSong, CallEndGame, MakeUnplayable and SendFinishedSong each return without
        /// raising their event once GameHasEnded is true.
        /// </summary>
        private void CallEndSong()
        {
            if (_gameManager.GameHasEnded)
                return;
            
            core.EventDispatcher.OnSongEnded();
        }

        private void CallEndGame()
        {
            if (_gameManager.GameHasEnded)
                return;

            core.EventDispatcher.OnGameEnded();
        }

        private void MakeUnplayable()
        {
            if (_gameManager.GameHasEnded)
                return;
            
            core.EventDispatcher.OnUnplayable();
        }

        private void SendFinishedSong()
        {
            if (_gameManager.GameHasEnded)
                return;
            
            core.EventDispatcher.OnFinishedSongPayload();
        }

        private void ChangeDataSpeed(float speed)
        {
            core.EventDispatcher.OnSpeedChange(speed);
        }

        private void ChangeMetronomeSpeed()
        {
            SpeedChanged = true;
        }

        /// <summary>
        /// Stores the target and builds the first transition clip name from the current size before
        /// anything changes. It then sets Size and the collider for the target at once and starts
        /// the clip chain that AnimationCompleted continues. A size outside 1 to 5 matches no case:
        /// Size and the collider stay as they were, while the target still changes.
        /// </summary>
        private void ChangeConeSize(int size)
        {
            _finalSizeCone = size;

            var animation = BuildAnimationString();
            
            switch (size)
            {
                case 1:
                    Size = core.configs.Cones.Cone1;
                    SetParameters("compass1");
                    break;
                case 2:
                    Size = core.configs.Cones.Cone2;
                    SetParameters("compass2");
                    break;
                case 3:
                    Size = core.configs.Cones.Cone3;
                    SetParameters("compass3");
                    break;
                case 4:
                    Size = core.configs.Cones.Cone4;
                    SetParameters("compass4");
                    break;
                case 5:
                    Size = core.configs.Cones.Cone5;
                    SetParameters("compass5");
                    break;
            }

            PlayTransitionAnim(animation);
        }

        /// <summary>
        /// Transition clips are named by the lower of the two sizes they join. Shrinking from 3
        /// plays "Compass2_Transition", and growing from 3 plays "Compass3_Transition". When the
        /// target equals the current size, that size's own transition plays.
        /// </summary>
        private string BuildAnimationString()
        {
            if (_currentSizeCone > _finalSizeCone)
            {
                return "Compass" + (_currentSizeCone - 1) + "_Transition";
            }
            
            return CompassType + "_Transition";
        }

        private void PlayTransitionAnim(string anim) => SpriteAnimator.Play(anim);

        /// <summary>
        /// Steps the resize one clip at a time. From 3 to 5: "Compass3_Transition" ends, the size
        /// becomes 4 and "Compass4_Idle" plays. That idle is not the target, so
        /// "Compass4_Transition" plays. When it ends, the size becomes 5 and "Compass5_Idle" plays,
        /// which ends the chain. From 3 to 1, the size drops by one at each clip end.
        /// </summary>
        private void AnimationCompleted(tk2dSpriteAnimator sprite, tk2dSpriteAnimationClip clip)
        {
            // The chain stops when an idle clip whose name contains the target number finishes;
            // this is a substring test on the clip name.
            if (clip.name.Contains(_finalSizeCone.ToString()) && clip.name.Contains("_Idle"))
            {
                return;
            }
            
            if (clip.name.Contains("_Transition"))
            {
                UpdateAnimationValues(true);
                SpriteAnimator.Play(CompassType + "_Idle");
            }
            else
            {
                UpdateAnimationValues(false);
                SpriteAnimator.Play(CompassType + "_Transition");
            }
        }

        /// <summary>
        /// Moves _currentSizeCone one step towards the target and rebuilds CompassType. A shrink
        /// steps after any clip. A grow steps only after a transition clip, so the idle played in
        /// between leaves the size as it is.
        /// </summary>
        private void UpdateAnimationValues(bool goingUp)
        {
            if (_currentSizeCone == _finalSizeCone)
            {
                SetCompassType();
                return;
            }
            
            if (_currentSizeCone > _finalSizeCone)
            {
                _currentSizeCone--;
            }
            else if (goingUp)
            {
                _currentSizeCone++;
            }

            SetCompassType();
        }

        /// <summary>
        /// Skipped once the game has ended; otherwise it shows the bomb and has the game manager
        /// explode a generic bomb.
        /// </summary>
        private void ActivateBomb(decimal compareTime)
        {
            if (_gameManager.GameHasEnded)
                return;

            BombShower.ShowBomb();

            _gameManager.ExplodeGenericBomb(false);
        }
        
        /// <summary>
        /// Writes Size.x and Size.y into the x of the collider's first two points, so the collider
        /// needs at least two points. The array is assigned back so the collider takes the new
        /// values.
        /// </summary>
        private void SetParameters(string spriteName)
        {
            var myPoints = _compassCollider.points;

            myPoints[0].x = Size.x;
            myPoints[1].x = Size.y;

            _compassCollider.points = myPoints;
        }

        /// <summary>
        /// Arms the beat clock. Starting _passedTime one beat below zero offsets the step in Update
        /// that moves ahead one beat before comparing. GetMasterTrack must have run, because
        /// _clipCtrl is set there.
        /// </summary>
        public void StartTiming()
        {
            _passedTime = -_clipCtrl.BeatLengthInSeconds;
            _nextActionTime = 0.0m;
            _songStarted = true;
        }
    }
}

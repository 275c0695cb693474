/*
 * Keeps the player's score and perfect-hit spree during play, turning each enemy hit into points,
 * spree progress, tier multipliers and the HUD feedback for them. Start subscribes to game events
 * that rebind scene objects, reset state and enable play after the countdown. A hit enters through
 * CalculateScoreType or SetScoreType, flows through SetScoreEnemy and UpdateScoreOnScreen, and
 * ends in CheckPerfectSpree, which adds the spree bonus through ManageMultipliers and refreshes
 * the spree label through ShowSpreeText. PerfectSpree, AddedSpreeScore and SpreeMinimum together
 * decide whether a spree is running and which tier it has reached. A broken spree runs
 * ShowFailedSpree, a flashing sequence and then StopSpree, and star or shield bonuses are counted
 * up on screen by CountTo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Code.Scripts.Game.UI;
using core;
using core.configs;
using core.objects;
using core.utilities;
using DG.Tweening;
using Enemies;
using Game;
using Game.UI;
using Music;
using Radar;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// One instance per scene; most of its state is rebuilt by SetNewScene whenever SonarScene
    /// loads.
    /// </summary>
    public class ScoreManager : MonoBehaviour
    {
        /// <summary>
        /// Each value is both a hit quality and the base score it is worth when the enemy's sector
        /// is neither 1 nor 2. CalculateScoreType divides the collider radius by the number of
        /// values, which is three.
        /// </summary>
        public enum ScoreSections
        {
            EXCELLENT = 10,
            GOOD = 5,
            ANY = 7
        }

        /// <summary>
        /// Totals and best chain for the current run; SetNewScene sets them back to zero.
        /// </summary>
        public int TotalGoods;
        public int TotalPerfects;
        public int MaxChain;

        /// <summary>
        /// This is the minimum ammount to enter in spree.
        /// </summary>
        public int SpreeMinimum;

        /// <summary>
        /// This variable is used for the ammount of spree added on top of SpreeMinimum.
        /// </summary>
        public int AddedSpreeScore;

        /// <summary>
        /// Added on top of the caller's amount by AddBombScore.
        /// </summary>
        public int BombScore;
        /// <summary>
        /// Count of perfect hits in the current chain. A spree is running only while it is greater
        /// than SpreeMinimum, and StopSpree sets it back to zero.
        /// </summary>
        public int PerfectSpree;
        /// <summary>
        /// Multiplied by the enemy's sector in SetScoreArcBodies.
        /// </summary>
        public int EnemyBBodiesScore;
        public float PerfectMargin;
        public float GoodMargin;
        public bool OnSpree;
        /// <summary>
        /// Grows by _addedTensionPerUnit for each spree hit at tier x2 or above, until it reaches
        /// about 0.37.
        /// </summary>
        public float Tension;
        /// <summary>
        /// 1 means the star is active and 2 means it is disabled; DisableStar changes it only while
        /// play is enabled.
        /// </summary>
        public int StarState;
        public float DestroyedTutorialEnemies;
        public float DestroyedDualTutorialEnemies;

        /// <summary>
        /// Thresholds compared with SpreeMinimum + AddedSpreeScore, entering the x2, x3 and x4
        /// tiers respectively. Hitting one of them exactly also shows the tier tag.
        /// </summary>
        private const int DoubleSpreeNum = 24;
        private const int TripleSpreeNum = 49;
        private const int QuadrupleSpreeNum = 99;
        /// <summary>
        /// A spree total of this size or more grants one spree shield, at most once per spree.
        /// </summary>
        private const int MaxSpreeTension = 100;
        /// <summary>
        /// Current tier, from 0 (no multiplier) up to 4. ManageMultipliers only runs its tier-entry
        /// work when this value changes.
        /// </summary>
        private int _currentMultiplier;

        private ObjectReference _objectReference;
        private GameManager _gameManager;
        private PlayerManager _playerManager;
        private NextTheme _nextTheme;
        private RadarBase _radarBase;
        private StarSpreeManager _starSpreeManager;
        private ShieldIcon _shieldIcon;

        private TextMeshProUGUI _scoreText;
        private TextMeshProUGUI _highscoreText;
        private TextMeshProUGUI _spreeScoreText;
        private TextMeshProUGUI _spreeMultiplierScoreText;
        private TextMeshProUGUI _spreeMultiplierScoreTag;
        private GameObject _spreeGlow1;
        private GameObject _spreeGlow2;
        private GameObject _spreeGlow3;
        private Image _glow1Sprite;
        private Image _glow2Sprite;
        private Image _glow3Sprite;
        /// <summary>
        /// Number of digits in the spree number, which picks glow 1, 2 or 3.
        /// </summary>
        private int _activeGlow;
        /// <summary>
        /// Set when a failure flash starts, so only the first completion of the fail sequence stops
        /// the spree.
        /// </summary>
        private bool _onFlicker;
        /// <summary>
        /// Created once in SetNewScene; HideSpreeText appends its fades to this same sequence on
        /// every call.
        /// </summary>
        private Sequence _hideSequence;

        public Dictionary<string, int> PlayerScores = new Dictionary<string, int>();
        /// <summary>
        /// Base score of the last scored enemy. It is stored before CheckPerfectSpree runs, because
        /// ManageMultipliers multiplies it.
        /// </summary>
        private int _currentAddedScore;
        private float _addedTensionPerUnit;
        /// <summary>
        /// Time the spree label has been visible; Update hides the label after 2 seconds without a
        /// new spree hit.
        /// </summary>
        private float _elapsedTimeShowingSpree;

        private bool _hidingSpree;
        private bool _showingSpree;
        /// <summary>
        /// Guards against counting the same dual kill twice within half a second.
        /// </summary>
        private bool _killedDualD;
        /// <summary>
        /// Quality of the last graded hit: 1 for good and 2 for perfect. SetKilledDualD reads it to
        /// choose 5 or 10 points; 0 means nothing is awarded.
        /// </summary>
        private int _dualDScoreSector;
        /// <summary>
        /// Reused for every graded hit, so grading allocates nothing new.
        /// </summary>
        private readonly EnemyInfo _enemyInfo = new EnemyInfo();
        private bool _tagShowing;
        private const float MaxTension = 0.9f;
        private int _lastMaxChain;
        private int _lastMultiplier;
        /// <summary>
        /// Makes the tier sound and achievement fire only once after the tier differs from the last
        /// one entered.
        /// </summary>
        private bool _uppedSpreeMultiplier;
        private string _doubleSpreeTag;
        private string _tripleSpreeTag;
        private string _quadrupleSpreeTag;
        /// <summary>
        /// Becomes true only when the countdown reaches zero. Until then, hits build no spree and
        /// DisableStar does nothing.
        /// </summary>
        private bool _playable;
        /// <summary>
        /// Set when the spree shield is granted; StopSpree clears it so the next spree can earn
        /// another.
        /// </summary>
        private bool _obtainedShield;

        private void Start()
        {
            // These handlers are removed again in OnDestroy; the lists there and here must match
            // so a destroyed instance is not called.
            EventDispatcher.SceneChangeEvent += SetNewScene;
            EventDispatcher.EnemyDDualDestroyedEvent += SetKilledDualD;
            EventDispatcher.UnplayableEvent += ResetDefaultData;
            EventDispatcher.SongEndedEvent += ResetPlusData;
            EventDispatcher.ShowCountdownEvent += SetPlayableOn;
            EventDispatcher.MusicPauseEvent += HideSpreeText;
            // Runs once straight away, because the first scene is already loaded before any
            // scene-change event fires.
            SetNewScene();
        }

        private void OnDestroy()
        {
            EventDispatcher.SceneChangeEvent -= SetNewScene;
            EventDispatcher.EnemyDDualDestroyedEvent -= SetKilledDualD;
            EventDispatcher.UnplayableEvent -= ResetDefaultData;
            EventDispatcher.SongEndedEvent -= ResetPlusData;
            EventDispatcher.ShowCountdownEvent -= SetPlayableOn;
            EventDispatcher.MusicPauseEvent -= HideSpreeText;
        }

        private void Update()
        {
            // The idle timer only runs in the main play scene and while the spree label is
            // visible.
            if (_gameManager.OnScene != "SonarScene" || !_showingSpree) return;

            // While a hide is under way the timer is frozen, so HideSpreeText is not triggered
            // again.
            if (!_hidingSpree) _elapsedTimeShowingSpree += Time.deltaTime;
            if (_elapsedTimeShowingSpree >= 2f && !_hidingSpree)
            {
                _elapsedTimeShowingSpree = 0f;
                HideSpreeText();
            }
        }

        private void SetNewScene()
        {
            // Managers are looked up again on every scene change, because the objects from the
            // previous scene are gone.
            _gameManager = FindObjectOfType<GameManager>();
            _playerManager = FindObjectOfType<PlayerManager>();
            _objectReference = Finder.FindObjectReference();
            _gameManager.SetSceneOn();
            // Outside SonarScene the method stops here, so the HUD references below and the run
            // counters keep their earlier values; UpdateScore skips the Tutorial scene for the
            // same reason.
            if (_gameManager.OnScene != "SonarScene") return;
            _shieldIcon = FindObjectOfType<ShieldIcon>();
            _starSpreeManager = FindObjectOfType<StarSpreeManager>();
            // The three tier tags are localized labels with an exclamation mark added.
            _doubleSpreeTag = LocalizationManager.DictionaryLanguages["tagFirst"] + "!";
            _tripleSpreeTag = LocalizationManager.DictionaryLanguages["tagScnd"] + "!";
            _quadrupleSpreeTag = LocalizationManager.DictionaryLanguages["tagThird"] + "!";
            _nextTheme = FindObjectOfType<NextTheme>();
            _radarBase = Finder.FindRadarBase();

            _scoreText = _objectReference.ScoreValueHUD.GetComponent<TextMeshProUGUI>();
            _spreeScoreText = _objectReference.SpreeScoreValue.GetComponent<TextMeshProUGUI>();
            _spreeMultiplierScoreText = _objectReference.SpreeScoreMultiplierValue.GetComponent<TextMeshProUGUI>();
            _spreeMultiplierScoreTag = _objectReference.SpreeScoreMultiplierTag.GetComponent<TextMeshProUGUI>();

            _spreeGlow1 = _objectReference.SpreeGlow1;
            _spreeGlow2 = _objectReference.SpreeGlow2;
            _spreeGlow3 = _objectReference.SpreeGlow3;
            _glow1Sprite = _spreeGlow1.GetComponent<Image>();
            _glow2Sprite = _spreeGlow2.GetComponent<Image>();
            _glow3Sprite = _spreeGlow3.GetComponent<Image>();

            AddedSpreeScore = 0;
            _currentMultiplier = 0;
            StarState = 1;
            Tension = 0f;
            _activeGlow = 1;
            // With this step, Tension reaches its cap of about 0.37 after roughly 74 spree hits at
            // tier x2 or above.
            _addedTensionPerUnit = 0.005f;
            _hideSequence = DOTween.Sequence();
            _elapsedTimeShowingSpree = 0f;
            _hidingSpree = _showingSpree = false;
            _killedDualD = false;
            _tagShowing = false;
            OnSpree = false;
            _dualDScoreSector = 0;
            TotalGoods = TotalPerfects = MaxChain = 0;
            _lastMaxChain = 0;
            PerfectSpree = 0;
            _playable = false;
            _obtainedShield = false;
            // Every run in the play scene starts with one shield, which AddShieldPoints later
            // turns into points.
            Shields.CurrentShields = 1;
            DestroyedDualTutorialEnemies = 0;
            DestroyedTutorialEnemies = 0;
        }

        public void ReactivateStar()
        {
            StarState = 1;
            _starSpreeManager.ResetStats();
        }

        private void SetPlayableOff()
        {
            HideSpreeText();
            _playable = false;
        }

        private void SetPlayableOn(int counter)
        {
            // The countdown event fires once per number, and only the final zero enables play.
            if (counter != 0) return;
            _playable = true;
            _playerManager.SetPlayabilityOn();
        }

        public void CalculateScoreType(EnemyBehavior enemy)
        {
            // This enemy type scores as a perfect-spree hit in the ANY section with no distance
            // grading.
            if (enemy.EnemyType == "BeatR") 
                SetScoreType(enemy, ScoreSections.ANY, 1);
            else
            {
                var centerOfCircle = _objectReference.MetronomeDetector.CollidingPoint;
                var enemyCenter = enemy.ReturnColliderCenter();
                // Example: a collider radius of 0.9 split into three sections gives 0.3 per
                // section.
                var sectionLength = enemy.ColliderRadius.x / Enum.GetValues(typeof(ScoreSections)).Length;

                _enemyInfo.Point = centerOfCircle;
                _enemyInfo.EnemyCenter = enemyCenter;
                _enemyInfo.SectionLength = sectionLength;

                AddEnemyScore(_enemyInfo, enemy);
            }
        }

        private void SetKilledDualD()
        {
            if (_killedDualD) return;
            _killedDualD = true;
            DestroyedDualTutorialEnemies++;
            // A sector of 0 means no graded hit yet, so only the spree count and the displayed
            // score change.
            if (_dualDScoreSector == 1) 
                _playerManager.Score += 5;
            if (_dualDScoreSector == 2) 
                _playerManager.Score += 10;
            PerfectSpree++;
            UpdateScore();
            // Clears the guard after 0.5 s, so a later dual kill can be counted again.
            StartCoroutine(SetKilledDualFalse());
        }

        private IEnumerator SetKilledDualFalse()
        {
            var startTime = Time.time;
            // Polls Time.time each frame instead of waiting for a fixed delay.
            while (Time.time < startTime + 0.5f)
            {
                yield return null;
            }

            _killedDualD = false;
        }

        private void AddEnemyScore(EnemyInfo enemyInfo, EnemyBehavior enemy)
        {
            // The good margin is tested first, so an enemy that passes both tests counts as good.
            // One that passes neither gets no score, and _dualDScoreSector keeps its previous
            // value.
            if (EnemiesHelper.CheckDistanceToCenter(enemyInfo, GoodMargin))
            {
                _dualDScoreSector = 1;
                AddGood();
                SetScoreType(enemy, ScoreSections.GOOD, 0);
            }
            else if (EnemiesHelper.CheckDistanceToCenter(enemyInfo, PerfectMargin) ||
                     EnemiesHelper.CheckDistanceToCenter(enemyInfo, 0))
            {
                _dualDScoreSector = 2;
                AddPerfect();
                SetScoreType(enemy, ScoreSections.EXCELLENT, 1);
            }
        }

        public void SetScoreType(EnemyBehavior enemy, ScoreSections section, int spree)
        {
            // In the tutorial, enemies other than the head and body parts are counted for tutorial
            // progress, and hits add nothing to the player's score.
            if (_gameManager.OnScene == "Tutorial")
            {
                if (enemy.EnemyBTag != "head" && enemy.EnemyBTag != "body")
                {
                    DestroyedTutorialEnemies++;
                    EventDispatcher.OnBeatKilled(enemy);
                }

                SetScoreEnemy(enemy, section, true);
            }
            else
            {
                // Only hits passed with spree 1 (perfect or ANY) extend the chain; good hits leave
                // it unchanged.
                if (spree == 1) PerfectSpree += spree;
                SetScoreEnemy(enemy, section, false);
            }
        }

        private void SetScoreEnemy(EnemyBehavior enemy, ScoreSections section, bool onTutorial)
        {
            var sector = enemy.Sector;

            var score = SetScoreBySector(sector, (int) section, enemy.EnemyType);
            // The kill is counted for achievements even in the tutorial.
            AchievementsManager.AddEnemyKills();

            if (onTutorial)
            {
                // The spree check still runs in the tutorial through UpdateScoreOnScreen, although
                // the base score is not added.
                UpdateScoreOnScreen(enemy, score);
                return;
            }

            _playerManager.Score += score;
            UpdateScoreOnScreen(enemy, score);
        }

        /// <summary>
        /// Chooses the base points from the section and the enemy's sector. ANY gives 1/4/7,
        /// EXCELLENT gives 6/8/10 and GOOD gives 2/3/5 for sector 1, sector 2 and any other sector.
        /// For example, a perfect hit on a sector 2 enemy is worth 8.
        /// </summary>
        private int SetScoreBySector(int enemySector, int section, string enemyType)
        {
            var score = section;
            switch (section)
            {
                case (int) ScoreSections.ANY:
                {
                    switch (enemySector)
                    {
                        case 1:
                            score = 1;
                            break;
                        case 2:
                            score = 4;
                            break;
                    }

                    break;
                }
                default:
                {
                    switch (enemySector)
                    {
                        case 1:
                            score = section == (int) ScoreSections.EXCELLENT ? 6 : 2;
                            break;
                        case 2:
                            score = section == (int) ScoreSections.EXCELLENT ? 8 : 3;
                            break;
                    }

                    break;
                }
            }

            return score;
        }

        public void SetScoreArcBodies(int enemySector)
        {
            // Example: with EnemyBBodiesScore 3, a sector 2 body adds 6.
            _playerManager.Score += EnemyBBodiesScore * enemySector;
            UpdateScore();
        }

        public void DisableStar()
        {
            // A miss during the countdown does not cost the star.
            if (!_playable) return;
            StarState = 2;
        }

        public bool IsStarActive()
        {
            return StarState == 1;
        }

        public void AddStarPoints()
        {
            const float duration = 0.75f;
            
            // The star bonus is a flat 100000, counted up on screen over 0.75 s.
            var totalScore = _playerManager.Score + 100000;
            StartCoroutine(CountTo(totalScore, duration, true));
        }

        public void AddShieldPoints()
        {
            const float duration = 0.75f;
            
            // Example: 3 shields left are worth 30000.
            var finalScore = Shields.CurrentShields * 10000;
            var totalScore = _playerManager.Score + finalScore;
            StartCoroutine(CountTo(totalScore, duration, false));
        }

        private IEnumerator CountTo(int target, float duration, bool comesFromStar)
        {
            var start = _playerManager.Score;
            // Each frame moves the score part of the way. Example: from 1000 toward 101000, at
            // 0.375 s of 0.75 s the score shows 51000.
            for (float timer = 0; timer < duration; timer += Time.deltaTime)
            {
                var progress = timer / duration;
                _playerManager.Score = (int) Mathf.Lerp(start, target, progress);
                _scoreText.text = TextUtils.GetScoreNoFormat(_playerManager.Score.ToString());
                yield return null;
            }

            // The loop stops before progress reaches 1, so the exact target is set afterwards.
            _playerManager.Score = target;
            UpdateScore();
            // After the count-up, the star or shield icon is reset. A star bonus while the shields
            // are full also starts the shield's added-points display.
            StartCoroutine(comesFromStar ? _starSpreeManager.ResetStar() : _shieldIcon.ResetShieldIcon());
            if (comesFromStar && _playerManager.IsShieldFull()) _shieldIcon.StartAddedPoints();
        }

        private void ShowSpreeText(bool added)
        {
            // Failures and additions only affect the label while a spree is running.
            if (!OnSpree) return;
            if (added)
            {
                // AddedSpreeScore is raised here, after CheckPerfectSpree has already scored this
                // hit from the old value.
                _lastMaxChain++;
                SetMaxChain();
                AddedSpreeScore++;
            }

            // Example: SpreeMinimum 5 with 3 added shows "+8".
            var totalSpree = SpreeMinimum + AddedSpreeScore;
            _spreeScoreText.text = "+" + totalSpree;
            AddShieldOnMaelstrom(totalSpree);
            // Failure path: turns the label, the multiplier text and, when shown, the tag to the
            // failure colour, reddens the glow and starts the flash that ends the spree.
            if (!added)
            {
                _onFlicker = true;
                _gameManager.ResetCameraSize();
                _spreeScoreText.color = Colors.LineAttack.IdleShot2;
                // The multiplier text only exists from tier x2 upward, so it only flashes from
                // there.
                if (AddedSpreeScore + SpreeMinimum >= DoubleSpreeNum)
                {
                    _spreeMultiplierScoreText.color = Colors.LineAttack.IdleShot2;
                    if (_tagShowing) _spreeMultiplierScoreTag.color = Colors.LineAttack.IdleShot2;
                }

                SetGlowRed();
                DoFailSequences();
                AudioHelper.LaunchTheme("Spree_Lost");
            }
            else
            {
                // A new spree hit restarts the 2 second idle timer and cancels a pending hide.
                _hidingSpree = false;
                _elapsedTimeShowingSpree = 0f;
                DoFadesOnTexts();
                ScoreBounces();
            }
        }

        private void AddShieldOnMaelstrom(int spree)
        {
            // Grants the shield once per spree, the first time the total reaches 100.
            if (_obtainedShield || spree < MaxSpreeTension) return;
            _shieldIcon.AddSpreeShield();
            _obtainedShield = true;
            _starSpreeManager.SetShield();
        }

        private void ScoreBounces()
        {
            ScoreBounceUp(_spreeScoreText);
        }

        private void DoFailSequences()
        {
            var sequenceScoreText =  DOTween.Sequence();
            sequenceScoreText.Append(_spreeScoreText.DOFade(1, 0.15f));
            sequenceScoreText.Append(_spreeScoreText.DOFade(0, 0.15f));
            // Four passes of 0.3 s each, about 1.2 s in total. The callback is part of the looped
            // sequence, so it can fire after each pass.
            sequenceScoreText.SetLoops(4);
            sequenceScoreText.AppendCallback(HideFailedSpree);
            
            if (AddedSpreeScore + SpreeMinimum >= DoubleSpreeNum)
            {
                var sequenceMultiplierText =  DOTween.Sequence();
                sequenceMultiplierText.Append(_spreeMultiplierScoreText.DOFade(1, 0.15f));
                sequenceMultiplierText.Append(_spreeMultiplierScoreText.DOFade(0, 0.15f));
                sequenceMultiplierText.SetLoops(4);

                if (_tagShowing)
                {
                    var sequenceMultiplierTag =  DOTween.Sequence();
                    // The tag only flashes up to 0.25 alpha, keeping it dimmer than the texts.
                    sequenceMultiplierTag.Append(_spreeMultiplierScoreTag.DOFade(0.25f, 0.15f));
                    sequenceMultiplierTag.Append(_spreeMultiplierScoreTag.DOFade(0, 0.15f));
                    sequenceMultiplierTag.SetLoops(4);
                }
            }

            // The glow fades over 1.1 s, slightly faster than the 1.2 s flash.
            if (_activeGlow == 1) _glow1Sprite.DOFade(0, 1.1f);
            else if (_activeGlow == 2) _glow2Sprite.DOFade(0, 1.1f);
            else _glow3Sprite.DOFade(0, 1.1f);
        }

        private void DoFadesOnTexts()
        {
            // Marks the label as visible so Update starts counting toward the automatic hide.
            _showingSpree = true;
            _spreeScoreText.DOFade(1, 0.15f);
        }

        private void HideSpreeText()
        {
            // Also called when the music pauses, which hides the spree label without ending the
            // spree.
            _hidingSpree = true;
            _showingSpree = false;

            // The score text fades first over 0.35 s, then the active glow over 0.1 s.
            if (_activeGlow == 1)
                _hideSequence.Append(_spreeScoreText.DOFade(0, 0.35f)).Append(_glow1Sprite.DOFade(0, 0.1f));
            else if (_activeGlow == 2)
                _hideSequence.Append(_spreeScoreText.DOFade(0, 0.35f)).Append(_glow2Sprite.DOFade(0, 0.1f));
            else
                _hideSequence.Append(_spreeScoreText.DOFade(0, 0.35f)).Append(_glow3Sprite.DOFade(0, 0.1f));
        }

        public void ShowFailedSpree()
        {
            ShowSpreeText(false);
            // Losing the spree also costs the star, but only while play is enabled.
            DisableStar();
        }

        private void HideFailedSpree()
        {
            // _onFlicker makes sure the fail sequence stops the spree only once, even if it
            // completes again.
            if (!_onFlicker) return;
            _onFlicker = false;
            StopSpree();
        }

        public void StopSpree()
        {
            // Clearing the flag lets the next spree earn another shield once it reaches 100.
            if (_obtainedShield) _obtainedShield = false;
            EventDispatcher.OffConeSpree();
            HideSpreeText();
            // Setting the chain to zero means the next CheckPerfectSpree finds PerfectSpree at or
            // below SpreeMinimum and reports that no spree is running.
            PerfectSpree = AddedSpreeScore = 0;
        }

        private void SelectGlow(int spreeNum)
        {
            // Digit count of spreeNum: 7 gives 1, 42 gives 2 and 150 gives 3. Values of 1000 or
            // more give 4, which no case handles, so the glows are left as they are.
            var digits = Math.Floor(Math.Log10(spreeNum) + 1);
            _activeGlow = (int) digits;
            switch (_activeGlow)
            {
                case 1:
                    _glow1Sprite.DOFade(1, 0.2f);
                    _glow1Sprite.DOColor(Color.white, 0.1f);
                    _spreeGlow1.SetActive(true);
                    _spreeGlow2.SetActive(false);
                    _spreeGlow3.SetActive(false);
                    break;
                case 2:
                    _glow2Sprite.DOFade(1, 0.2f);
                    _glow2Sprite.DOColor(Color.white, 0.1f);
                    _spreeGlow2.SetActive(true);
                    _spreeGlow1.SetActive(false);
                    _spreeGlow3.SetActive(false);
                    break;
                case 3:
                    _glow3Sprite.DOFade(1, 0.2f);
                    _glow3Sprite.DOColor(Color.white, 0.1f);
                    _spreeGlow3.SetActive(true);
                    _spreeGlow2.SetActive(false);
                    _spreeGlow1.SetActive(false);
                    break;
            }
        }

        private void SetGlowRed()
        {
            // Only the glow chosen by the last SelectGlow turns red.
            switch (_activeGlow)
            {
                case 1:
                    _glow1Sprite.DOColor(Colors.FailSpree, 0.3f);
                    break;
                case 2:
                    _glow2Sprite.DOColor(Colors.FailSpree, 0.3f);
                    break;
                case 3:
                    _glow3Sprite.DOColor(Colors.FailSpree, 0.3f);
                    break;
            }
        }

        public void AddBombScore(int plusScore)
        {
            // Adds both the caller's amount and the fixed BombScore.
            _playerManager.Score += plusScore;

            _playerManager.Score += BombScore;
        }

        private void UpdateScoreOnScreen(EnemyBehavior enemy, int addedScore)
        {
            _currentAddedScore = addedScore;
            // When a spree is running, the enemy's Score is set to 99 instead of its base points.
            // _currentAddedScore must be stored first, because CheckPerfectSpree reads it.
            enemy.Score = CheckPerfectSpree() ? QuadrupleSpreeNum : addedScore;
        }

        private void DrawBombScoreOnScreen(int addedScore)
        {
        }

        private Vector3 GetScorePosition(EnemyBehavior enemy)
        {
            // Enemies in quarters 1 and 2 get the label farther out than those in the other
            // quarters. Example: at distance 200 in quarter 1 it is placed 750 from the center.
            var plusPositionFromCenter = enemy.Quarter < 3 ? 550f : 400f;
            // For the checkpoints (0<x<2), we need to add an extra space.
            if (enemy.PositionInRadar.x >= 0 && enemy.PositionInRadar.x < 2) plusPositionFromCenter = 450f;

            return RadarUtils.PlaceOnRadar(_radarBase.GetCenter(), enemy.AngleInRadar,
                enemy.DistanceFromCenter + plusPositionFromCenter);
        }

        public void UpdateScore()
        {
            // The tutorial keeps its own score display, so the HUD text is left alone.
            if(_gameManager.OnScene == "Tutorial") return;
            _scoreText.text = TextUtils.GetScoreNoFormat(_playerManager.Score.ToString());
            ScoreBounceUp(_scoreText);
        }

        private bool CheckPerfectSpree()
        {
            // Returns false without touching spree state until the countdown has ended.
            if (!_playable)
            {
                return false;
            }
            
            // Example: with SpreeMinimum 5, the sixth perfect in a row is the first to start a
            // spree.
            if (PerfectSpree <= SpreeMinimum)
            {
                OnSpree = false;
                _lastMaxChain = 0;
                return false;
            }

            OnSpree = true;
            _spreeScoreText.color = Colors.White;
            if (_spreeScoreText.color == Colors.White)
                SelectGlow(SpreeMinimum - 1 + AddedSpreeScore);
            var totalSpree = AddedSpreeScore + SpreeMinimum;
            if (totalSpree >= DoubleSpreeNum)
            {
                _spreeMultiplierScoreText.DOColor(Colors.White, 0.45f);
                // Tension and the camera size grow only up to about 0.37, and only from tier x2
                // upward.
                if (Tension < 0.3699998f)
                {
                    Tension += _addedTensionPerUnit;
                    _gameManager.ChangeCameraSize();
                }
            }
            
            ManageTagShow(totalSpree);
            var score = totalSpree + 1; // Add the +1, as the next beat would be the multiple.
            // Below tier x2 the hit adds total + 1. Example: a total of 8 adds 9. From x2 upward
            // the multiplied value replaces it.
            var spreeNum = ManageMultipliers(); // if spreeNum = 0, it means we are not on multiplier. 
            if (spreeNum != 0)
                _playerManager.Score += spreeNum;
            else
                _playerManager.Score += score;

            // Runs after the bonus, so the increment of AddedSpreeScore affects only the next hit.
            ShowSpreeText(true);
            EventDispatcher.OnPerfectSpree();
            return true;
        }

        private void ManageTagShow(int spreeTotal)
        {
            switch (spreeTotal)
            {
                // The tag appears only when the total equals a threshold exactly, so it shows once
                // per tier entry.
                case DoubleSpreeNum:
                case TripleSpreeNum:
                case QuadrupleSpreeNum:
                    _spreeMultiplierScoreTag.DOColor(Colors.WhiteTransSpree, 0.45f);
                    _tagShowing = true;
                    // The tag fades after 2 s; the flag clears after 3 s, once the 0.65 s fade has
                    // finished.
                    StartCoroutine(HideTag());
                    StartCoroutine(SetHideTag());
                    break;
            }
        }

        private IEnumerator HideTag()
        {
            var startTime = Time.time;
            while (Time.time < startTime + 2)
            {
                yield return null;
            }

            _spreeMultiplierScoreTag.DOFade(0, 0.65f);
        }

        private IEnumerator SetHideTag()
        {
            var startTime = Time.time;
            while (Time.time < startTime + 3)
            {
                yield return null;
            }

            _tagShowing = false;
        }

        /// <summary>
        /// Returns 0 below tier x2, or the tier number times (AddedSpreeScore + last base score).
        /// Example: SpreeMinimum 5, 20 added and a base score of 8 give a total of 25, tier x2, and
        /// 2 × 28 = 56 points.
        /// </summary>
        private int ManageMultipliers()
        {
            var tempSpreeWithAdded = AddedSpreeScore + _currentAddedScore;
            var finalScore = 0;
            var textMultiplier = 0.275f;

            var totalSpree = AddedSpreeScore + SpreeMinimum;
            // The streak achievements are checked on every spree hit, whatever the tier.
            ManageAchievementStreaks(totalSpree);
            // Tiers are tested from highest to lowest, so only the highest reached applies.
            if (totalSpree >= QuadrupleSpreeNum)
            {
                // This is to achieve an adding effect when ir goes over
                if (_currentMultiplier != 4)
                {
                    _currentMultiplier = 4;
                    // Only entering tier x4 raises the cone spree event; StopSpree raises its
                    // counterpart.
                    SetConeOnSpree();
                    UpdateMultiplierFlag(_currentMultiplier);

                    if (!_uppedSpreeMultiplier)
                    {
                        AudioHelper.LaunchTheme("x4_Spree");
                        // Achievement keys are stored in PlayerPrefs, so each achievement unlocks
                        // once per device. A missing key reads as 0.
                        if (PlayerPrefs.GetInt("StairwayToHeaven") == 0)
                        {
                            AchievementsManager.UnlockAchievement("StairHeaven");
                            PlayerPrefs.SetInt("StairwayToHeaven", 1);
                            AchievementsManager.AddNewAchievementCompleted();
                        }

                        _uppedSpreeMultiplier = true;
                    }

                    _spreeMultiplierScoreText.text = "x4";
                    _spreeMultiplierScoreTag.text = _quadrupleSpreeTag;
                    // fontSharedMaterial is shared by every text using that font material, so the
                    // glow power applies to all of them.
                    _spreeMultiplierScoreTag.fontSharedMaterial.SetFloat(ShaderUtilities.ID_GlowPower,
                        textMultiplier);
                    // Remembering the tier lets UpdateMultiplierFlag tell a real tier change from
                    // a repeated one.
                    _lastMultiplier = _currentMultiplier;
                }

                finalScore = 4 * tempSpreeWithAdded;
            }
            else if (totalSpree >= TripleSpreeNum)
            {
                // This is to achieve an adding effect when ir goes over
                if (_currentMultiplier != 3)
                {
                    _currentMultiplier = 3;
                    UpdateMultiplierFlag(_currentMultiplier);

                    if (!_uppedSpreeMultiplier)
                    {
                        AudioHelper.LaunchTheme("x3_Spree");
                        if (PlayerPrefs.GetInt("ThatsAllRight") == 0)
                        {
                            AchievementsManager.UnlockAchievement("AllRight");
                            PlayerPrefs.SetInt("ThatsAllRight", 1);
                            AchievementsManager.AddNewAchievementCompleted();
                        }

                        _uppedSpreeMultiplier = true;
                    }

                    _spreeMultiplierScoreText.text = "x3";
                    _spreeMultiplierScoreTag.text = _tripleSpreeTag;
                    _spreeMultiplierScoreTag.fontSharedMaterial.SetFloat(ShaderUtilities.ID_GlowPower,
                        textMultiplier);
                    _lastMultiplier = _currentMultiplier;
                }

                finalScore = 3 * tempSpreeWithAdded;
            }
            else if (totalSpree >= DoubleSpreeNum)
            {
                // This is to achieve an adding effect when ir goes over
                if (_currentMultiplier != 2)
                {
                    _currentMultiplier = 2;
                    UpdateMultiplierFlag(_currentMultiplier);

                    if (!_uppedSpreeMultiplier)
                    {
                        AudioHelper.LaunchTheme("x2_Spree");
                        if (PlayerPrefs.GetInt("BornToRun") == 0)
                        {
                            AchievementsManager.UnlockAchievement("BornRun");
                            PlayerPrefs.SetInt("BornToRun", 1);
                            AchievementsManager.AddNewAchievementCompleted();
                        }

                        _uppedSpreeMultiplier = true;
                    }

                    _spreeMultiplierScoreText.text = "x2";
                    _spreeMultiplierScoreTag.text = _doubleSpreeTag;
                    _spreeMultiplierScoreTag.fontSharedMaterial.SetFloat(ShaderUtilities.ID_GlowPower,
                        textMultiplier);
                    _lastMultiplier = _currentMultiplier;
                }

                finalScore = 2 * tempSpreeWithAdded;
            }

            return finalScore;
        }

        private void SetConeOnSpree()
        {
            EventDispatcher.OnConeSpree();
        }

        private static void ManageAchievementStreaks(int currentSpree)
        {
            // Thresholds of 150, 200 and 300 are checked separately, so a big jump can unlock more
            // than one at once.
            if (currentSpree >= 150 && PlayerPrefs.GetInt("TossinAndTurnin") == 0)
            {
                AchievementsManager.UnlockAchievement("TossTurn");
                PlayerPrefs.SetInt("TossinAndTurnin", 1);
                AchievementsManager.AddNewAchievementCompleted();
            }

            if (currentSpree >= 200 && PlayerPrefs.GetInt("TrulyMadlyDeeply") == 0)
            {
                AchievementsManager.UnlockAchievement("MadDeep");
                PlayerPrefs.SetInt("TrulyMadlyDeeply", 1);
                AchievementsManager.AddNewAchievementCompleted();
            }

            if (currentSpree >= 300 && PlayerPrefs.GetInt("RollingInTheDeep") == 0)
            {
                AchievementsManager.UnlockAchievement("RollDeep");
                PlayerPrefs.SetInt("RollingInTheDeep", 1);
                AchievementsManager.AddNewAchievementCompleted();
            }
        }

        private void UpdateMultiplierFlag(int currentSpree)
        {
            // Re-entering the same tier as last time, for example after _currentMultiplier is
            // reset, leaves the flag set, so the tier sound does not play again.
            if (_lastMultiplier == currentSpree) return;
            _uppedSpreeMultiplier = false;
        }

        public void AddBodyPerfectSpree()
        {
            // Body parts extend the chain and can earn the spree bonus, but they add no base score
            // of their own.
            PerfectSpree++;
            CheckPerfectSpree();
        }

        private void ScoreBounceUp(TextMeshProUGUI text)
        {
            // A 0.1 s pulse: scales up to 1.4, then back to 1.
            text.DOScale(1.4f, 0.05f).OnComplete(() => { ScoreBounceDown(text); });
        }

        private void ScoreBounceDown(TextMeshProUGUI text)
        {
            text.DOScale(1f, 0.05f);
        }

        private void AddGood()
        {
            TotalGoods++;
        }

        private void AddPerfect()
        {
            TotalPerfects++;
        }

        private void SetMaxChain()
        {
            const int addedSpreeSum = 4;
            // The best chain is counted with four extra hits added. Example: 10 chained spree hits
            // record 14.
            var comparingSpree = _lastMaxChain + addedSpreeSum;
            if (MaxChain < comparingSpree)
            {
                MaxChain = comparingSpree;
            }
        }

        private void ResetDefaultData()
        {
            // Play is always disabled and the spree label hidden; the remaining spree state is
            // reset only in Default mode.
            SetPlayableOff();
            if (_gameManager.GetModePlaying() != "Default")
                return;

            AddedSpreeScore = _lastMaxChain = PerfectSpree = 0;
            // The label is emptied, so the next spree's first tier sets it again.
            _currentMultiplier = 0;
            
            _spreeMultiplierScoreText.text = "";
            _spreeMultiplierScoreTag.text = "";
            _spreeMultiplierScoreText.DOFade(0, 0.1f);
            _spreeMultiplierScoreTag.DOFade(0, 0.1f);
            _hidingSpree = _tagShowing = OnSpree = false;
            _activeGlow = 1;
            _glow1Sprite.DOFade(0, 0.1f);
            _glow2Sprite.DOFade(0, 0.1f);
            _glow3Sprite.DOFade(0, 0.1f);
            // Puts back the camera size that spree tension changed.
            _gameManager.ResetCameraSize();
        }

        private void ResetPlusData()
        {
            // In Plus mode, the star comes back after every song whose ActiveSong is below 11.
            if (_gameManager.GetModePlaying() != "Plus" ||
                _nextTheme.ActiveSong >= 11) return;
            ReactivateStar();
        }

        public void AddFinishLinePoints()
        {
            // Crossing the finish line is worth a flat 20000 points.
            _playerManager.Score += 20000;
            UpdateScore();
        }
    }
}

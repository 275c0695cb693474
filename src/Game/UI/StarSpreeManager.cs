/*
 * Runs the spree star icon's animations from the score manager's star state and handles star and
 * shield rewards. Update acts once per change of StarState: 0 hides the icon, 1 shows and bounces
 * it, and 2 plays the lost-star blink before hiding. On each UnplayableEvent, an active star adds
 * to SpreeStarsRecievedPlus and plays a reward animation. AddShield raises or refills shields and,
 * after a 2 s standby, shows the star again.
 */
using System.Collections;
using core.configs;
using core.utilities;
using DG.Tweening;
using Music;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class StarSpreeManager : MonoBehaviour
    {
        public int SpreeStarsRecievedPlus;

        public Sprite DisabledStar;

        public Sprite EnabledStar;

        public float RotationTime;

        public Code.Scripts.Game.UI.ShieldIcon ShieldIcon;

        public GameObject StarIconClone;

        private ScoreManager _scoreManager;

        private PlayerManager _playerManager;

        private GameManager _gameManager;

        private ObjectReference _objectReference;

        private NextTheme _nextTheme;

        private Image _starImage;

        /// <summary>
        /// One-shot guards for the three StarState cases. Once _enteredInactive is set, Update does
        /// nothing until ResetStats clears it.
        /// </summary>
        private bool _enteredActive, _enteredInactive, _enteredStart;

        private Animator _spreeAnimator;

        private Tween _rotationTween;

        /// <summary>
        /// Saved at Start so CheckExtraPoints can undo the endless spin from EndedShowAnim.
        /// </summary>
        private Quaternion _initialRotation;

        private Quaternion _initialLocalRotation;

        private bool _startedHiding;

        private const float _standbyTime = 2;

        private void Start()
        {
            _scoreManager = Finder.FindScoreManager();
            _playerManager = Finder.FindPlayerManager();
            _gameManager = Finder.FindGameManager();
            _nextTheme = FindObjectOfType<NextTheme>();
            _objectReference = Finder.FindObjectReference();
            _starImage = GetComponent<Image>();
            _spreeAnimator = GetComponent<Animator>();
            _starImage.sprite = EnabledStar;
            _initialRotation = transform.rotation;
            _initialLocalRotation = transform.localRotation;
            SpreeStarsRecievedPlus = 0;
            core.EventDispatcher.UnplayableEvent += CheckExtraPoints;
        }

        private void OnDestroy()
        {
            core.EventDispatcher.UnplayableEvent -= CheckExtraPoints;
        }

        private void Update()
        {
            if(_enteredInactive) return;

            int stateModifier = _scoreManager.StarState;
            switch(stateModifier)
            {
                case 0:
                    // Clearing the other flags here lets a later state 1 or 2 run its effects
                    // again.
                    if(_enteredStart) return;
                    _enteredStart = true;
                    _enteredActive = _enteredInactive = false;
                    HideFailedSpree();
                    break;

                case 1:
                    // A state 1 that follows state 2 is ignored until ResetStats clears
                    // _enteredInactive.
                    if(_enteredActive || _enteredInactive) return;
                    _enteredActive = true;
                    _enteredInactive = _enteredStart = false;
                    _starImage.DOFade(1, 0.25f);
                    _spreeAnimator.Play("iconspree_show");
                    StarBounceUp();
                    break;
                case 2:
                    if(_enteredInactive) return;
                    _enteredInactive = true;
                    _enteredActive = _enteredStart = false;
                    StarBounceUp();
                    // Bounce and blink run together: the scale tweens on the transform, the fade
                    // on the image.
                    StarDisableEffects();
                    break;
            }
        }

        public void ResetStats()
        {
            _enteredActive = false;
            _enteredInactive = false;
            _starImage.DOFade(1, 0.15f);
        }

        public void EndedShowAnim()
        {
            _spreeAnimator.Play("iconspree_idle");
            _starImage.sprite = EnabledStar;
            // Endless spin of -360 degrees per RotationTime; incremental loops keep adding
            // rotation without snapping back. A spin still running from an earlier show is killed.
            _rotationTween.Kill();
            _rotationTween = transform.DORotate(new Vector3(0, 0, -360), RotationTime, RotateMode.LocalAxisAdd)
                .SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
        }

        private void StarDisableEffects()
        {
            AudioHelper.LaunchTheme("Star_Lost", false, 1f, null, 0f, null, null, false, false);
            _starImage.DOColor(Colors.LineAttack.IdleShot, 0.25f);
            Sequence fadeSequence = DOTween.Sequence();
            fadeSequence.Append(_starImage.DOFade(1, 0.15f));
            fadeSequence.Append(_starImage.DOFade(0, 0.15f));
            // Three loops of 0.15 s fade in and 0.15 s fade out, about 0.9 s, and then the hide
            // animation plays.
            fadeSequence.SetLoops(3);
            fadeSequence.OnComplete(HideFailedSpree);
        }

        private void HideFailedSpree()
        {
            _spreeAnimator.Play("iconspree_hide");
        }

        public void EndedHideAnim()
        {
            _spreeAnimator.Play("iconspree_hidden");
            _starImage.sprite = DisabledStar;
        }

        private void CheckExtraPoints()
        {
            if(_scoreManager.IsStarActive())
            {
                SpreeStarsRecievedPlus++;
                // DOKill removes every tween targeting the transform, including the endless spin
                // and any running scale bounce, before the rotation is restored.
                transform.DOKill();
                transform.rotation = _initialRotation;
                transform.localRotation = _initialLocalRotation;
                StarIconClone.SetActive(true);
                // The reward animation depends on the mode: "addScoreAlt" in Default and
                // "addShield" in any other mode.
                _spreeAnimator.Play(_gameManager.GetModePlaying() == "Default" 
                    ? "iconspree_addScoreAlt" : "iconspree_addShield");
            }
            else if(_gameManager.GetModePlaying() == "Default" && _playerManager.IsShieldFull())
            {
                ShieldIcon.StartAddedPoints();
            }
        }

        public void AddShield()
        {
            // In Default mode with the next theme unlocked, no shield is given and the star is not
            // reset.
            if(_gameManager.GetModePlaying() == "Default" && _nextTheme.IsNextThemeUnlocked()) return;
            Debug.Log("entering here so whtf");
            SetShield();
            StartCoroutine(ResetStar());
        }

        public void SetShield()
        {
            // When GetShieldStatus equals CurrentShields, CurrentShields goes up by one; otherwise
            // RefillShield(0) is called. The tag then shows the new status, for example "x3".
            if(Shields.GetShieldStatus() == Shields.CurrentShields)
            {
                Shields.SetCurrentShields(Shields.CurrentShields + 1);
            }
            else Shields.RefillShield(0);

            _objectReference.ShieldTag.text = "x" + Shields.GetShieldStatus();
            // 0.15 s shake repeated four times, about 0.6 s in all.
            _objectReference.ShieldText.DOShakePosition(0.15f, new Vector3(10, 2.5f, 0), 7).SetLoops(4);
        }

        public void AddStarPoints()
        {
            _scoreManager.AddStarPoints();
        }

        public IEnumerator ResetStar()
        {
            float startTime = Time.time;
            // Waits _standbyTime (2 s) so the clone shown by CheckExtraPoints stays up before the
            // star reappears.
            while(Time.time < startTime + _standbyTime)
            {
                yield return null;
            }
            StarIconClone.SetActive(false);
            _spreeAnimator.Play("iconspree_show");
            StarBounceUp();
        }

        private void StarBounceUp()
        {
            // A 0.1 s pulse: scale to 1.25 in 0.05 s, then back to 1 in 0.05 s.
            transform.DOScale(1.25f, 0.05f).OnComplete(StarBounceDown);
        }

        private void StarBounceDown()
        {
            transform.DOScale(1, 0.05f);
        }
    }
}

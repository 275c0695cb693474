/*
 * Central static hub through which gameplay, menu, tutorial, remapping and network code notify
 * each other without holding references: each notification is a delegate type, a static event of
 * that type and a public raiser (On... or OffConeSpree). A sender calls the raiser, and every
 * handler subscribed to the matching event runs synchronously, in subscription order, on the
 * sender's thread before the call returns. Raisers use the null-conditional invoke, so raising an
 * event with no subscribers does nothing. Because the events are static, subscriptions outlive
 * scenes and objects until they are removed with -=, so every += needs a matching -=.
 */
using Enemies;
using JetBrains.Annotations;
using Rewired;
using UnityEngine;

namespace core {
    /// <summary>
    /// Only code inside this class can raise its events, so each notification needs three parts
    /// here: a delegate type, a static event and a public raiser, and adding one means adding all
    /// three. An event may be declared above its delegate type, because C# resolves member names
    /// across the whole class.
    /// </summary>
    public static class EventDispatcher {
        /// <summary>
        /// The arc notifications come in single and Double forms with separate events:
        /// OnArcBeingDestroyed raises only ArcBeingDestroyedEvent and OnArcBeingDestroyedDouble
        /// raises only ArcBeingDestroyedDoubleEvent, so a handler that must react to both has to
        /// subscribe to both.
        /// </summary>
        public delegate void ArcBeingDestroyed();

        public static event ArcBeingDestroyed ArcBeingDestroyedEvent;

        public delegate void ArcBeingDestroyedDouble();

        public static event ArcBeingDestroyedDouble ArcBeingDestroyedDoubleEvent;

        public delegate void AttackDoubleEnemies();

        public static event AttackDoubleEnemies AttackDoubleEnemiesEvent;

        public delegate void AttackDoubleHold(); //holding attack notification event

        public static event AttackDoubleHold AttackDoubleHoldEvent;

        public delegate void AttackDoubleReleased(); //holding attack was ended

        /// <summary>
        /// Raised by OnDoubleReleased, the counterpart of OnDoubleHold; when searching, note that
        /// this event's name starts with Enemy rather than Attack.
        /// </summary>
        public static event AttackDoubleReleased EnemyDoubleReleaseEvent;

        /// <summary>
        /// OnAttackEnemyBasic forwards the enemyType string unchanged and checks nothing, so a null
        /// or unexpected value reaches every handler as given; AttackEnemyC works the same way
        /// through OnAttackEnemyC.
        /// </summary>
        public delegate void AttackEnemyBasic(string enemyType); //enemy a attack notification event

        public static event AttackEnemyBasic AttackEnemyBasicEvent;

        public delegate void AttackEnemyC(string enemyType); //enemy c attack notification event

        public static event AttackEnemyC AttackEnemyCEvent;

        public delegate void AttackFailed(); //fail attacking event

        public static event AttackFailed AttackFailedEvent;

        public delegate void AttackHold(); //holding attack notification event

        public static event AttackHold AttackHoldEvent;

        public delegate void AttackSecondaryEnemies(); //enemy b attack notification event

        public static event AttackSecondaryEnemies AttackSecondaryEnemiesEvent;

        /// <summary>
        /// Autoplay and AutoplayPerfect carry the new on or off state as a bool, so handlers set
        /// their state from the argument rather than toggling it; OnAutoplay(true) hands true to
        /// every AutoplayEvent handler.
        /// </summary>
        public delegate void Autoplay(bool actived);

        public static event Autoplay AutoplayEvent;

        public delegate void AutoplayPerfect(bool actived);

        public static event AutoplayPerfect AutoplayPerfectEvent;

        /// <summary>
        /// BeatKilled, BeatKilledD and BeatMoved each pass the affected EnemyBehavior as the sender
        /// gave it; the D event is raised by OnBeatDKilled, whose name puts the D before Killed.
        /// </summary>
        public delegate void BeatKilled(EnemyBehavior beat);

        public static event BeatKilled BeatKilledEvent;

        public delegate void BeatKilledD(EnemyBehavior beat);

        public static event BeatKilledD BeatKilledDEvent;

        public delegate void BeatMoved(EnemyBehavior beat);

        public static event BeatMoved BeatMovedEvent;

        public delegate void BeatRelease(); //release from beat notification event

        public static event BeatRelease BeatReleaseEvent;

        public static event BeatTouch BeatTouchEvent;

        public delegate void BeatTouch(); //touching beat notification event

        public delegate void BuildArc(); //notifies Collider Factory to start processing building an arc

        public delegate void CancelAction();

        public delegate void CenterBomb();

        public delegate void CheckRemapDuplicate(Sprite spriteToCheck, Sprite oldSprite);

        public static event ArcDestroyed ArcDestroyedEvent;

        public static event BuildArc BuildArcEvent;

        public static event BuildColArc BuildColliderArcEvent;

        public static event CallChart CallChartEvent;

        public static event CancelAction CancelActionEvent;

        public static event CenterBomb CenterBombEvent;

        public static event CheckRemapDuplicate CheckRemapDuplicateEvent;

        public static event ConeOffSpree ConeOffSpreeEvent;

        public static event ConeOnSpree ConeOnSpreeEvent;

        public static event ConfirmEnter ConfirmEnterEvent;

        public delegate void Connection();

        public static event Connection ConnectionEvent;

        public delegate void ArcDestroyed(Transform arcElement); //notifies ColliderFactory that the arc is destroyed 

        public delegate void ShowColliders();

        public static event ShowColliders ShowCollidersEvent;
        
        /// <summary>
        /// OnBuildColliderArc hands the int pointer to handlers exactly as it receives it; this
        /// class gives it no range or meaning, so the sender and the handlers must agree on what it
        /// indexes.
        /// </summary>
        public delegate void BuildColArc(int pointer); //notifies Collider Factory to start processing building an arc

        public delegate void CallChart(int id);

        public delegate void ConeOffSpree();

        public delegate void ConeOnSpree();

        public delegate void ConfirmEnter(); //notifies the submit event

        public delegate void ControllerChangedOnRemap();

        public static event ControllerChangedOnRemap ControllerChangedOnRemapEvent;

        /// <summary>
        /// Unlike the other events, this one uses Rewired's PlayerActiveControllerChangedDelegate
        /// instead of a delegate declared here, so its handlers must match that Rewired signature.
        /// </summary>
        public static event Rewired.PlayerActiveControllerChangedDelegate ActiveControllerChangeEvent;

        /// <summary>
        /// Raised by OnEnemyHeadMiss, whose name drops the B; the Transform of the missed head is
        /// passed on as given.
        /// </summary>
        public static event EnemyBHeadMiss EnemyBHeadMissEvent;
        public delegate void EnemyBHeadMiss(Transform enemyHead); //notifies system that an enemy type b head was missed

        public static event EnemyBRelease EnemyBReleaseEvent;

        public static event EnemyBReleaseMid EnemyBReleaseMidEvent;

        /// <summary>
        /// The word order differs from its siblings here, with Double after Event.
        /// OnEnemyBReleaseOnMidDouble raises this event, while OnEnemyBReleaseOnMid raises only
        /// EnemyBReleaseMidEvent.
        /// </summary>
        public static event EnemyBReleaseMidDouble EnemyBReleaseMidEventDouble;

        public static event EnemyBTailDestroyed EnemyBTailDestroyedEvent;

        public static event EnemyDDualDestroyed EnemyDDualDestroyedEvent;

        public delegate void EnemyBRelease();

        public delegate void EnemyBReleaseMid();

        public delegate void EnemyBReleaseMidDouble();

        public delegate void EnemyBTailDestroyed();

        public delegate void EnemyDDualDestroyed();

        public static event EnterBeatTutorial EnterBeatTutorialEvent;

        public delegate void ExitBeatTutorial(EnemyBehavior beat);

        public static event ExitBeatTutorial ExitBeatTutorialEvent;

        public delegate void EnterBeatTutorial(EnemyBehavior beat);

        /// <summary>
        /// FinishedSongEvent and FinishedSongPayloadEvent are independent: OnFinishedSong raises
        /// only the first and OnFinishedSongPayload only the second, and neither raises
        /// SongEndedEvent or GameEndedEvent, so a sender that needs several of them must call each
        /// raiser.
        /// </summary>
        public static event FinishedSong FinishedSongEvent;

        public delegate void FinishedSong(); //notifies the conductor that the song ended and stop everything

        public delegate void FinishedSongPayload(); //notifies the conductor that the song ended

        public static event FinishedSongPayload FinishedSongPayloadEvent;

        public delegate void GameEnded();

        public static event GameEnded GameEndedEvent;

        public delegate void GameOver();

        public static event GameOver GameOverEvent;

        /// <summary>
        /// OnGameOverEnemy passes the GameObject tied to the game over, while OnGameOver passes
        /// nothing; the two events are raised independently of each other.
        /// </summary>
        public delegate void GameOverEnemy(GameObject enemy);

        public static event GameOverEnemy GameOverEnemyEvent;

        public delegate void GameOverFinishedRequests();

        public static event GameOverFinishedRequests GameOverFinishedRequestsEvent;

        public delegate void GenericBomb(); //notifies that a generic bomb was destroyed

        public static event GenericBomb GenericBombEvent;

        public delegate void LastSong();

        public static event LastSong LastSongEvent;

        public delegate void MusicPause(); //pauses and resumes the audiosource

        public static event MusicPause MusicPauseEvent;

        public delegate void OptionDeselectMouse(); //event that deselect an option when mouse click outside the menu

        public static event OptionDeselectMouse OptionDeselectMouseEvent;

        /// <summary>
        /// PauseEvent carries the new paused state, whereas MusicPauseEvent carries none, so
        /// MusicPause handlers must decide from their own state whether to pause or to resume.
        /// </summary>
        public delegate void Pause(bool paused);

        public static event Pause PauseEvent;

        public delegate void PauseStepTutorial(bool paused);

        public static event PauseStepTutorial PauseStepTutorialEvent;

        public static event SceneExit SceneExitEvent;
        
        public delegate void ResetSpin();

        public static event ResetSpin ResetSpinEvent;

        public delegate void SceneChange(); //notifies singletons that there was a change of scene

        public static event SceneChange SceneChangeEvent;

        public delegate void SceneExit(); //notifies that current scene is going to end

        public delegate void RemapBlockInput(bool enable);

        public static event RemapBlockInput RemapBlockInputEvent;

        public delegate void RemapReset();

        public static event RemapReset RemapResetEvent;

        public delegate void SetNewSpin();

        public static event SetNewSpin SetNewSpinEvent;

        public delegate void SetNextLevelOn();

        public static event SetNextLevelOn SetNextLevelOnEvent;

        public delegate void ShowAllEnemies();

        public static event ShowAllEnemies ShowAllEnemiesEvent;

        public delegate void ShowArrowBeat(EnemyBehavior beat);

        public static event ShowArrowBeat ShowArrowBeatEvent;

        public delegate void ShowCountdown(int count); //notifies the UI when to countdown till the next song

        public static event ShowCountdown ShowCountdownEvent;

        public delegate void ShowGuest();

        public static event ShowGuest ShowGuestEvent;

        public delegate void SkipAction();

        public static event SkipAction SkipActionEvent;

        public delegate void MissedEnemy();

        public static event MissedEnemy MissedEnemyEvent;

        public delegate void Synchronize(); //flags the hit checks for mashing

        /// <summary>
        /// ButtonSelectedEvent is marked [CanBeNull], a JetBrains annotation telling code analysis
        /// that the field may be null, which it is whenever nothing is subscribed; OnButtonSelected
        /// guards against that with ?.Invoke.
        /// </summary>
        public delegate void ButtonSelected(GameObject button);
        [CanBeNull] public static event ButtonSelected ButtonSelectedEvent;

        public static event Synchronize SynchronizeEvent;

        public static event Unplayable UnplayableEvent;

        public delegate void Unplayable(); //assetbundle is corrupted event

        public static event UiElementSelected UiElementSelectedEvent;

        public delegate void UiElementDeselected();

        public static event UiElementDeselected UiElementDeselectedEvent;

        public delegate void UiElementSelected();

        public static event WriteMode WriteModeEvent;

        public delegate void WriteMode(bool state);

        /// <summary>
        /// Both GET events pass the Unity WWW request object itself, so every handler reads the
        /// same instance; the POST events carry no payload, so POST handlers get no response data.
        /// </summary>
        public static event GETError GETErrorEvent;
        public delegate void GETError(WWW errorResult);

        public static event GETSuccess GETSuccessEvent;

        public delegate void GETSuccess(WWW playersResult);

        public static event KeyRemapped KeyRemappedEvent;

        public delegate void KeyRemapped(string label);

        public delegate void ButtonRemapped(string label);

        public static event ButtonRemapped ButtonRemappedEvent;

        public static event NextLap NextLapEvent;

        public delegate void NextLap();

        public delegate void NoConnection();

        public static event NoConnection NoConnectionEvent;

        public static event POSTError POSTErrorEvent;

        public delegate void POSTError();

        public delegate void POSTSuccess();

        public static event POSTSuccess POSTSuccessEvent;

        public delegate void PerfectSpree();

        public static event PerfectSpree PerfectSpreeEvent;

        public static event SetFinishLine SetFinishLineEvent;

        public delegate void SetFinishLine();

        public static event ShieldHit ShieldHitEvent;

        public delegate void ShieldHit();

        public delegate void SongEnded();

        public static event SongEnded SongEndedEvent;

        public delegate void SongStart();

        public static event SongStart SongStartEvent;

        /// <summary>
        /// The speed value goes to handlers unchanged; no range is enforced here, so zero or
        /// negative values reach them exactly as sent.
        /// </summary>
        public delegate void SpeedChange(float speed);

        public static event SpeedChange SpeedChangeEvent;

        public delegate void StartGame();

        public static event StartGame StartGameEvent;

        public delegate void SwitchButtonsState();

        public static event SwitchButtonsState SwitchButtonsStateEvent;

        public delegate void TransitionNote();
        public static event TransitionNote TransitionNoteEvent;

        public delegate void TutorialBeat(EnemyBehavior beat);

        public static event TutorialBeat TutorialBeatEvent;

        /// <summary>
        /// Every raiser below follows this pattern. ?.Invoke reads the event's delegate once, so
        /// with no subscribers the call does nothing, and handlers added or removed during the call
        /// only affect later raises. Handlers run one after another in subscription order; if one
        /// throws, the later handlers are skipped and the exception propagates to whoever called
        /// the raiser.
        /// </summary>
        public static void OnAttackHold() {
                AttackHoldEvent?.Invoke();
        }

        public static void OnBuildArc() {
                BuildArcEvent?.Invoke();
        }

        public static void OnBuildColliderArc(int pointer) {
                BuildColliderArcEvent?.Invoke(pointer);
        }

        public static void OnArcBeingDestroyed() {
                ArcBeingDestroyedEvent?.Invoke();
        }

        public static void OnArcBeingDestroyedDouble() {
                ArcBeingDestroyedDoubleEvent?.Invoke();
        }

        /// <summary>
        /// The same Transform reference reaches every handler; if one handler destroys its
        /// GameObject with Object.Destroy, Unity defers the destruction to the end of the frame, so
        /// later handlers in the list still see the object.
        /// </summary>
        public static void OnArcDestroyed(Transform arcElement) {
                ArcDestroyedEvent?.Invoke(arcElement);
        }

        public static void OnEnemyBRelease() {
                EnemyBReleaseEvent?.Invoke();
        }

        public static void OnEnemyBReleaseOnMid() {
                EnemyBReleaseMidEvent?.Invoke();
        }

        public static void OnEnemyBReleaseOnMidDouble() {
                EnemyBReleaseMidEventDouble?.Invoke();
        }

        public static void OnEnemyBTailDestroyed() {
                EnemyBTailDestroyedEvent?.Invoke();
        }

        public static void OnEnemyDDualDestroyed() {
                EnemyDDualDestroyedEvent?.Invoke();
        }

        public static void OnEnemyHeadMiss(Transform enemyHead) {
                EnemyBHeadMissEvent?.Invoke(enemyHead);
        }

        public static void OnDoubleHold() {
                AttackDoubleHoldEvent?.Invoke();
        }

        public static void OnDoubleReleased() {
                EnemyDoubleReleaseEvent?.Invoke();
        }

        public static void OnMouseDeselect() {
                OptionDeselectMouseEvent?.Invoke();
        }

        /// <summary>
        /// The bool is forwarded as is; unlike OnRemapInputBlocked there is no inversion, so
        /// OnWritingMode(true) gives handlers true.
        /// </summary>
        public static void OnWritingMode(bool state) {
                WriteModeEvent?.Invoke(state);
        }

        public static void OnSceneExit() {
                SceneExitEvent?.Invoke();
        }

        public static void OnSceneChange() {
                SceneChangeEvent?.Invoke();
        }

        public static void OnPause(bool paused) {
                PauseEvent?.Invoke(paused);
        }

        public static void OnMusicPause() {
                MusicPauseEvent?.Invoke();
        }

        public static void OnSynchronize() {
                SynchronizeEvent?.Invoke();
        }

        public static void OnSongStarted() {
                SongStartEvent?.Invoke();
        }

        public static void OnSongEnded() {
                SongEndedEvent?.Invoke();
        }

        public static void OnGameEnded() {
                GameEndedEvent?.Invoke();
        }

        public static void OnUnplayable() {
                UnplayableEvent?.Invoke();
        }

        public static void OnBeatTouched() {
                BeatTouchEvent?.Invoke();
        }

        public static void OnBeatReleased() {
                BeatReleaseEvent?.Invoke();
        }

        public static void OnAttackFailed() {
                AttackFailedEvent?.Invoke();
        }

        public static void OnAttackEnemyBasic(string enemyType) {
                AttackEnemyBasicEvent?.Invoke(enemyType);
        }

        public static void OnAttackDoubleEnemy() {
                AttackDoubleEnemiesEvent?.Invoke();
        }

        public static void OnAttackSecondaryEnemy() {
                AttackSecondaryEnemiesEvent?.Invoke();
        }

        public static void OnAttackEnemyC(string enemyType) {
                AttackEnemyCEvent?.Invoke(enemyType);
        }

        public static void OnPerfectSpree() {
                PerfectSpreeEvent?.Invoke();
        }

        /// <summary>
        /// The cone spree pair differs by prefix, not by suffix: OnConeSpree raises
        /// ConeOnSpreeEvent and OffConeSpree raises ConeOffSpreeEvent.
        /// </summary>
        public static void OnConeSpree() {
                ConeOnSpreeEvent?.Invoke();
        }

        public static void OffConeSpree() {
                ConeOffSpreeEvent?.Invoke();
        }

        public static void OnAutoplay(bool actived) {
                AutoplayEvent?.Invoke(actived);
        }

        public static void OnAutoplayPerfect(bool actived) {
                AutoplayPerfectEvent?.Invoke(actived);
        }

        public static void OnShowColliders() {
                ShowCollidersEvent?.Invoke();
        }

        public static void OnGameOver() {
                GameOverEvent?.Invoke();
        }

        public static void OnGameOverEnemy(GameObject enemy) {
                GameOverEnemyEvent?.Invoke(enemy);
        }

        public static void OnLastSong() {
                LastSongEvent?.Invoke();
        }

        public static void OnFinishedSong() {
                FinishedSongEvent?.Invoke();
        }

        public static void OnTransitionNote() {
                TransitionNoteEvent?.Invoke();
        }

        public static void OnFinishedSongPayload() {
                FinishedSongPayloadEvent?.Invoke();
        }

        public static void OnSpeedChange(float speed) {
                SpeedChangeEvent?.Invoke(speed);
        }

        public static void OnTutorialBeat(EnemyBehavior beat) {
                TutorialBeatEvent?.Invoke(beat);
        }

        public static void OnExitBeatTutorial(EnemyBehavior beat) {
                ExitBeatTutorialEvent?.Invoke(beat);
        }

        /// <summary>
        /// Entering and exiting a tutorial beat are separate events, both carrying the
        /// EnemyBehavior concerned; TutorialBeatEvent is a third, independent event.
        /// </summary>
        public static void OnEnterBeatTutorial(EnemyBehavior beat) {
                EnterBeatTutorialEvent?.Invoke(beat);
        }

        public static void OnShowArrowBeat(EnemyBehavior beat) {
                ShowArrowBeatEvent?.Invoke(beat);
        }

        public static void OnCancel() {
                CancelActionEvent?.Invoke();
        }

        public static void OnSelectUiElement() {
                UiElementSelectedEvent?.Invoke();
        }

        public static void OnDeselectUiElement() {
                UiElementDeselectedEvent?.Invoke();
        }

        public static void OnNoConnection() {
                NoConnectionEvent?.Invoke();
        }

        public static void OnSkip() {
                SkipActionEvent?.Invoke();
        }

        public static void OnConnection() {
                ConnectionEvent?.Invoke();
        }

        /// <summary>
        /// The WWW result is passed straight through without being inspected for errors, so the
        /// choice between OnGETSuccess and OnGETError is made by the caller.
        /// </summary>
        public static void OnGETSuccess(WWW playersResult) {
                GETSuccessEvent?.Invoke(playersResult);
        }

        public static void OnPOSTSuccess() {
                POSTSuccessEvent?.Invoke();
        }

        public static void OnGETError(WWW errorResult) {
                GETErrorEvent?.Invoke(errorResult);
        }

        public static void OnPOSTError() {
                POSTErrorEvent?.Invoke();
        }

        public static void OnSwitchButtonsState() {
                SwitchButtonsStateEvent?.Invoke();
        }

        public static void OnStartGame() {
                StartGameEvent?.Invoke();
        }

        public static void OnShowGuest() {
                ShowGuestEvent?.Invoke();
        }

        public static void OnGameOverFinishedRequests() {
                GameOverFinishedRequestsEvent?.Invoke();
        }

        public static void OnSetNextLevelOn() {
                SetNextLevelOnEvent?.Invoke();
        }

        /// <summary>
        /// The chart id is forwarded as given; for example, OnCallChart(2) hands 2 to every
        /// CallChartEvent handler, and nothing here ties it to an existing chart.
        /// </summary>
        public static void OnCallChart(int id) {
                CallChartEvent?.Invoke(id);
        }

        public static void OnShieldHit() {
                ShieldHitEvent?.Invoke();
        }

        public static void OnShowAllEnemies() {
                ShowAllEnemiesEvent?.Invoke();
        }

        /// <summary>
        /// Raises the event once per call with the given count; any ticking from one number to the
        /// next has to come from the sender or from the handlers.
        /// </summary>
        public static void OnShowCountdown(int count) {
                ShowCountdownEvent?.Invoke(count);
        }

        public static void OnNextLap() {
                NextLapEvent?.Invoke();
        }

        public static void OnSetFinishLine() {
                SetFinishLineEvent?.Invoke();
        }

        /// <summary>
        /// Handlers receive the negation of the argument: OnRemapInputBlocked(true) raises
        /// RemapBlockInputEvent with false, and OnRemapInputBlocked(false) raises it with true.
        /// Keep this inversion in mind when subscribing, since the delegate's parameter is also
        /// named enable.
        /// </summary>
        public static void OnRemapInputBlocked(bool enable) {
                RemapBlockInputEvent?.Invoke(!enable);
        }

        public static void OnKeyRemapped(string label) {
                KeyRemappedEvent?.Invoke(label);
        }

        public static void OnButtonRemapped(string label) {
                ButtonRemappedEvent?.Invoke(label);
        }

        public static void OnControllerChanged() {
                ControllerChangedOnRemapEvent?.Invoke();
        }

        /// <summary>
        /// Both sprites are forwarded in this order, the sprite to check first and the old one
        /// second; swapping the arguments would swap them for every handler.
        /// </summary>
        public static void OnCheckRemapDuplicates(Sprite spriteToCheck, Sprite oldSprite) {
                CheckRemapDuplicateEvent?.Invoke(spriteToCheck, oldSprite);
        }

        public static void OnRemapReset() {
                RemapResetEvent?.Invoke();
        }

        public static void OnResetSpin() {
                ResetSpinEvent?.Invoke();
        }

        public static void OnSetNewSpin() {
                SetNewSpinEvent?.Invoke();
        }

        public static void OnButtonSelected(GameObject button) {
            ButtonSelectedEvent?.Invoke(button);
        }
        public static void OnMissedEnemy() {
            MissedEnemyEvent?.Invoke();
        }

        public static void OnPauseStepTutorial(bool paused) {
            PauseStepTutorialEvent?.Invoke(paused);
        }
        
        public static void OnBeatKilled(EnemyBehavior beat) {
            BeatKilledEvent?.Invoke(beat);
        }
        
        public static void OnBeatDKilled(EnemyBehavior beat) {
            BeatKilledDEvent?.Invoke(beat);
        }
        
        public static void OnBeatMoved(EnemyBehavior beat) {
            BeatMovedEvent?.Invoke(beat);
        }

        /// <summary>
        /// GenericBombEvent and CenterBombEvent are separate events; raising one leaves the
        /// handlers of the other untouched.
        /// </summary>
        public static void OnGenericBomb() {
            GenericBombEvent?.Invoke();
        }
        public static void OnCenterBomb() {
            CenterBombEvent?.Invoke();
        }
    }
}

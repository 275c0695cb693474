/*
 * Shows an end-of-song recap of spawns, hit rate, perfects and max chain, and clears those
 * counters between songs. Start caches scene objects and subscribes four dispatcher handlers, and
 * OnDestroy removes the same four. UnplayableEvent runs GetRecapData, which reads counters from
 * EnemyGeneration and ScoreManager and writes them into the four labels. Unless the mode is
 * Default with the next theme unlocked, it then slides the panels in with a DOTween sequence and
 * schedules their slide-out. SongEnded and GameEnded reset the counters unless the finished-song
 * screen was raised or the active song index is 11 or higher.
 */
using System.Collections;
using DG.Tweening;
using Enemies;
using Music;
using Player;
using Radar;
using TMPro;
using UnityEngine;
using Game;
using core.utilities;

namespace Code.Scripts.Music
{
	public class ThemeRecapManager : MonoBehaviour
	{
		/// <summary>
		/// Panel roots that the tweens move; each one needs its TextMeshProUGUI label as child
		/// index 0, because GetTexts reads that child.
		/// </summary>
		public GameObject TotalEnemiesValue;
		public GameObject TotalDestroyedEnemiesValue;
		public GameObject TotalPerfectsValue;
		public GameObject MaxChainValue;

		private TextMeshProUGUI _totalEnemiesSpawnedTxt;
		private TextMeshProUGUI _totalDestroyedTxt;
		private TextMeshProUGUI _totalPerfectsTxt;
		private TextMeshProUGUI _maxChainTxt;
		private MetronomeDetector _metronome;
		private EnemyGeneration _enemyGeneration;
		private ScoreManager _scoreManager;
		private NextTheme _nextTheme;
		private GameManager _gameManager;
		private PauseController _pauseController;
		private int _totalEnemiesSpawned;
		private int _totalDestroyed;
		private int _totalPerfects;
		private int _totalGoods;
		private int _maxChain;
		/// <summary>
		/// FinishedSong sets this to true and nothing here sets it back, so once it is true
		/// ResetRecapData stops clearing counters for the rest of this component's life.
		/// </summary>
		private bool _finishedSongScreen;

		private void Start()
		{
			_enemyGeneration = Finder.FindEnemiesHolder();
			_metronome = Finder.FindMetronomeDetector();
			_scoreManager = Finder.FindScoreManager();
			_nextTheme = FindObjectOfType<NextTheme>();
			_gameManager = Finder.FindGameManager();
			_pauseController = Finder.FindPauseController();

			core.EventDispatcher.UnplayableEvent += GetRecapData;
			core.EventDispatcher.SongEndedEvent += ResetRecapData;
			core.EventDispatcher.GameEndedEvent += ResetRecapData;
			core.EventDispatcher.FinishedSongPayloadEvent += FinishedSong;

			_finishedSongScreen = false;

			GetTexts();
		}

		private void GetTexts()
		{
			_totalEnemiesSpawnedTxt = TotalEnemiesValue.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
			_totalDestroyedTxt = TotalDestroyedEnemiesValue.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
			_totalPerfectsTxt = TotalPerfectsValue.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
			_maxChainTxt = MaxChainValue.transform.GetChild(0).GetComponent<TextMeshProUGUI>();
		}

		private void OnDestroy()
		{
			core.EventDispatcher.UnplayableEvent -= GetRecapData;
			core.EventDispatcher.SongEndedEvent -= ResetRecapData;
			core.EventDispatcher.GameEndedEvent -= ResetRecapData;
			core.EventDispatcher.FinishedSongPayloadEvent -= FinishedSong;
		}

		private void FinishedSong()
		{
			// && binds tighter than ||, so the screen is raised when the active song is 12, or
			// when the mode is Default and the next theme is unlocked.
			if (_nextTheme.ActiveSong == 12 || _gameManager.GetModePlaying() == "Default" && _nextTheme.NextThemeIsUnlocked)
			{
				_finishedSongScreen = true;
				core.EventDispatcher.OnFinishedSong();
			}
		}

		private void GetRecapData()
		{
			_pauseController.BlockPause = true;
			_totalEnemiesSpawned = _enemyGeneration.TotalEnemiesSpawned;
			_totalPerfects = _scoreManager.TotalPerfects;
			_totalGoods = _scoreManager.TotalGoods;
			// Hits (perfects plus goods) as a fraction of spawns: for example, 40 perfects and 10
			// goods over 55 spawns give 0.909, which becomes 91 after the ×100 rounding.
			var total = (float)(_totalPerfects + _totalGoods) / _totalEnemiesSpawned;
			_totalDestroyed = Mathf.RoundToInt(total * 100);
			// _totalDestroyed is an int, so this test is true for 99 and above, and any such value
			// is shown as 100.
			if (_totalDestroyed >= 98.5f)
			{
				_totalDestroyed = 100;
			}
			_maxChain = _scoreManager.MaxChain;

			SetRecapData();
			
			// In Default mode with the next theme unlocked, the labels are filled but the panels
			// are not moved; in every other case they slide in and are hidden later.
			if (_gameManager.GetModePlaying() == "Default")
			{
				if (_nextTheme.NextThemeIsUnlocked)
				{
					return;
				}

				ShowRecapData(true);
			}
			else
			{
				ShowRecapData(true);
			}
		}

		private void SetRecapData()
		{
			_totalEnemiesSpawnedTxt.text = _totalEnemiesSpawned.ToString();
			_totalDestroyedTxt.text = _totalDestroyed + "%";
			_totalPerfectsTxt.text = _totalPerfects.ToString();
			_maxChainTxt.text = "+" + _maxChain;
		}

		/// <summary>
		/// When hideData is true, this also starts the timed slide-out. The first two panels move
		/// to X -665 and the last two to 675, each over 0.3 s followed by a scale shake, with a
		/// 0.05 s gap before the next panel, so they arrive one after another.
		/// </summary>
		public void ShowRecapData(bool hideData)
		{
			_metronome.StopAllSparkles();

			StartCoroutine(PlayRecapDataSfx(true));
			var totalEnemiesValue = TotalEnemiesValue.transform;
			var enemiesShakeDuration = 0.2f;
			var enemiesShakeStrength = 0.15f;
			var enemiesVibrato = 50;
			var endPositionEnemies = -665;
			var moveDuration = 0.3f;
			var intervalDuration = 0.05f;
			
			DOTween.Sequence().Append(totalEnemiesValue.DOLocalMoveX(endPositionEnemies, moveDuration)).Append(totalEnemiesValue.DOShakeScale(enemiesShakeStrength, enemiesShakeDuration, 2, enemiesVibrato))
				.AppendInterval(intervalDuration).Append(TotalDestroyedEnemiesValue.transform.DOLocalMoveX(endPositionEnemies, moveDuration)).Append(TotalDestroyedEnemiesValue.transform.DOShakeScale(enemiesShakeStrength, enemiesShakeDuration, 1, enemiesVibrato))
				.AppendInterval(intervalDuration).Append(TotalPerfectsValue.transform.DOLocalMoveX(675, moveDuration)).Append(TotalPerfectsValue.transform.DOShakeScale(enemiesShakeStrength, enemiesShakeDuration, 1, enemiesVibrato))
				.AppendInterval(intervalDuration).Append(MaxChainValue.transform.DOLocalMoveX(675, moveDuration)).Append(MaxChainValue.transform.DOShakeScale(enemiesShakeStrength, enemiesShakeDuration, 1, enemiesVibrato));
        
			if (hideData)
			{
				StartCoroutine(HideRecapData());
			}
		}

		/// <summary>
		/// Plays the show or hide cue four times. The gap between plays is 0.65 − 0.1 = 0.55 s for
		/// show and 0.35 − 0.1 = 0.25 s for hide, timed with Time.time, which is scaled time.
		/// </summary>
		private IEnumerator PlayRecapDataSfx(bool show)
		{
			var startTime = Time.time;
			var waitTime = show ? 0.65f - 0.1f : 0.35f - 0.1f;
			
			if (show)
			{
				AudioHelper.LaunchTheme("Recap_Show");
			}
			else
			{
				AudioHelper.LaunchTheme("Recap_Hide");
			}

			while (Time.time < startTime + waitTime)
			{
				yield return null;
			}
			
			if (show)
			{
				AudioHelper.LaunchTheme("Recap_Show");
			}
			else
			{
				AudioHelper.LaunchTheme("Recap_Hide");
			}
			startTime = Time.time;
			
			while (Time.time < startTime + waitTime)
			{
				yield return null;
			}
			
			if (show)
			{
				AudioHelper.LaunchTheme("Recap_Show");
			}
			else
			{
				AudioHelper.LaunchTheme("Recap_Hide");
			}
			startTime = Time.time;
			
			while (Time.time < startTime + waitTime)
			{
				yield return null;
			}
			
			if (show)
			{
				AudioHelper.LaunchTheme("Recap_Show");
			}
			else
			{
				AudioHelper.LaunchTheme("Recap_Hide");
			}
		}

		private void ResetRecapData()
		{
			// Otherwise the spawn, good, perfect and chain counters go back to zero and a reset
			// cue plays at 0.75.
			if (_finishedSongScreen || _nextTheme.ActiveSong >= 11)
			{
				return;
			}
			_enemyGeneration.TotalEnemiesSpawned = 0;
			_scoreManager.TotalGoods = 0;
			_scoreManager.TotalPerfects = 0;
			_scoreManager.MaxChain = 0;
			AudioHelper.LaunchTheme("Reset_Score", false, 0.75f);
		}

		/// <summary>
		/// Waits 6.3 s of Time.time from the start of the show sequence, then runs the slide-out.
		/// </summary>
		private IEnumerator HideRecapData()
		{
			var startTime = Time.time;
			while (Time.time < startTime + 6.3f)
			{
				yield return null;
			}

			HideSequence();
		}

		private void HideSequence()
		{
			StartCoroutine(PlayRecapDataSfx(false));

			// Moves the panels off screen one at a time, 0.25 s each: the left pair to -1220 and
			// the right pair to 1177, while the hide cue plays.
			DOTween.Sequence().Append(TotalEnemiesValue.transform.DOLocalMoveX(-1220, 0.25f))
				.Append(TotalDestroyedEnemiesValue.transform.DOLocalMoveX(-1220, 0.25f))
				.Append(TotalPerfectsValue.transform.DOLocalMoveX(1177, 0.25f)).Append(MaxChainValue.transform.DOLocalMoveX(1177, 0.25f));
		}
	}
}

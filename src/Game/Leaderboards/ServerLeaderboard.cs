/*
 * Fills one ranking page with entries fetched from the server. Each instance has an Id, and when
 * the shared chart event carries that Id, it shows a loading canvas, asks PlayersLoader for the
 * page and waits on its FinishedPetition. The shared GET success and error events record whether
 * the request worked. On success, the loader's AllPlayers array is read as flat records, four
 * fields per player on plus charts and three on default charts. Those records become at most 50
 * entry rows, and the local player's rank and stats go to the summary header. GoToEntry later
 * scrolls the list to that player's row.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Code.Scripts.Game.UI;
using Code.Scripts.Menus;
using Game.Database;
using Game.UI;
using Menus;
using Plugins.core;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Game.Leaderboards
{
    public class ServerLeaderboard : MonoBehaviour {
        /// <summary>
        /// Matched against the chart event's index and against the saved GoToChart preference.
        /// </summary>
        public int Id;
        /// <summary>
        /// Chooses the record layout: username, score and star value on default charts; username,
        /// score, level and plus stars otherwise.
        /// </summary>
        public bool IsDefaultChart;

        public GameObject PlayerEntryPlusPrefab;
        public GameObject PlayerEntryDefaultPrefab;
        public GameObject EntriesParent;

        public TextMeshProUGUI CurrentPlayerRank;
        public TextMeshProUGUI CurrentPlayerUsername;
        public TextMeshProUGUI CurrentPlayerHighscore;
        public TextMeshProUGUI CurrentPlayerLevel;
        public TextMeshProUGUI CurrentPlayerPlusStars;

        public Image CurrentStarDefault;
        public Image CurrentStarPlus;

        public RankingShower RankingShower;

        public GameObject LoadingCanvas;
        public LoadingServerManager LoadingServerManager;

        public PopupManager PopupManager;

        public TextMeshProUGUI NoResultsTxt;
	
        /// <summary>
        /// Rows to instantiate, rebuilt from scratch on each load.
        /// </summary>
        readonly List<PlayerEntryPlus> _playerEntriesPlus = new List<PlayerEntryPlus>();
        readonly List<PlayerEntryDefault> _playerEntriesDefault = new List<PlayerEntryDefault>();

        PlayerSaveManager _playerSaveManager;
        PlayersLoader _playersLoader;
        ScrollSnapRect _scrollSnapRect;

        /// <summary>
        /// Written only by the GET event handlers, so it reflects the last GET outcome raised on
        /// the dispatcher.
        /// </summary>
        bool _successPetition;
        string[] _serverResult;

        string _currentUsername;
        int _currentColor;
        int _currentRank;
        int _currentHighscore;
        int _currentLevelReached;
        int _currentStarsPlus;
        string _currentStar;

        bool _alreadyCalled;

        int _pageCalling;

        /// <summary>
        /// Number of rows shown, passed with the player's rank to RankingShower.SnapTo.
        /// </summary>
        int _fullResults;

        WWW _playersWww;
        RectTransform _currentPlayersEntry;
        SnapToUser _snapToUserBtn;

        void Awake() 
        {
            // Every instance subscribes; each one filters the chart event by its own Id.
            core.EventDispatcher.GETSuccessEvent += OnGETSuccess;
            core.EventDispatcher.GETErrorEvent += OnGETError;
            core.EventDispatcher.CallChartEvent += ActivateServerLoad;
        }

        // Use this for initialization
        void Start () 
        {
            _playersLoader = FindObjectOfType<PlayersLoader>();
            _playerSaveManager = FindObjectOfType<PlayerSaveManager>();
            _scrollSnapRect = FindObjectOfType<ScrollSnapRect>();
            _snapToUserBtn = FindObjectOfType<SnapToUser>();
            _alreadyCalled = false;
            // PlayerPrefs.GetInt returns 0 when the key is absent, so the instance with Id 0 then
            // sets the starting page.
            int chart = PlayerPrefs.GetInt("GoToChart");
            // The ranking opens on this chart's page, whose page change loads it.
            if (Id == chart)
            {
                _scrollSnapRect.startingPage = chart;
            }
            _snapToUserBtn.SetButtonColor(_playerSaveManager.GetPlayersColor());
        }

        void OnDestroy()
        {
            core.EventDispatcher.GETSuccessEvent -= OnGETSuccess;
            core.EventDispatcher.GETErrorEvent -= OnGETError;
            core.EventDispatcher.CallChartEvent -= ActivateServerLoad;
        }

        /// <summary>
        /// Only the instance whose Id matches loads; every other instance ignores the event.
        /// </summary>
        void ActivateServerLoad(int idCalled) {
            if (Id == idCalled) 
            {
                _pageCalling = idCalled;
                _alreadyCalled = true;
                StartCoroutine(GetEntriesServer());
            }
        }

        IEnumerator GetEntriesServer() {
            ShowLoading();
            _playersLoader.LoadPlayersData(_pageCalling);
            // The outcome is then read from _successPetition, which the GET event handlers set,
            // not from the loader.
            yield return new WaitUntil(() => _playersLoader.FinishedPetition);

            HideLoading();
            if (_successPetition) {
                _serverResult = _playersLoader.AllPlayers;
                SetLeaderboard();
            } else {
                var error = core.LocalizationManager.DictionaryLanguages["rankingErr"];
                PopupManager.ShowPopup(error, false, false);
                Debug.LogWarning("Problem loading players");
            }
        }

        void SetLeaderboard()
        {
            // Per-load state is reset first, so a player missing from this chart shows rank '-'
            // and zero values instead of the previous load's figures.
            _fullResults = 0;
            _currentRank = 0;
            _currentHighscore = 0;
            _currentStar = null;
            _currentLevelReached = _currentStarsPlus = 0;
            _currentPlayersEntry = null;
            // Username and color must be read before registration, which compares each record's
            // username with them.
            GetPlayersSaves();
            CleanEntries();
            if (IsDefaultChart) 
            {
                RegisterPlayersDefault();    
                CreateRegistersDefault();
            }
            else 
            {
                RegisterPlayersPlus();
                CreateRegistersPlus();
            }
            SetCurrentPlayerData();
        }

        void GetPlayersSaves() {
            _currentUsername = _playerSaveManager.GetLocalUsername();
            _currentColor = _playerSaveManager.GetPlayersColor();
        }

        void CleanEntries() {
            core.utilities.TransformUtilities.DestroyAllChildren(EntriesParent.transform);
            _playerEntriesPlus.Clear();
            _playerEntriesDefault.Clear();
        }

        void RegisterPlayersPlus() {
            var foundData = false;

            int rank = 1;
            // Records are four fields: username, score, level, plus stars. With 9 fields, for
            // example, i takes 0 and 4 and stops at 8, because 8 exceeds Length - 2 = 7.
            for (int i = 0; i <= _serverResult.Length - 2; i += 4) {
                var score = int.Parse(_serverResult[i + 1]);
                var level = int.Parse(_serverResult[i + 2]);
                var stars = int.Parse(_serverResult[i + 3]);
                // Only the top 50 with a positive score become rows, but rank counts every record,
                // so a player at rank 73 gets 73 in the header and no row.
                if (rank <= 50 && score > 0) {
                    foundData = true;
                    _fullResults++;
                    _playerEntriesPlus.Add(new PlayerEntryPlus(rank, _serverResult[i], score, level, stars));    
                }
                // Matching is by exact username.
                if (_serverResult[i] == _currentUsername) {
                    _currentRank = rank;
                    _currentHighscore = score;
                    _currentLevelReached = level;
                    _currentStarsPlus = stars;
                }   
                rank++;
            }
            if (!foundData)
            {
                // When no record qualifies, the no-results text fades in over 0.3 s.
                NoResultsTxt.DOFade(1f, 0.3f);
            }
        }

        void RegisterPlayersDefault() {
            var foundData = false;

            int rank = 1;
            // Default records are three fields: username, score and the star value as text, read
            // with the same Length - 2 bound.
            for (int i = 0; i <= _serverResult.Length - 2; i += 3) {
                var score = int.Parse(_serverResult[i + 1]);
                var starDefault = _serverResult[i + 2];
                if (rank <= 50 && score > 0) {
                    foundData = true;
                    _fullResults++;
                    _playerEntriesDefault.Add(new PlayerEntryDefault(rank, _serverResult[i], score, starDefault));    
                }
                if (_serverResult[i] == _currentUsername) {
                    _currentRank = rank;
                    _currentHighscore = score;
                    _currentStar = starDefault;
                }
                rank++;
            }
            if (!foundData)
            {
                NoResultsTxt.DOFade(1f, 0.3f);
            }
        }

        void CreateRegistersPlus() {
            var userFound = false;

            for (int i = 0; i < _playerEntriesPlus.Count; i++) {
                // Rows are placed 0.125 units apart going down by index; e.g. row 3 is at y =
                // -0.375.
                var position = new Vector3(EntriesParent.transform.position.x, -0.125f * i, 0);
                var entry = Instantiate(PlayerEntryPlusPrefab, position, Quaternion.identity, EntriesParent.transform).GetComponent<LeaderboardEntry>();
                entry.SetRank(_playerEntriesPlus[i].Rank);
                entry.SetUsername(_playerEntriesPlus[i].Username);
                entry.SetHighscore(_playerEntriesPlus[i].Score.ToString());
                entry.SetLevelReached(_playerEntriesPlus[i].Level);
                entry.SetStarsPlus(_playerEntriesPlus[i].Stars);
                entry.SetGlow();
                entry.SetMedal();
                // Rows of other players stop here; the player's own row gets their color, glow and
                // transform setup and is kept for GoToEntry.
                if (_playerEntriesPlus[i].Username != _currentUsername)
                    continue;
                userFound = true;
                entry.SetColor(_currentColor);
                entry.SetGlowPlayer(_currentColor);
                entry.SetTransform();
                _currentPlayersEntry = entry.MyRectTransform;
            }
            // Receives true when the player has no row, e.g. ranked beyond 50 or not in the
            // results.
            _snapToUserBtn.SetButtonState(!userFound);
        }

        void CreateRegistersDefault() {
            var userFound = false;

            for (int i = 0; i < _playerEntriesDefault.Count; i++) {
                var position = new Vector3(EntriesParent.transform.position.x, -0.125f * i, 0);
                var entry = Instantiate(PlayerEntryDefaultPrefab, position, Quaternion.identity, EntriesParent.transform).GetComponent<LeaderboardEntry>();
                entry.SetRank(_playerEntriesDefault[i].Rank);
                entry.SetUsername(_playerEntriesDefault[i].Username);
                entry.SetHighscore(_playerEntriesDefault[i].Score.ToString());
                entry.SetStar(_playerEntriesDefault[i].Star);
                entry.SetGlow();
                entry.SetMedal();
                if (_playerEntriesDefault[i].Username != _currentUsername)
                    continue;
                userFound = true;
                entry.SetColor(_currentColor);
                entry.SetGlowPlayer(_currentColor);
                entry.SetTransform();
                _currentPlayersEntry = entry.MyRectTransform;
                // The header star then comes from the row's StarDefault, replacing the value taken
                // from the record.
                _currentStar = entry.StarDefault;
            }
            _snapToUserBtn.SetButtonState(!userFound);
        }
        
        /// <summary>
        /// Uses the row and rank from the last SetLeaderboard; _currentPlayersEntry is null when
        /// the player has no row.
        /// </summary>
        public void GoToEntry() {
            RankingShower.SetTarget(_currentPlayersEntry);
            RankingShower.SnapTo(_currentRank, _fullResults);
        }

        void SetCurrentPlayerData()
        {
            SetColors();
            // Rank 0 means the player was not found, and it is shown as '-'.
            CurrentPlayerRank.text = _currentRank == 0 ? "-" : _currentRank.ToString();
            CurrentPlayerUsername.text = _currentUsername;
            CurrentPlayerHighscore.text = core.utilities.TextUtils.GetScoreNoFormat(_currentHighscore.ToString());
            if (IsDefaultChart)
            {
                // The star fades in only when the value is exactly the text "true"; any other
                // value fades it out.
                CurrentStarDefault.DOFade(_currentStar == "true" ? 1f : 0f, 0.2f);
            }
            else
            {
                CurrentPlayerLevel.text = _currentLevelReached.ToString();
                CurrentPlayerPlusStars.text = _currentStarsPlus.ToString();
            }
        }

        void SetColors() {
            var colorFound = core.configs.Colors.GetPlayersColor(_currentColor);
            CurrentPlayerRank.color = colorFound;
            CurrentPlayerUsername.color = colorFound;
            CurrentPlayerHighscore.color = colorFound;
        }

        /// <summary>
        /// These handlers only record the outcome; GetEntriesServer reads it once the loader has
        /// finished.
        /// </summary>
        void OnGETSuccess(WWW serverResponse) {
            _successPetition = true;
            _playersWww = serverResponse;
        }

        void OnGETError(WWW serverResponse) {
            _successPetition = false;
        }

        void ShowLoading() 
        {
            LoadingCanvas.SetActive(true);
            LoadingServerManager.ShowLoading();
        }

        /// <summary>
        /// Only LoadingServerManager is told to hide; LoadingCanvas is left active.
        /// </summary>
        void HideLoading() 
        {
            LoadingServerManager.HideLoading();
        }
    }
}

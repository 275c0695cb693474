using System.Collections.Generic;
using Code.Scripts.Enemies;
using Code.Scripts.Game.UI;
using Code.Scripts.Menus;
using DarkTonic.MasterAudio;
using Enemies;
using Game;
using Game.UI;
using Koreographer;
using Menus;
using Music;
using Radar;
using Rewired.ComponentControls;
using SonicBloom.Koreo;
using SonicBloom.Koreo.Players;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The Sonar scene (build index 4): a theme played on the radar. The theme's Koreography and
    /// music players, the rhythm controller that reads data_tracks.json and the chart, the turning
    /// compass with its metronome line and cone, the lap detectors, the notes' pool with its
    /// prefabs, the HUD, the pause container, the game over screen and the black fade. The radar
    /// parts are static methods the Tutorial setup shares.
    /// </summary>
    internal static partial class SonarScene
    {
        /// <summary>Themes 0 to 12 each have a chart, a music player and a playlist.</summary>
        public const int ThemeCount = 13;

        /// <summary>Notes in the pool: enough for three spins of the busiest chart.</summary>
        public const int PoolSize = 40;

        /// <summary>Layers the scripts test by number (EnemyBehavior, MetronomeDetector, MissBehavior).</summary>
        public const int ShowLayer = 8, BeatLayer = 9, MetronomeLayer = 10, ArcFrontLayer = 16, ArcBackLayer = 17,
            MissLayer = 18, RevealLayer = 19;

        /// <summary>The drawn radar circle is 9 units wide: notes start 3.9 from the centre (RadarBase.GetRadius).</summary>
        public const float RadarSize = 9f;

        public static void Build()
        {
            var koreographer = BuildKoreographer(0);
            MainCamera();
            Node("EventSystem").AddComponent<EventSystem>();

            var referencer = Node("Referencer");
            var objectReference = referencer.AddComponent<ObjectReference>();
            var themeReferencer = referencer.AddComponent<ThemeReferencer>();
            BuildThemes(themeReferencer, koreographer, ThemeCount);

            // HUD, pause and end screens. The recap is made before the radar, so that its song-end
            // handler reads the ended theme's index before NextTheme's handler moves it on.
            var canvas = Node("Canvas");
            canvas.AddComponent<Canvas>();
            var recap = BuildRecap(canvas.transform);

            var radar = BuildRadar(objectReference, themeReferencer);

            BuildHud(objectReference, canvas.transform);
            BuildPause(objectReference, canvas.transform);
            BuildGameOver(objectReference, canvas.transform);
            BuildLoading(objectReference, canvas.transform);
            BuildDebugMenu(canvas.transform);
            BuildEnd(objectReference, canvas.transform, radar.NextTheme, recap);
            BuildShare(canvas.transform);

            var blackBackground = Ui<Image>("BlackBackground", canvas.transform);
            blackBackground.color = new Color(0, 0, 0, 0);
            objectReference.BlackBackground = blackBackground.gameObject.AddComponent<BackgroundFade>();

            objectReference.MouseBlocker = UiNode("MouseBlocker", canvas.transform, false);

            // The pause menu checks whether its ambiance already plays.
            SoundGroup("Pause_Ambiance", 30f);

            Node("LoadScene").AddComponent<LoadScene>();
            BuildTouchRegion(canvas.transform);

            radar.ThemeManager.Countdown = objectReference.HudView.transform.Find("Countdown").GetComponent<TextMeshProUGUI>();

            // The song's progress up to its last bomb, drawn by a shader's _Progress.
            var progressBar = Node("ProgressBar");
            var progress = progressBar.AddComponent<ProgressBarManager>();
            progress.ProgressRenderer = progressBar.AddComponent<MeshRenderer>();
            progress.ProgressRenderer.sharedMaterial = new Material(Shader.Find("Sprites/Default")) { name = "ProgressMaterial" };
            progress.BackgroundRenderer = Node("ProgressBackground", progressBar.transform).AddComponent<MeshRenderer>();
            progress.ClipController = radar.ClipController;
            progress.NextTheme = radar.NextTheme;
            progress.CompassModifier = radar.CompassModifier;
        }

        #region Shared with the Tutorial

        /// <summary>
        /// The radar and what drives it, as the sonar scenes lay it out. Returned so a setup can
        /// wire its own parts to them.
        /// </summary>
        public sealed class Radar
        {
            public RhythmEnemyController RhythmEnemyController;
            public ClipController ClipController;
            public TrackProbability TrackProbability;
            public NextTheme NextTheme;
            public ThemeManager ThemeManager;
            public CompassMovement CompassMovement;
            public CompassModifier CompassModifier;
            public MetronomeDetector MetronomeDetector;
            public EnemyGeneration EnemyGeneration;
            public RadarBase RadarBase;
            public VfxAnimationsPlayer VfxAnimationsPlayer;
            public FinishLineBehavior FinishLineBehavior;
        }

        /// <summary>
        /// The Koreographer, made before any music player, with the chart of the given theme loaded
        /// (GetKoreographyAtIndex(0) is read before any song is loaded).
        /// </summary>
        public static SonicBloom.Koreo.Koreographer BuildKoreographer(int theme)
        {
            var koreographer = Node("Koreographer").AddComponent<SonicBloom.Koreo.Koreographer>();
            koreographer.LoadedKoreography.Add(LoadChart(theme));
            return koreographer;
        }

        /// <summary>A theme's chart from StreamingAssets/charts.</summary>
        public static Koreography LoadChart(int theme)
        {
            return Koreography.Load("charts/theme" + theme + ".json");
        }

        /// <summary>
        /// Per theme: its Koreography, an object with the music player, the playlist controller and
        /// its audio source, listed in the theme referencer and the playlist manager. Theme 0's
        /// Koreography is the one already in the Koreographer.
        /// </summary>
        public static void BuildThemes(ThemeReferencer themeReferencer, SonicBloom.Koreo.Koreographer koreographer, int count)
        {
            themeReferencer.MasterAudioKoreo = koreographer;
            themeReferencer.MusicPlayers = new List<SimpleMusicPlayer>();
            themeReferencer.Playlists = new List<PlaylistController>();
            themeReferencer.KoreographyThemes = new List<Koreography>();
            themeReferencer.AudioCom = new List<AudioSource>();

            var music = Node("Music");
            var playlistManager = music.AddComponent<PlaylistManager>();
            for (var i = 0; i < count; i++)
            {
                var koreography = i == 0 ? koreographer.LoadedKoreography[0] : LoadChart(i);
                var theme = Node("Playlist" + i, music.transform, i == 0);
                var audioSource = theme.AddComponent<AudioSource>();
                audioSource.clip = koreography.SourceClip;
                var playlist = theme.AddComponent<PlaylistController>();
                playlist.StartPlaylistOnAwake = false;
                playlist.Songs.Add(koreography.SourceClip);
                var player = theme.AddComponent<SimpleMusicPlayer>();

                themeReferencer.KoreographyThemes.Add(koreography);
                themeReferencer.MusicPlayers.Add(player);
                themeReferencer.Playlists.Add(playlist);
                themeReferencer.AudioCom.Add(audioSource);
                playlistManager.PlaylistControllers.Add(theme);
            }
        }

        /// <summary>
        /// The rhythm controller (first, so that TracksReader.Start has read the theme before the
        /// theme manager and the enemy generation start), the radar base, the compass with its
        /// metronome line, cone and reveal area, the four lap detectors, the theme manager and the
        /// notes' holder with its filled pool. Sets the references ObjectReference keeps of them.
        /// </summary>
        public static Radar BuildRadar(ObjectReference objectReference, ThemeReferencer themeReferencer)
        {
            var radar = new Radar();

            var rhythmObject = Node("RhythmController");
            radar.RhythmEnemyController = rhythmObject.AddComponent<RhythmEnemyController>();
            radar.ClipController = rhythmObject.AddComponent<ClipController>();
            radar.TrackProbability = rhythmObject.AddComponent<TrackProbability>();
            var tracksReader = rhythmObject.AddComponent<TracksReader>();
            tracksReader.TrackProbability = radar.TrackProbability;
            radar.RhythmEnemyController.NumberOfBeatsPerSpin = 64;
            radar.ClipController.NoteSpeed = 0.1f;
            radar.ClipController.ThemeReferencer = themeReferencer;
            radar.ClipController.TrackProbability = radar.TrackProbability;
            radar.TrackProbability.RhythmEnemyController = radar.RhythmEnemyController;
            radar.TrackProbability.ThemesAndTracks = new List<TrackProbability.ThemeList>();

            // The drawn circle gives the radius; the base sits at the world origin.
            var radarObject = Node("RadarBase");
            radar.RadarBase = radarObject.AddComponent<RadarBase>();
            var circle = Node("RadarCircle", radarObject.transform);
            circle.transform.localScale = new Vector3(RadarSize, RadarSize, 1);
            radar.RadarBase.RadarExactCircle = circle.AddComponent<MeshRenderer>();
            objectReference.RadarBase = radarObject;

            var shieldRadar = BuildShieldRadar(radarObject.transform);

            BuildCompass(radar, objectReference, shieldRadar);

            var themeObject = Node("ThemeManager");
            radar.ThemeManager = themeObject.AddComponent<ThemeManager>();
            radar.NextTheme = themeObject.AddComponent<NextTheme>();
            radar.VfxAnimationsPlayer = BuildVfx(themeObject.transform);
            themeObject.AddComponent<EffectsController>().VfxManager = BuildVfxManager(themeObject.transform);
            radar.NextTheme.ObjectReference = objectReference;
            radar.NextTheme.ThemeReferencer = themeReferencer;
            radar.NextTheme.ThemeManager = radar.ThemeManager;
            radar.NextTheme.PlaylistManager = Object.FindObjectOfType<PlaylistManager>();
            radar.NextTheme.VfxAnimationsPlayer = radar.VfxAnimationsPlayer;
            radar.FinishLineBehavior.VfxAnimationsPlayer = radar.VfxAnimationsPlayer;

            var themeManager = radar.ThemeManager;
            themeManager.CompassMovement = radar.CompassMovement;
            themeManager.CompassModifier = radar.CompassModifier;
            themeManager.RhythmEnemyController = radar.RhythmEnemyController;
            themeManager.NextTheme = radar.NextTheme;
            themeManager.ThemeName = Label("ThemeName", themeObject.transform);
            // The pause box and the tweet read the theme's name from the label the theme manager writes it in.
            objectReference.OfficialThemeName = themeManager.ThemeName;
            themeManager.ThemeNameBg = Ui<Image>("ThemeNameBg", themeObject.transform);
            themeManager.ConeSprite = radar.CompassMovement.ConeSprite;
            themeManager.LineSprite = radar.CompassMovement.MetronomeLineSprite;
            themeManager.MetronomeCollider = radar.MetronomeDetector.GetComponent<BoxCollider2D>();

            radar.RhythmEnemyController.CompassModifier = radar.CompassModifier;
            radar.RhythmEnemyController.NextTheme = radar.NextTheme;
            radar.RhythmEnemyController.ThemeManager = radar.ThemeManager;
            radar.ClipController.NextTheme = radar.NextTheme;
            radar.TrackProbability.NextTheme = radar.NextTheme;
            radar.CompassMovement.ThemeManager = radar.ThemeManager;
            radar.CompassMovement.NextTheme = radar.NextTheme;
            radar.CompassMovement.RhythmEnemyController = radar.RhythmEnemyController;
            radar.CompassModifier.ThemeReferencer = themeReferencer;
            radar.CompassModifier.NextTheme = radar.NextTheme;

            radar.EnemyGeneration = BuildEnemies(radar, objectReference);

            var detectors = Node("Detectors");
            foreach (var (name, angle) in new[]
                     {
                         ("CycleDetector", 0f), ("EastCycleDetector", 90f), ("SouthCycleDetector", 180f),
                         ("WestCycleDetector", 270f)
                     })
            {
                var cycles = BuildDetector(name, angle, detectors.transform);
                cycles.RhythmEnemyController = radar.RhythmEnemyController;
                cycles.EnemiesGenerator = radar.EnemyGeneration;
                cycles.ThemeManager = radar.ThemeManager;
                cycles.NextTheme = radar.NextTheme;
                cycles.ObjectReference = objectReference;
                if (name == "CycleDetector") radar.RhythmEnemyController.CyclesController = cycles;
            }

            objectReference.BeatAudioDetectors = Node("BeatAudioDetectors");
            return radar;
        }

        /// <summary>
        /// A lap detector: a trigger on the radar's edge at the given angle (clockwise from the top)
        /// that the metronome line enters once a lap. The line turns up to 6 degrees between two
        /// physics steps (a 2 s spin), so the trigger is wide enough to see it whatever the frame.
        /// </summary>
        private static CyclesController BuildDetector(string name, float angle, Transform parent)
        {
            var detector = Node(name, parent);
            var radians = angle * Mathf.Deg2Rad;
            var radius = RadarSize / 2 - 0.2f;
            detector.transform.position = new Vector3(radius * Mathf.Sin(radians), radius * Mathf.Cos(radians), 0);
            var trigger = detector.AddComponent<CircleCollider2D>();
            trigger.isTrigger = true;
            trigger.radius = 0.25f;
            return detector.AddComponent<CyclesController>();
        }

        /// <summary>
        /// The turning compass: the cone (layer 8 shows the notes it reaches, CompassModifier sets
        /// its width), the reveal area ahead of the line (layer 19 uncovers hidden notes) and the
        /// metronome line (layer 10) with the MetronomeDetector and its aim points.
        /// </summary>
        private static void BuildCompass(Radar radar, ObjectReference objectReference, ShieldRadar shieldRadar)
        {
            var top = RadarSize / 2 + 0.1f;

            var compass = Node("Compass");
            compass.layer = ShowLayer;
            var cone = compass.AddComponent<PolygonCollider2D>();
            cone.isTrigger = true;
            cone.points = new[]
            {
                new Vector2(core.configs.Cones.Cone4.x, top), new Vector2(core.configs.Cones.Cone4.y, top), Vector2.zero
            };
            var coneSprite = compass.AddComponent<tk2dSprite>();
            var coneAnimator = compass.AddComponent<tk2dSpriteAnimator>();
            coneAnimator.Library = AnimationLibrary(compass, ("Compass_Flow", true), ("Compass_Flow_Spree", true));
            radar.CompassMovement = compass.AddComponent<CompassMovement>();
            radar.CompassModifier = compass.AddComponent<CompassModifier>();
            radar.CompassMovement.ConeSprite = coneSprite;
            radar.CompassMovement.ConeAnimator = coneAnimator;
            radar.CompassMovement.ShieldRadar = shieldRadar;
            radar.CompassMovement.DelayLabel = Label("DelayLabel", compass.transform);
            radar.CompassModifier.SpriteAnimator = coneAnimator;
            objectReference.Compass = compass;

            // The arcs' detectors tell the parts of the radar just ahead of the line (layer 16) and
            // just behind it (layer 17).
            var front = Node("ArcFront", compass.transform);
            front.layer = ArcFrontLayer;
            var frontArea = front.AddComponent<PolygonCollider2D>();
            frontArea.isTrigger = true;
            frontArea.points = new[] { Vector2.zero, new Vector2(0, top), new Vector2(0.6f, top) };
            var back = Node("ArcBack", compass.transform);
            back.layer = ArcBackLayer;
            var backArea = back.AddComponent<PolygonCollider2D>();
            backArea.isTrigger = true;
            backArea.points = new[] { Vector2.zero, new Vector2(-0.6f, top), new Vector2(0, top) };

            var reveal = Node("RevealArea", compass.transform);
            reveal.layer = RevealLayer;
            var revealArea = reveal.AddComponent<PolygonCollider2D>();
            revealArea.isTrigger = true;
            revealArea.points = new[] { Vector2.zero, new Vector2(0, top), new Vector2(top, top) };

            var metronome = Node("Metronome", compass.transform);
            metronome.layer = MetronomeLayer;
            var line = metronome.AddComponent<BoxCollider2D>();
            line.isTrigger = true;
            // Wide enough that a note entering it is still on it after the tutorial's 0.05 s wait
            // and the physics step that follows.
            line.size = new Vector2(0.3f, top);
            line.offset = new Vector2(0, top / 2);
            // ThemeManager turns the line on once the player's delay has passed.
            line.enabled = false;
            var lineSprite = metronome.AddComponent<tk2dSprite>();
            radar.CompassMovement.MetronomeLineSprite = lineSprite;
            objectReference.LineAttack = lineSprite;

            var detector = metronome.AddComponent<MetronomeDetector>();
            detector.MetronomeCollider = line;
            detector.ColliderDebugArea = Node("ColliderDebugArea", metronome.transform, false);
            // Sector 3's aim point starts on the radar's edge; Start places the three of them.
            detector.AimPtSector4 = Node("AimPtSector4", metronome.transform);
            detector.AimPtSector4.transform.position = new Vector3(0, RadarSize / 2 - 0.6f, 0);
            detector.AimPtSector3 = Node("AimPtSector3", metronome.transform);
            detector.AimPtSector2 = Node("AimPtSector2", metronome.transform);
            detector.Sparkles = Node("Sparkles", metronome.transform);
            detector.SparkleSprite = detector.Sparkles.AddComponent<tk2dSprite>();
            detector.SparkleAnimator = detector.Sparkles.AddComponent<tk2dSpriteAnimator>();
            detector.SparkleAnimator.Library = AnimationLibrary(detector.Sparkles, ("Sparkles", true));
            detector.SparklesDual = Node("SparklesDual", metronome.transform);
            detector.SparkleDualSprite = detector.SparklesDual.AddComponent<tk2dSprite>();
            detector.SparkleDualAnimator = detector.SparklesDual.AddComponent<tk2dSpriteAnimator>();
            radar.MetronomeDetector = detector;
            objectReference.MetronomeDetector = detector;

            objectReference.FailEffectL = Node("FailEffectL", metronome.transform).AddComponent<tk2dSprite>();
            objectReference.FailEffectR = Node("FailEffectR", metronome.transform).AddComponent<tk2dSprite>();
            objectReference.SuccessAttack = Node("SuccessAttack");
            objectReference.SuccessAttackSprite = objectReference.SuccessAttack.AddComponent<tk2dSprite>();
            objectReference.SuccessAttackAnimator = objectReference.SuccessAttack.AddComponent<tk2dSpriteAnimator>();
            objectReference.CircleAttack = Node("CircleAttack", metronome.transform);
            objectReference.CircleAttackSprite = objectReference.CircleAttack.AddComponent<tk2dSprite>();

            var finishLine = Node("FinishLine");
            var finishSprite = finishLine.AddComponent<tk2dSprite>();
            var finishTrigger = finishLine.AddComponent<CircleCollider2D>();
            finishTrigger.isTrigger = true;
            finishTrigger.radius = 0.1f;
            var finishLineBehavior = finishLine.AddComponent<FinishLineBehavior>();
            finishLineBehavior.FinishLineSprite = finishSprite;
            finishLineBehavior.FinishLineAnimator = finishLine.AddComponent<tk2dSpriteAnimator>();
            finishLineBehavior.RadarCollection = finishLine.AddComponent<tk2dSpriteCollectionData>();
            radar.CompassModifier.FinishLineBehavior = finishLineBehavior;
            radar.FinishLineBehavior = finishLineBehavior;

            var bomb = Node("Bomb");
            var bombShower = bomb.AddComponent<BombShower>();
            bombShower.BombAnimator = bomb.AddComponent<Animator>();
            radar.CompassModifier.BombShower = bombShower;
        }

        /// <summary>The shield's rings around the radar's centre.</summary>
        private static ShieldRadar BuildShieldRadar(Transform parent)
        {
            var shield = Node("ShieldRadar", parent);
            var shieldRadar = shield.AddComponent<ShieldRadar>();
            shieldRadar.OutCircleTransform = Node("OutCircle", shield.transform).transform;
            shieldRadar.InCircleTransform = Node("InCircle", shield.transform).transform;
            shieldRadar.OuterCircle = Node("OuterCircle", shield.transform).AddComponent<SpriteRenderer>();
            shieldRadar.MiddleCircle = Node("MiddleCircle", shield.transform).AddComponent<SpriteRenderer>();
            shieldRadar.InterCircle = Node("InterCircle", shield.transform).AddComponent<SpriteRenderer>();
            shieldRadar.Flash = Node("Flash", shield.transform).AddComponent<SpriteRenderer>();
            return shieldRadar;
        }

        /// <summary>The theme's background effects: three animators with a state per theme.</summary>
        private static VfxAnimationsPlayer BuildVfx(Transform parent)
        {
            var vfxObject = Node("VFX", parent);
            var vfx = vfxObject.AddComponent<VfxAnimationsPlayer>();
            var skins = vfxObject.AddComponent<SkinsHandler>();
            skins.SkinMaterial = new Material(Shader.Find("Standard")) { name = "SkinMaterial" };
            vfx.SkinsManager = skins;
            vfx.SonarAnimations = new List<string>();
            vfx.BackgroundAnimations = new List<string>();
            vfx.ParticlesAnimations = new List<string>();
            for (var i = 0; i < ThemeCount; i++)
            {
                vfx.SonarAnimations.Add("SonarFx_theme" + i);
                vfx.BackgroundAnimations.Add("BackgroundFx_theme" + i);
                vfx.ParticlesAnimations.Add("ParticlesFx_theme" + i);
            }

            vfx.ThemeFxAnimations = new List<Animator>
            {
                Node("SonarFx", vfxObject.transform).AddComponent<Animator>(),
                Node("BackgroundFx", vfxObject.transform).AddComponent<Animator>(),
                Node("ParticlesFx", vfxObject.transform).AddComponent<Animator>()
            };
            vfx.SonarStandby = Node("SonarStandby", vfxObject.transform, false);
            vfx.SonarStandByOut = Node("SonarStandByOut", vfxObject.transform, false);
            vfx.SonarStandByOutAnimator = vfx.SonarStandByOut.AddComponent<Animator>();
            return vfx;
        }

        /// <summary>One effect object per theme, switched on by EffectsController on a theme change.</summary>
        private static VfxManager BuildVfxManager(Transform parent)
        {
            var vfxManager = Node("ThemesEffects", parent).AddComponent<VfxManager>();
            vfxManager.ThemesEffects = new List<GameObject>();
            for (var i = 0; i < ThemeCount; i++)
            {
                vfxManager.ThemesEffects.Add(Node("ThemeEffect" + i, vfxManager.transform, i == 0));
            }

            return vfxManager;
        }

        /// <summary>
        /// The notes' holder: EnemyGeneration with its pool of notes (made here, as in the scene),
        /// the four sprite collections (A, B, R, D), the enemy type prefabs (told apart by the digit
        /// in their names), the hold container prefab and the arc generation with its prefabs.
        /// </summary>
        public static EnemyGeneration BuildEnemies(Radar radar, ObjectReference objectReference)
        {
            var holder = Node("EnemiesHolder");
            var enemyGeneration = holder.AddComponent<EnemyGeneration>();
            enemyGeneration.RhythmEnemyController = radar.RhythmEnemyController;
            enemyGeneration.ThemeManager = radar.ThemeManager;
            enemyGeneration.TrackProbability = radar.TrackProbability;
            enemyGeneration.DistanceToRepositionInTime = 0.5f;
            objectReference.EnemiesHolder = holder;

            var collections = Node("SpriteCollections");
            enemyGeneration.BeatTypesSpriteCollections = new List<tk2dSpriteCollectionData>();
            foreach (var name in new[] { "BeatsA", "BeatsB", "BeatsR", "BeatsD" })
            {
                enemyGeneration.BeatTypesSpriteCollections.Add(Node(name, collections.transform)
                    .AddComponent<tk2dSpriteCollectionData>());
            }

            objectReference.EnemyType1 = Template(Node("EnemyType1"));
            objectReference.EnemyType2 = Template(Node("EnemyType2"));
            objectReference.EnemyType3 = Template(Node("EnemyType3"));
            objectReference.EnemyType4 = Template(Node("EnemyType4"));
            enemyGeneration.EnemyBContainer = Template(Node("EnemyBContainer"));
            enemyGeneration.EnemyRContainer = Template(Node("EnemyRContainer"));

            var arcGeneration = holder.AddComponent<ArcGeneration>();
            arcGeneration.SplinePrefab = ArcTemplate();
            arcGeneration.SplineDetectorPrefab = ArcDetectorTemplate();
            enemyGeneration.ArcGeneration = arcGeneration;
            objectReference.Enemy2LineSegment = arcGeneration.SplinePrefab;

            var pool = Node("BeatsPool");
            enemyGeneration.BeatsPoolContainer = pool.transform;
            enemyGeneration.BeatsPool = new List<EnemyBehavior>();
            enemyGeneration.BeatsInRadar = new List<EnemyBehavior>();
            // The idle and danger clips loop; the appear, disappear and break clips play once.
            var library = AnimationLibrary(pool, ("BeatA_Idle", true), ("BeatB_Idle", true), ("BeatR_Idle", true),
                ("BeatD_Idle", true), ("BeatBTail_Idle", true), ("Beat_Danger", true));
            for (var i = 0; i < PoolSize; i++)
            {
                enemyGeneration.BeatsPool.Add(BuildNote(pool.transform, objectReference, enemyGeneration, radar, library));
            }

            return enemyGeneration;
        }

        /// <summary>
        /// A pooled note (layer 9): its sprite, animator and mesh, the hit collider, the compass mark
        /// that grows as the line nears, the miss collider (layer 18) and the debug collider area.
        /// </summary>
        private static EnemyBehavior BuildNote(Transform pool, ObjectReference objectReference,
            EnemyGeneration enemyGeneration, Radar radar, tk2dSpriteAnimation library)
        {
            var note = Node("Beat", pool);
            note.layer = BeatLayer;
            note.transform.position = new Vector3(-100f, -100f, 0f);
            var sprite = note.AddComponent<tk2dSprite>();
            var animator = note.AddComponent<tk2dSpriteAnimator>();
            animator.Library = library;
            var collider = note.AddComponent<CircleCollider2D>();
            collider.isTrigger = true;
            collider.radius = 0.2f;
            var enemy = note.AddComponent<EnemyBehavior>();
            enemy.SpriteAnimator = animator;
            enemy.Mesh = note.AddComponent<MeshRenderer>();
            enemy.BeatCollider = collider;
            enemy.EnemySprite = sprite;
            enemy.ObjectReference = objectReference;
            enemy.EnemyACollection = enemyGeneration.BeatTypesSpriteCollections[0];
            enemy.EnemyBCollection = enemyGeneration.BeatTypesSpriteCollections[1];
            enemy.EnemyDCollection = enemyGeneration.BeatTypesSpriteCollections[3];

            var mark = Node("CompassMark", note.transform);
            enemy.CompassMark = mark.AddComponent<tk2dSprite>();
            enemy.CompassMarkScaling = mark.AddComponent<CompassMarkScaling>();
            enemy.CompassMarkScaling.Sprite = enemy.CompassMark;
            enemy.CompassMarkScaling.BeatCollider = collider;
            enemy.CompassMarkScaling.MetronomeCollider = radar.MetronomeDetector.MetronomeCollider;

            var miss = Node("MissCollider", note.transform, false);
            miss.layer = MissLayer;
            var missTrigger = miss.AddComponent<CircleCollider2D>();
            missTrigger.isTrigger = true;
            missTrigger.radius = 0.35f;
            enemy.MissCollider = miss;
            enemy.MissBehavior = miss.AddComponent<MissBehavior>();

            enemy.ColliderArea = Node("ColliderArea", note.transform, false);
            return enemy;
        }

        /// <summary>The arc of a hold: a line renderer with its material.</summary>
        private static GameObject ArcTemplate()
        {
            var spline = Node("Spline");
            var line = spline.AddComponent<LineRenderer>();
            line.sharedMaterial = new Material(Shader.Find("Sprites/Default")) { name = "ArcMaterial" };
            spline.AddComponent<ArcBehavior>();
            return Template(spline);
        }

        /// <summary>The arc's detector: a polygon trigger with ArcDetection.</summary>
        private static GameObject ArcDetectorTemplate()
        {
            var detector = Node("SplineDetector");
            var polygon = detector.AddComponent<PolygonCollider2D>();
            polygon.isTrigger = true;
            detector.AddComponent<ArcDetection>();
            return Template(detector);
        }

        /// <summary>A tk2d animation library of the named clips (loop or once) on the given object.</summary>
        public static tk2dSpriteAnimation AnimationLibrary(GameObject owner, params (string Name, bool Loop)[] clips)
        {
            var library = owner.AddComponent<tk2dSpriteAnimation>();
            var list = new List<tk2dSpriteAnimationClip>();
            foreach (var (name, loop) in clips)
            {
                list.Add(new tk2dSpriteAnimationClip
                {
                    name = name,
                    wrapMode = loop ? tk2dSpriteAnimationClip.WrapMode.Loop : tk2dSpriteAnimationClip.WrapMode.Once
                });
            }

            library.clips = list.ToArray();
            return library;
        }

        /// <summary>The touch region the InputManager listens to for taps, holds and releases.</summary>
        public static TouchRegion BuildTouchRegion(Transform canvas)
        {
            return Ui<TouchRegion>("TouchRegion", canvas);
        }

        #endregion

        #region HUD and screens

        private static void BuildHud(ObjectReference objectReference, Transform canvas)
        {
            var hud = UiNode("HudView", canvas);
            objectReference.HudView = hud;
            objectReference.HUDView = hud;
            objectReference.ScoreValueHUD = Label("ScoreValue", hud.transform, "0").gameObject;
            objectReference.HighscoreValueHUD = Label("HighscoreValue", hud.transform).gameObject;
            objectReference.SpreeScoreValue = Label("SpreeScoreValue", hud.transform).gameObject;
            objectReference.SpreeScoreMultiplierValue = Label("SpreeMultiplierValue", hud.transform).gameObject;
            objectReference.SpreeScoreMultiplierTag = Label("SpreeMultiplierTag", hud.transform).gameObject;
            objectReference.SpreeGlow1 = Ui<Image>("SpreeGlow1", hud.transform).gameObject;
            objectReference.SpreeGlow2 = Ui<Image>("SpreeGlow2", hud.transform).gameObject;
            objectReference.SpreeGlow3 = Ui<Image>("SpreeGlow3", hud.transform).gameObject;
            Label("Countdown", hud.transform);

            var shieldView = UiNode("ShieldView", hud.transform);
            objectReference.ShieldView = shieldView;
            objectReference.ShieldTag = Label("ShieldTag", shieldView.transform, "x1");
            objectReference.ShieldText = objectReference.ShieldTag.transform;

            objectReference.DangerAlertImage = Ui<Animator>("DangerAlert", hud.transform);

            // The shield icon takes the shield a spree of 100 earns; the star is kept while no
            // note is missed.
            var shieldIconObject = UiNode("ShieldIcon", hud.transform);
            shieldIconObject.AddComponent<Animator>();
            var shieldIcon = shieldIconObject.AddComponent<ShieldIcon>();
            shieldIcon.OutCircle = UiNode("OutCircle", shieldIconObject.transform).transform;
            shieldIcon.SubCircle = UiNode("SubCircle", shieldIconObject.transform).transform;
            shieldIcon.ShieldIconClone = UiNode("ShieldIconClone", shieldIconObject.transform, false);
            var spreeShieldImage = Ui<Image>("SpreeShield", shieldIconObject.transform);
            shieldIcon.SpreeShield = spreeShieldImage.gameObject.AddComponent<SpreeShieldManager>();
            shieldIcon.SpreeShield.SpreeShieldImage = spreeShieldImage;
            shieldIcon.ShieldPoints = Label("ShieldPoints", shieldIconObject.transform);
            shieldIcon.RotationSpeed = 4f;

            var star = Ui<Image>("StarSpree", hud.transform);
            star.gameObject.AddComponent<Animator>();
            var starSpree = star.gameObject.AddComponent<StarSpreeManager>();
            starSpree.EnabledStar = Placeholder<Sprite>("StarEnabled");
            starSpree.DisabledStar = Placeholder<Sprite>("StarDisabled");
            starSpree.RotationTime = 1f;
            starSpree.ShieldIcon = shieldIcon;
            starSpree.StarIconClone = UiNode("StarIconClone", star.transform, false);

            var pauseButton = UiNode("PauseButton", hud.transform);
            var pauseInGame = pauseButton.AddComponent<PauseInGameButton>();
            pauseInGame.IconSpree = Ui<RectTransform>("IconSpree", pauseButton.transform);
            pauseInGame.IconHolder = Ui<RectTransform>("IconHolder", pauseButton.transform);
            pauseButton.AddComponent<PauseGame>();
        }

        internal static void BuildPause(ObjectReference objectReference, Transform canvas)
        {
            var pauseMenu = UiNode("PauseMenu", canvas, false);
            objectReference.PauseMenu = pauseMenu;
            objectReference.BlackBg = Ui<Image>("BlackBg", pauseMenu.transform);
            var box = UiNode("BoxContainer", pauseMenu.transform);
            objectReference.BoxContainerAnim = box.AddComponent<Animator>();
            objectReference.ThemeNamePause = Label("ThemeNamePause", box.transform);

            var resume = Ui<Button>("ResumeButton", box.transform);
            Label("ResumeLabel", resume.transform, "Resume");
            resume.gameObject.AddComponent<ResumeGame>();

            var exit = Ui<Button>("ExitButton", box.transform);
            Localized("ExitLabel", exit.transform, "exit");
            exit.onClick.AddListener(() => Object.FindObjectOfType<LoadScene>().LoadNewScene("MainMenuScene"));

            var saveMenu = UiNode("PauseMenuOnSave", canvas, false);
            objectReference.PauseMenuOnSave = saveMenu;
            objectReference.BlackBgSave = Ui<Image>("BlackBgSave", saveMenu.transform);
            objectReference.BoxContainerAnimSave = Ui<Animator>("BoxContainerSave", saveMenu.transform);
        }

        private static void BuildGameOver(ObjectReference objectReference, Transform canvas)
        {
            var gameOver = UiNode("GameOverScreen", canvas, false);
            objectReference.GameOverScreen = gameOver;
            var shower = gameOver.AddComponent<GameOverShower>();
            var title = Localized("GameOverTitle", gameOver.transform, "gameover");
            objectReference.GameOverTitle = title;
            shower.GameOverLabel = title.gameObject;
            shower.ScoreLabel = Label("ScoreValueGameOver", gameOver.transform);
            shower.HighscoreLabel = Label("HighscoreValueGameOver", gameOver.transform);
            objectReference.ScoreValueGameOver = shower.ScoreLabel.gameObject;
            objectReference.HighscoreValueGameOver = shower.HighscoreLabel.gameObject;
            shower.Elipse = Ui<Animator>("Elipse", gameOver.transform).gameObject;

            var retry = Ui<Button>("RetryButton", gameOver.transform);
            shower.RetryBtn = retry.gameObject.AddComponent<Image>();
            Label("RetryLabel", retry.transform, "Retry");
            retry.onClick.AddListener(() => Object.FindObjectOfType<LoadScene>().ReloadSonarScene());

            var exit = Ui<Button>("ExitGameOverButton", gameOver.transform);
            shower.ExitBtn = exit.gameObject.AddComponent<Image>();
            Localized("ExitGameOverLabel", exit.transform, "exit");
            exit.onClick.AddListener(() => Object.FindObjectOfType<LoadScene>().LoadNewScene("MainMenuScene"));

            shower.ShareBtn = Ui<Image>("ShareButton", gameOver.transform);
            shower.RankingBtn = Ui<Image>("RankingButton", gameOver.transform);
        }

        private static void BuildLoading(ObjectReference objectReference, Transform canvas)
        {
            var loading = LoadingOverlay(canvas);
            objectReference.LoadingCanvas = loading.gameObject;
            objectReference.LoadingServerManager = loading;
            objectReference.LoadingText = Label("LoadingText", loading.transform);
        }

        #endregion
    }
}

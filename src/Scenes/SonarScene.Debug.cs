using Code.Scripts.Game.UI;
using core.configs;
using Menus;
using Menus.Buttons;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SceneSetups.SceneKit;

namespace SceneSetups
{
    /// <summary>
    /// The Sonar scene's debug menu: "DebugMenu" carries DebugOptions, SongTimer and
    /// AddShieldsHelper (kept awake, so they hear the song start); "DebugBtn" (HandleDebugMenu)
    /// toggles "DebugPanel", which holds the time scale field (in %), the autoplay, perfect
    /// autoplay, collider and song timer switches, the add-shields button and the frame rate.
    /// </summary>
    internal static partial class SonarScene
    {
        private static void BuildDebugMenu(Transform canvas)
        {
            var debugMenu = UiNode("DebugMenu", canvas);
            var debugOptions = debugMenu.AddComponent<DebugOptions>();
            var addShields = debugMenu.AddComponent<AddShieldsHelper>();

            // The timer shows the song's time once switched on; SongTimer also restarts the
            // song's time at each song start.
            var timerText = Label("SongTimerText", debugMenu.transform);
            timerText.gameObject.SetActive(false);
            debugOptions.SongTimer = timerText.gameObject;
            debugOptions.TimerText = timerText;
            debugMenu.AddComponent<SongTimer>().TimerText = timerText;

            var panel = UiNode("DebugPanel", debugMenu.transform, false).transform;
            var debugBtn = Ui<Image>("DebugBtn", debugMenu.transform).gameObject.AddComponent<Button>();
            Label("DebugText", debugBtn.transform, "DEBUG");
            var handleDebugMenu = debugBtn.gameObject.AddComponent<HandleDebugMenu>();
            handleDebugMenu.ThisButton = debugBtn;
            handleDebugMenu.DebugPanel = panel.gameObject;

            var timescale = Ui<Image>("TimescaleInput", panel).gameObject.AddComponent<TMP_InputField>();
            timescale.textComponent = Label("TimescaleText", timescale.transform);
            timescale.onEndEdit.AddListener(_ => debugOptions.ApplyNewTimescale(timescale));

            DebugSwitch("AutoPlayBtn", panel, "AUTOPLAY", debugOptions.AutoPlay);
            DebugSwitch("AutoPlayPerfectBtn", panel, "PERFECT", debugOptions.AutoPlayPerfect);
            DebugSwitch("CollidersBtn", panel, "COLLIDERS", debugOptions.ShowBeatColliders);
            DebugSwitch("SongTimerBtn", panel, "TIMER", debugOptions.ShowSongTimer);

            var addShieldsBtn = Ui<Image>("AddShieldsBtn", panel).gameObject.AddComponent<Button>();
            Label("AddShieldsText", addShieldsBtn.transform, "SHIELDS");
            addShieldsBtn.onClick.AddListener(addShields.AddShields);

            var frameRate = Label("FPSValue", panel);
            frameRate.gameObject.AddComponent<FrameRateShower>().FPSvalue = frameRate;
        }

        //A switch that starts off (red) and hands its own image to the option it toggles
        private static void DebugSwitch(string name, Transform panel, string text, UnityAction<Image> option)
        {
            var image = Ui<Image>(name, panel);
            image.color = Colors.MenuButtons.RedDisabled;
            Label(name + "Text", image.transform, text);
            image.gameObject.AddComponent<Button>().onClick.AddListener(() => option(image));
        }
    }
}

using Audio_SFX;
using Code.Scripts.Game.UI;
using Code.Scripts.Menus;
using Game.UI;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SceneSetups
{
    /// <summary>
    /// Shorthands the scene setups share to lay out objects the way the editor would: plain and UI
    /// nodes, texts, prefab templates and blank placeholder art.
    /// </summary>
    internal static class SceneKit
    {
        /// <summary>
        /// The application's Twitter keys as the inspector holds them; the stand-in service takes any.
        /// </summary>
        public const string TwitterKey = "app-consumer-key";

        public const string TwitterSecret = "app-consumer-secret";

        /// <summary>
        /// A plain object under the parent (a root when the parent is null), active unless told otherwise.
        /// </summary>
        public static GameObject Node(string name, Transform parent = null, bool active = true)
        {
            var node = new GameObject(name);
            node.transform.SetParent(parent, false);
            node.SetActive(active);
            return node;
        }

        /// <summary>The main camera (tagged MainCamera: the spree zoom and the progress bar read it).</summary>
        public static Camera MainCamera()
        {
            var cameraObject = Node("Main Camera");
            cameraObject.tag = "MainCamera";
            return cameraObject.AddComponent<Camera>();
        }

        /// <summary>
        /// A UI object (with a RectTransform) under the parent.
        /// </summary>
        public static GameObject UiNode(string name, Transform parent, bool active = true)
        {
            var node = new GameObject(name, typeof(RectTransform));
            node.transform.SetParent(parent, false);
            node.SetActive(active);
            return node;
        }

        /// <summary>
        /// A UI object carrying one component of the given kind, which is returned.
        /// </summary>
        public static T Ui<T>(string name, Transform parent, bool active = true) where T : Component
        {
            return UiNode(name, parent, active).AddComponent<T>();
        }

        /// <summary>
        /// A TextMeshPro UI text with its starting text.
        /// </summary>
        public static TextMeshProUGUI Label(string name, Transform parent, string text = "")
        {
            var label = Ui<TextMeshProUGUI>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>
        /// A TextMeshPro UI text filled from the language file by its key (Localize).
        /// </summary>
        public static TextMeshProUGUI Localized(string name, Transform parent, string key)
        {
            var label = Label(name, parent);
            label.gameObject.AddComponent<Game.UI.Localize>().Key = key;
            return label;
        }

        /// <summary>
        /// Blank placeholder art or sound named after what it stands for.
        /// </summary>
        public static T Placeholder<T>(string name) where T : Object
        {
            return Resources.Load<T>(name);
        }

        /// <summary>
        /// An audio clip placeholder of the given length in seconds.
        /// </summary>
        public static AudioClip Clip(string name, float seconds)
        {
            return AudioClip.Create(name, Mathf.RoundToInt(seconds * 44100), 1, 44100, false);
        }

        /// <summary>
        /// A Master Audio sound group under the kept "MasterAudio" object (made in _preload), with one
        /// variation playing a clip of the given length; an existing group is left as it is. Sound
        /// effects check that their group exists before they play it.
        /// </summary>
        public static void SoundGroup(string group, float seconds)
        {
            var masterAudio = GameObject.Find("MasterAudio").transform;
            if (masterAudio.Find(group) != null) return;

            var variation = Node(group, Node(group, masterAudio).transform);
            variation.AddComponent<AudioSource>().clip = Clip(group, seconds);
            variation.AddComponent<DarkTonic.MasterAudio.SoundGroupVariation>();
        }

        /// <summary>
        /// Turns an object built in the setup into a prefab template that Instantiate copies.
        /// </summary>
        public static GameObject Template(GameObject template)
        {
            return Engine.Prefab(template);
        }

        /// <summary>
        /// A touchable button with its click sound.
        /// </summary>
        public static Button SelectableButton(string name, Transform parent, UnityAction onClick)
        {
            var button = Ui<Image>(name, parent).gameObject.AddComponent<Button>();
            button.onClick.AddListener(onClick);

            var soundEffect = button.gameObject.AddComponent<SoundEffect>();
            soundEffect.EffectToLaunchOnHover = "";
            soundEffect.EffectToLaunchOnClick = "Option_Click";
            return button;
        }

        /// <summary>
        /// The keyboard and pad selector of a button, with the collider its OnMouseEnter needs; touch
        /// leaves the button as it is on enable.
        /// </summary>
        public static T Selector<T>(Button button) where T : UIOptionSelectorBase
        {
            PointerCollider(button.gameObject);
            var selector = button.gameObject.AddComponent<T>();
            selector.ThisButton = button;
            selector.SoundEffect = button.GetComponent<SoundEffect>();
            selector.IgnoreEnable = true;
            return selector;
        }

        /// <summary>A graphic that starts fully transparent, in its own colour (a script fades it in).</summary>
        public static T Hidden<T>(T graphic) where T : Graphic
        {
            var color = graphic.color;
            graphic.color = new Color(color.r, color.g, color.b, 0f);
            return graphic;
        }

        /// <summary>
        /// The collider that brings OnMouseEnter to a selector when the pointer comes over it. The
        /// setups lay out no rects, so it has no area of its own: a touch on the object brings the
        /// pointer over it.
        /// </summary>
        public static BoxCollider2D PointerCollider(GameObject selector)
        {
            var collider = selector.AddComponent<BoxCollider2D>();
            collider.size = Vector2.zero;
            return collider;
        }

        /// <summary>
        /// The notification popup ("PopupNotification" with its "PopupMsg"), whose text is set by
        /// whoever shows it; Localize only gives it the font.
        /// </summary>
        public static PopupManager NotificationPopup(Transform canvas)
        {
            var popup = Ui<Image>("PopupNotification", canvas).gameObject;
            popup.AddComponent<Animator>();
            var popupManager = popup.AddComponent<PopupManager>();
            popupManager.ShowingTime = 2f;
            popupManager.PopupError = Placeholder<Sprite>("PopupError");
            popupManager.PopupSuccess = Placeholder<Sprite>("PopupSuccess");
            popupManager.MessagePopup = Label("PopupMsg", popup.transform);
            popupManager.MessagePopup.gameObject.AddComponent<Localize>();
            return popupManager;
        }

        /// <summary>
        /// The Twitter PIN box on the given "PinPopup": "PinTitle", "PinInputField", the hidden
        /// "ErrorMsgPin", "PinAcceptBtn" (sends the typed PIN) and "PinBackBtn" (closes the box).
        /// Each share manager given is handed the box's parts, and a new PIN clears its wrong-PIN
        /// message and allows another try.
        /// </summary>
        public static void TwitterPinPopup(GameObject popup, UnityAction accept, UnityAction back, params ShareManager[] shareManagers)
        {
            var animator = popup.AddComponent<Animator>();
            Localized("PinTitle", popup.transform, "twitterPinTitle");
            var pinInput = SelectableButton("PinInputField", popup.transform, () => { });
            var inputField = pinInput.gameObject.AddComponent<TMP_InputField>();
            inputField.textComponent = Label("PinInputTxt", pinInput.transform);
            var inputSelector = Selector<UIOptionSelectorBase>(pinInput);
            var errorMsg = Hidden(Localized("ErrorMsgPin", popup.transform, "wrongPinNumber"));
            var acceptBtn = SelectableButton("PinAcceptBtn", popup.transform, accept);
            var acceptSelector = Selector<UIOptionSelectorBase>(acceptBtn);
            var acceptEnabled = Localized("AcceptTextEnabled", acceptBtn.transform, "accept").gameObject;
            var acceptDisabled = Localized("AcceptTextDisabled", acceptBtn.transform, "accept").gameObject;
            var backBtn = SelectableButton("PinBackBtn", popup.transform, back);
            Localized("PinBackText", backBtn.transform, "back");
            var backSelector = Selector<UIOptionSelectorBase>(backBtn);

            foreach (var shareManager in shareManagers)
            {
                shareManager.PinPopup = popup;
                shareManager.PinPopupAnimator = animator;
                shareManager.PinInputField = inputField;
                shareManager.PinInputFieldSelector = inputSelector;
                shareManager.ErrorMsg = errorMsg;
                shareManager.AcceptBtnTwtr = acceptBtn;
                shareManager.AcceptBtnSelector = acceptSelector;
                shareManager.AcceptTextEnabledTwitter = acceptEnabled;
                shareManager.AcceptTextDisabledTwitter = acceptDisabled;
                shareManager.BackBtnSelector = backSelector;
                inputField.onValueChanged.AddListener(_ => shareManager.ResetInputMsg());
            }
        }

        /// <summary>
        /// A blank TextMeshPro font material of the given name.
        /// </summary>
        public static Material FontMaterial(string name)
        {
            return new Material(Shader.Find("TextMeshPro/Distance Field")) { name = name };
        }

        /// <summary>
        /// The loading overlay ("LoadingCanvas", hidden) whose black background and spinner
        /// LoadingServerManager fades in and out.
        /// </summary>
        public static LoadingServerManager LoadingOverlay(Transform canvas)
        {
            var loadingCanvas = UiNode("LoadingCanvas", canvas, false);
            var loadingServerManager = loadingCanvas.AddComponent<LoadingServerManager>();
            loadingServerManager.BlackBackground = Ui<Image>("LoadingBlack", loadingCanvas.transform);
            loadingServerManager.BlackBackground.color = new Color(0f, 0f, 0f, 0f);
            loadingServerManager.Loading = Ui<Image>("Loading", loadingCanvas.transform);
            loadingServerManager.Loading.color = new Color(1f, 1f, 1f, 0f);
            loadingServerManager.LoadingAnimator = loadingServerManager.Loading.gameObject.AddComponent<Animator>();
            return loadingServerManager;
        }
    }
}

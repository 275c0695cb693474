// Stand-in for VoxelBusters Native Plugins (NPBinding, UI, Sharing, ShareSheet): there is no native share sheet,
// so a shown sheet has its text and attachment logged and is reported closed.
using AlmostEngine.Screenshot;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eShareResult
    {
        CLOSED
    }

    public delegate void SharingCompletion(eShareResult _result);

    public class NPBinding : MonoBehaviour
    {
        private static UI _ui;
        private static Sharing _sharing;

        static NPBinding()
        {
            StandIn.Engine.Resetting += () =>
            {
                _ui = null;
                _sharing = null;
            };
        }

        public static UI UI => _ui ??= new UI();

        public static Sharing Sharing => _sharing ??= new Sharing();
    }

    public class UI
    {
        // Where a popover (the share sheet on a tablet) points.
        internal Vector2 PopoverPoint { get; private set; }

        public void SetPopoverPointAtLastTouchPosition()
        {
            PopoverPoint = Input.mousePosition;
        }
    }

    public class Sharing
    {
        public void ShowView(ShareSheet _shareSheet, SharingCompletion _onCompletion)
        {
            Debug.Log("Share sheet at " + NPBinding.UI.PopoverPoint + ", text: " + _shareSheet.Text);
            if (_shareSheet.ImageData != null)
            {
                Debug.Log("Share sheet attachment: " + _shareSheet.ImageName + " (image/png, " + _shareSheet.ImageData.Length + " bytes)");
            }
            _onCompletion?.Invoke(eShareResult.CLOSED);
        }
    }

    public class ShareSheet
    {
        public string Text { get; set; }

        internal byte[] ImageData { get; private set; }

        internal string ImageName { get; private set; }

        // The screen as it is now; headless, a blank image of the screen's size.
        public void AttachScreenShot()
        {
            int width = Mathf.Max(1, Screen.width);
            int height = Mathf.Max(1, Screen.height);
            ImageData = BlankPng.Encode(width, height);
            ImageName = "screenshot " + width + "x" + height;
        }
    }

    public class SocialShareSheet : ShareSheet
    {
    }
}

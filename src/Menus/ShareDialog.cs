/*
 * Share button: on click, builds a share sheet from ShareMessage followed by the text shown in
 * ScoreValue, attaches a screenshot and opens the native share view anchored at the last touch.
 * The result is logged when the sheet closes.
 */
using VoxelBusters.NativePlugins;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using core;
using TMPro;

namespace Menus
{
    public class ShareDialog : MonoBehaviour
    {
        public string ShareMessage;
        public GameObject ScoreValue;
        /// <summary>
        /// One sheet is reused for every click; its text is overwritten each time.
        /// </summary>
        private readonly SocialShareSheet _shareSheet = new SocialShareSheet();

        private void Awake()
        {
            transform.GetComponent<Button>().onClick.AddListener(SetPopOver);
        }

        private void SetPopOver()
        {
            var scoreVal = ScoreValue.GetComponent<TMP_Text>();
            // Plain concatenation with no separator, so "Score: " and "1200" give "Score: 1200".
            _shareSheet.Text = ShareMessage + scoreVal.text;
            _shareSheet.AttachScreenShot();
            NPBinding.UI.SetPopoverPointAtLastTouchPosition();
            NPBinding.Sharing.ShowView(_shareSheet, FinishedSharing);
        }

        /// <summary>
        /// Called by the share service when the sheet closes.
        /// </summary>
        private void FinishedSharing(eShareResult result)
        {
            Debug.Log("Finished sharing - " + result);
        }
    }
}

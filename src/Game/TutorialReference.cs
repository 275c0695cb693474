/*
 * Holds references for the tutorial screen and has no behaviour of its own. It keeps mission
 * titles, a countdown, two parallel sets of instruction texts and control images, and extra
 * instruction texts. It also keeps a set of sprites, the movement arrow with its renderer and
 * animator, five beat images, a box background and a game-over text.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public class TutorialReference : MonoBehaviour
    {
        #region General

        public GameObject MisionTitle3;
        public GameObject MisionTitle5;

        public Image Countdown;
        public GameObject CountdownGo;

        #endregion

        #region Normal

        /// <summary>
        /// The Normal and Help regions declare the same five elements (a text, a plus sign and
        /// three images), so each Help field mirrors its Normal counterpart.
        /// </summary>
        public TextMeshProUGUI InstructionText;
        public TextMeshProUGUI PlusSign;

        public Image SingleControlText;
        public Image DoubleControlText1;
        public Image DoubleControlText2;

        #endregion

        #region Help

        public TextMeshProUGUI InstructionTextHelp;
        public TextMeshProUGUI PlusSignHelp;

        public Image SingleControlTextHelp;
        public Image DoubleControlText1Help;
        public Image DoubleControlText2Help;

        #endregion

        public TextMeshProUGUI InstructionTextSpecial;
        public TextMeshProUGUI InstructionTextSpecial1;
        public TextMeshProUGUI InstructionTextSpecial2;

        /// <summary>
        /// These are sprite assets rather than scene objects, and nothing in this class applies
        /// them.
        /// </summary>
        public Sprite BeatA;
        public Sprite BeatACross;
        public Sprite BeatB;
        public Sprite BeatBCross;
        public Sprite BeatD;
        public Sprite BeatDCross;
        public Sprite BeatY;
        public Sprite BeatYCross;
        public Sprite BoxBlue;
        public Sprite BoxGreen;
        public Sprite BoxPink;
        public Sprite BoxYellow;
        public Sprite MovArrowBlue;
        public Sprite MovArrowGreen;
        public Sprite MovArrowPink;
        public Sprite MovArrowYellow;
        public SpriteRenderer MovementArrow;
        public GameObject MovementArrowGo;
        public Animator MovementArrowAnimator;

        public Image Beat1;
        public Image Beat2;
        public Image Beat3;
        public Image Beat4;
        public Image Beat5;
        public Image BoxBackground;

        public TextMeshProUGUI GameOverText;
    }
}

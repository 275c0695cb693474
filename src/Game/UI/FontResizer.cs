/*
 * Adjusts this text's size or content once, in Start, based on the GameManager's current language
 * index and this object's name. The same component can sit on many texts, and only the named ones
 * change.
 */
using core.configs;
using TMPro;
using UnityEngine;


namespace Game.UI
{
    public class FontResizer : MonoBehaviour
    {
        private TextMeshProUGUI _textMesh;
        private GameManager _gameManager;

        private void Start()
        {
            _gameManager = FindObjectOfType<GameManager>();

            _textMesh = GetComponent<TextMeshProUGUI>();
            SetTextMesh();
        }

        private void SetTextMesh()
        {
            // The default branch runs only for indices without a case, so under index 3, 4, 6 or
            // 10 ControlHelp keeps its size. For example, index 4 with an object named PopupMsg
            // gives size 22, because that case resizes every object except FirstExplanation.
            switch (_gameManager.CurrentActiveLanguage)
            {
                case (3):
                    if (gameObject.name == "FirstExplanation")
                    {
                        _textMesh.fontSize = 18;
                    }

                    break;
                case (4):
                    if (gameObject.name != "FirstExplanation")
                    {
                        _textMesh.fontSize = 22;
                    }

                    break;
                case (6):
                    if (gameObject.name == "RankingTitle")
                    {
                        _textMesh.text = "";
                    }

                    break;
                case (10):
                    if (gameObject.name == "RankingTitle")
                    {
                        _textMesh.fontSize = 20;
                    }

                    if (gameObject.name == "PopupMsg")
                    {
                        _textMesh.fontSize = 12;
                    }

                    break;
                default:
                    if (gameObject.name == "ControlHelp")
                    {
                        _textMesh.fontSize = 30;
                    }

                    break;
            }
        }
    }
}

/*
 * Displays one ranked row. Each setter stores its value in the public field and writes it to the
 * text component on the matching label object, which is looked up on every call.
 */
using UnityEngine;
using UILabel = TMPro.TextMeshProUGUI;

namespace Menus
{
    public class Entry : MonoBehaviour
    {
        public int Rank;
        public string Username;
        public string Score;
        public GameObject LabelRank;
        public GameObject LabelName;
        public GameObject LabelScore;

        public void SetRank(int rank)
        {
            Rank = rank;
            LabelRank.GetComponent<UILabel>().text = Rank.ToString();
        }

        public void SetName(string n)
        {
            Username = n;
            LabelName.GetComponent<UILabel>().text = Username;
        }

        public void SetScore(string score)
        {
            Score = score;
            LabelScore.GetComponent<UILabel>().text = Score;
        }
    }
}

/*
 * Read-only row holding a rank, a username, a score and a star string, all set once in the
 * constructor.
 */
using TMPro;
using UnityEngine;

namespace Game.Database
{
    public class PlayerEntryDefault
    {
        public readonly int Rank;
        public readonly string Username;
        public readonly int Score;
        public readonly string Star;

        public PlayerEntryDefault(int rank, string username, int score, string star)
        {
            Rank = rank;
            Username = username;
            Score = score;
            Star = star;
        }
    }
}

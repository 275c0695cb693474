/*
 * Read-only row holding a rank, a username, a score, a numeric level and a numeric star count, all
 * assigned in the constructor.
 */
using TMPro;
using UnityEngine;

namespace Game.Database
{
    public class PlayerEntryPlus
    {
        public readonly int Rank;
        public readonly string Username;
        public readonly int Score;
        public readonly int Level;
        public readonly int Stars;

        public PlayerEntryPlus(int rank, string username, int score, int level, int stars)
        {
            Rank = rank;
            Username = username;
            Score = score;
            Level = level;
            Stars = stars;
        }
    }
}

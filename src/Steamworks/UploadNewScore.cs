/*
 * Uploads a fixed score to the "Feet Traveled" leaderboard through the leaderboard singleton, with
 * an empty result callback.
 */
using EasySteamLeaderboard;
using UnityEngine;

namespace Steamworks
{
    public class UploadNewScore : MonoBehaviour
    {
        private void UploadScore()
        {
            RFG_ESL_Singleton<EasySteamLeaderboards>.Instance.UploadScoreToLeaderboard("Feet Traveled", 26555,
                result =>
                {
                    
                });
        }
        
    }
}

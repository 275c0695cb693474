// Stand-in for Easy Steam Leaderboard's RFG_ESL_Singleton<T>: the component of type T in the scene, or one made on a new GameObject.
using UnityEngine;

namespace EasySteamLeaderboard
{
    public class RFG_ESL_Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        static RFG_ESL_Singleton()
        {
            StandIn.Engine.Resetting += () => _instance = null;
        }

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                if (_instance == null)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return _instance;
            }
        }
    }
}

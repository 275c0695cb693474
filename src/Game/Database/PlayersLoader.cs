/*
 * Loads all player records over HTTP and stores them, split on ';', in AllPlayers. Callers call
 * LoadPlayersData and then poll FinishedPetition. It is false while the request runs and becomes
 * true when the request ends, whether it succeeded or failed.
 */
using System.Collections;
using Plugins.core;
using UnityEngine;

namespace Game.Database
{
    public class PlayersLoader : MonoBehaviour
    {
        public string[] AllPlayers;
        public bool FinishedPetition;

        public void LoadPlayersData(int loadMode)
        {
            FinishedPetition = false;
            StartCoroutine(GetData(loadMode));
        }

        private IEnumerator GetData(int loadMode)
        {
            // loadMode is added to the route as the LoadMode query value.
            var route = (Application.platform == RuntimePlatform.WebGLPlayer ? core.configs.Saves.Routes.GetAllPlayersUrl : core.configs.Saves.Routes.GetAllPlayersUrl) + $"LoadMode={loadMode}";
            var www = new WWW(route);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Error connecting to DB - " + www.error);
                core.EventDispatcher.OnGETError(www);
            }
            else
            {
                core.EventDispatcher.OnGETSuccess(www);
                // On error AllPlayers keeps its earlier contents, so FinishedPetition being true
                // does not mean the data is fresh.
                AllPlayers = System.Text.Encoding.UTF8.GetString(www.bytes).Split(';');
            }
            FinishedPetition = true;
        }
    }
}

/*
 * Starts the social platform login on the first load of the "loading" scene; after that, it saves
 * player statistics and clears the session setup when "main_menu" loads following another scene.
 * Start adds a PlayGamesHelperObject, and the scene handler stays subscribed from Awake until
 * OnDestroy.
 */
using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.OurUtils;

public class InvokeSocialPlatformLogin : MonoBehaviour {
  bool askedAlready = false;
  bool savedAlready = false;

  void Awake() {
    UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;
  }

  void Start() {
    gameObject.AddComponent<PlayGamesHelperObject>();
  }

  void OnDestroy() {
    UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
  }

  private void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode) {
    if (askedAlready) {
      if (scene.name == "main_menu") {
        if (!savedAlready) {
          Settings.Data.PlayerProfile.SaveStatistics();
          GameSessionData.Instance.Setup = null;
          savedAlready = true;
        }
      } else {
        // Any other scene rearms saving, so back-to-back main_menu loads save only once.
        savedAlready = false;
      }
      return;
    }

    if (scene.name == "loading") {
      // Setting savedAlready here keeps the first "main_menu" load after login from saving.
      savedAlready = askedAlready = true;
      GameSessionData.Instance.Setup = null;
      Settings.Data.PlayerProfile.InvokeSocialPlatformLogin();
    }
  }
}

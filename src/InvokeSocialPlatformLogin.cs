using UnityEngine;
using GooglePlayGames;
using GooglePlayGames.OurUtils;

public class InvokeSocialPlatformLogin : MonoBehaviour {
  bool askedAlready = false;
  bool saveAlredy = false;

  void Awake() {
    UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;
  }

  void Start() {
    gameObject.AddComponent<PlayGamesHelperObject>();
  }

  void OnDestroy() {
    UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
  }

  /// <summary>
  /// Login runs once, on the first load of "loading". After that, statistics are saved on reaching
  /// "main_menu", once per visit; loading any other scene allows the next save.
  /// </summary>
  private void SceneManager_sceneLoaded(UnityEngine.SceneManagement.Scene arg0, UnityEngine.SceneManagement.LoadSceneMode arg1) {
    if (askedAlready) {
      if (arg0.name == "main_menu") {
        if (!saveAlredy) {
          Settings.Data.PlayerProfile.SavesStatistics();
          GameSessionData.Instance.Setup = null;
          saveAlredy = true;
        }
      } else {
        saveAlredy = false;
      }
      return;
    }

    if (arg0.name == "loading") {
      // Setting saveAlredy here keeps the first "main_menu" load after login from saving.
      saveAlredy = askedAlready = true;
      GameSessionData.Instance.Setup = null;
      Settings.Data.PlayerProfile.InvokeSocialPlatformLogin();
    }
  }
}

/*
 * While enabled, forces word wrap on every found rich text label after each scene load if the
 * current language wraps.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class WordwrapLanguageSetup : MonoBehaviour {
  void OnEnable() {
    SceneManager.sceneLoaded += OnLevelFinishedLoading;
  }

  void OnDisable() {
    SceneManager.sceneLoaded -= OnLevelFinishedLoading;
  }

  private void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode) {
    if (Settings.Data.DoesCurrentLanguageWordwrap()) {
      // FindObjectsOfType skips inactive objects, so those labels keep their setting.
      dfRichTextLabel[] richTextLabels = FindObjectsOfType<dfRichTextLabel>();
      if (richTextLabels != null) {
        for (int i = 0; i < richTextLabels.Length; i++) {
          richTextLabels[i].ForceWordwrap = true;
        }
      }
    }
  }
}

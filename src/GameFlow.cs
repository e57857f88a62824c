using System;
using Loading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The level's controller: pause state and leaving the level.
/// </summary>
public class GameFlow : MonoBehaviour
{
    public event Action onDestroy;

    [SerializeField]
    private PauseMenuControl _pauseMenu;

    public bool Paused
    {
        get { return _pauseMenu && _pauseMenu.Paused; }
    }

    /// <summary>
    /// Back to the main menu, once the screen has faded out.
    /// </summary>
    public void ExitGame(bool faded)
    {
        Loader.NextLevelName = "main_menu";
        Loader.GoToLoading(!faded);
    }

    /// <summary>
    /// The level again from its start, through the loading scene.
    /// </summary>
    public void RestartGame()
    {
        Loader.NextLevelName = SceneManager.GetActiveScene().name;
        Loader.GoToLoading();
    }

    private void OnDestroy()
    {
        if (onDestroy != null)
            onDestroy();
    }
}

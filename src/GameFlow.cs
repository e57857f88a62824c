using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Gameplay.Scavenge;
using Assets.Scripts.GUI.Scavenge;
using Loading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The level's controller: the watch runs the prepare time and then the game time; the player
/// moves and grabs only in the game time; at the end what reached the shelter is handed on.
/// </summary>
public class GameFlow : MonoBehaviour
{
    public event Action onDestroy;

    [SerializeField]
    private PauseMenuControl _pauseMenu;
    [SerializeField]
    private ScavengePlayer _player;
    [SerializeField]
    private Watch _watch;
    [SerializeField]
    private Inventory _inventory;
    [SerializeField]
    private TutorialHands _hands;
    [SerializeField]
    private float _hideHandsTime = 1f;
    /// <summary>
    /// The family members to bring in, by their names in the shelter.
    /// </summary>
    [SerializeField]
    private string[] _familyMembers = { "mom", "son", "daughter" };

    private bool _ended;

    public bool Paused
    {
        get { return _pauseMenu && _pauseMenu.Paused; }
    }

    private void Start()
    {
        _player.PlayerInventory.Initialize();
        _player.PlayerMovement.Block(true);
        _player.PlayerInteraction.enabled = false;
        StartCoroutine(GUIHelper.DoCircleFade(true, 1f, 0f));
        _watch.StartTicking();
    }

    /// <summary>
    /// The prepare time is over: the player moves and grabs, and the inventory shows.
    /// </summary>
    public void StartGame()
    {
        _player.PlayerMovement.Block(false);
        _player.PlayerInteraction.enabled = true;
        _player.PlayerInventory.InventoryShown = true;
        _inventory.Show.Play();
    }

    /// <summary>
    /// The time is up: whoever is at the shelter door got in.
    /// </summary>
    public void EndLevel()
    {
        if (_ended)
            return;
        _ended = true;
        _player.PlayerMovement.Block(true);
        _player.PlayerInteraction.enabled = false;
        _player.PlayerInventory.InventoryShown = false;
        _inventory.Hide.Play();

        GameSessionData data = GameSessionData.Instance;
        data.GotToBunker = _player.PlayerInteraction.InShelter;
        HandOver(data, GlobalTools.GetShelterInventory().GetItems());
        Loader.NextLevelName = data.Setup.GameType == EGameType.FULL && data.GotToBunker ? "level_survival" : "conclusion";
        Loader.GoToLoading();
    }

    /// <summary>
    /// What reached the shelter goes on to the survival phase: the family members who got in (the
    /// others are lost), the food and water, the items. The conclusion and the records count it.
    /// </summary>
    private void HandOver(GameSessionData data, Item[] brought)
    {
        List<string> family = new List<string>();
        int items = 0, food = 0, water = 0;
        foreach (Item item in brought)
        {
            if (Array.IndexOf(_familyMembers, item.SurvivalName) >= 0)
                family.Add(item.SurvivalName);
            else if (item.SurvivalName == "food")
                food++;
            else if (item.SurvivalName == "water")
                water++;
            else
            {
                data.AddAvailableItem(item.SurvivalName);
                items++;
            }
        }
        data.FamilyInShelter = family;
        data.SetSurvivalData(false, false, items, family.Count, water, food);

        ConclusionData conclusion = data.Conclusion;
        conclusion.ControlCharsAlive = data.GotToBunker;
        conclusion.SetSurvived("dad", data.GotToBunker);
        foreach (string member in _familyMembers)
            conclusion.SetSurvived(member, family.Contains(member));

        int collected = items + food + water;
        PlayerProfile profile = Settings.Data.PlayerProfile;
        profile.AddRecord(data.GotToBunker ? "SurvivedScavenge" : "PerishedScavenge", 1);
        if (!data.GotToBunker)
            profile.AddRecord("NukePerished", 1);
        profile.AddRecord("TotalItemsCollected", collected);
        if (collected > profile.GetRecord<int>("MostItemsCollected"))
            profile.AddRecord("MostItemsCollected", collected - profile.GetRecord<int>("MostItemsCollected"));
    }

    /// <summary>
    /// The level again from its start.
    /// </summary>
    public void RestartGame()
    {
        if (_ended)
            return;
        _ended = true;
        _player.PlayerMovement.Block(true);
        _player.PlayerInteraction.enabled = false;
        Loader.NextLevelName = SceneManager.GetActiveScene().name;
        Loader.GoToLoading();
    }

    /// <summary>
    /// The tutorial hands fade out.
    /// </summary>
    public void HideHands()
    {
        if (_hands && _hands.gameObject.activeInHierarchy)
            StartCoroutine(FadeHands());
    }

    public void HideHandsImmediate()
    {
        if (_hands)
            _hands.gameObject.SetActive(false);
    }

    private IEnumerator FadeHands()
    {
        Image[] controls = _hands.Controls;
        for (float t = 0f; t < _hideHandsTime; t += Time.deltaTime)
        {
            foreach (Image image in controls)
                image.color = new Color(1f, 1f, 1f, 1f - t / _hideHandsTime);
            yield return null;
        }
        HideHandsImmediate();
    }

    /// <summary>
    /// Back to the main menu, once the screen has faded out.
    /// </summary>
    public void ExitGame(bool faded)
    {
        Loader.NextLevelName = "main_menu";
        Loader.GoToLoading(!faded);
    }

    private void OnDestroy()
    {
        if (onDestroy != null)
            onDestroy();
    }
}

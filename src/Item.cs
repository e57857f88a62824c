using UnityEngine;

/// <summary>
/// An item of the game: in a scavenge level, a thing (or family member) to grab; in the shelter,
/// the template of what the family has.
/// </summary>
public class Item : MonoBehaviour
{
    [SerializeField]
    private string _survivalName = string.Empty;
    [SerializeField]
    private string _name = string.Empty;
    [SerializeField]
    private string _iconName = string.Empty;
    [SerializeField]
    private int _weight = 1;
    [SerializeField]
    private bool _canBeDamaged;

    /// <summary>
    /// The item's key in the shelter, such as "food" or "gasmask".
    /// </summary>
    public string SurvivalName { get { return _survivalName; } }
    public string Name { get { return _name; } }
    public string IconName { get { return _iconName; } }
    public int Weight { get { return _weight; } }
    public bool CanBeDamaged { get { return _canBeDamaged; } }
}

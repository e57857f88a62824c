using UnityEngine;

/// <summary>
/// Something in the level that breaks when it has taken enough hits: it is destroyed, leaving its
/// broken version, if it has one, in its place.
/// </summary>
public class DestructionEffector : MonoBehaviour
{
    [SerializeField]
    private int _strength = 30;
    [SerializeField]
    private GameObject _broken;

    public void Hit(int damage)
    {
        _strength -= damage;
        if (_strength <= 0)
        {
            if (_broken != null)
                _broken.SetActive(true);
            Destroy(gameObject);
        }
    }
}

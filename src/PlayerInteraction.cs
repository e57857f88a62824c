using System.Collections;
using UnityEngine;

/// <summary>
/// The player's hands in a scavenge level: a tap (or Space) grabs the item or family member in
/// reach into the inventory; at the shelter door everything carried is dropped into the shelter.
/// </summary>
public class PlayerInteraction : MonoBehaviour
{
    [SerializeField]
    private PlayerInventory _inventory;
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private Transform _shelterDoor;
    [SerializeField]
    private float _reach = 1.2f;
    [SerializeField]
    private float _grabTime = 0.5f;
    [SerializeField]
    private float _dropTime = 0.5f;
    [SerializeField]
    private float _grabLimitDelay = 1.5f;

    private float _grabLimitTime;
    private bool _busy;

    /// <summary>
    /// True while the player stands at the shelter door.
    /// </summary>
    public bool InShelter
    {
        get { return _shelterDoor && Vector3.Distance(transform.position, _shelterDoor.position) <= _reach; }
    }

    private void Update()
    {
        if (_busy)
            return;
        if (InShelter && !_inventory.IsInventoryEmpty())
            StartCoroutine(Drop());
        else if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space))
            Grab(ItemInReach());
    }

    /// <summary>
    /// The nearest item in reach that is still in the house; null when there is none.
    /// </summary>
    public Item ItemInReach()
    {
        Item nearest = null;
        float distance = _reach;
        foreach (Item item in FindObjectsOfType<Item>())
        {
            float d = Vector3.Distance(transform.position, item.transform.position);
            if (d <= distance)
            {
                nearest = item;
                distance = d;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Keeps the no-room alert back for a while, so that it does not follow the full label at once.
    /// </summary>
    public void DelayShowGrabLimit()
    {
        _grabLimitTime = Time.time + _grabLimitDelay;
    }

    private void Grab(Item item)
    {
        if (item == null)
            return;
        if (_inventory.WillItemFit(item))
            StartCoroutine(GrabItem(item));
        else if (Time.time >= _grabLimitTime)
            _inventory.ShowGrabLimit();
    }

    private IEnumerator GrabItem(Item item)
    {
        _busy = true;
        _animator.SetBool("grabbing", true);
        yield return new WaitForSeconds(_grabTime);
        // The grabbed item leaves the house; the inventory keeps it.
        if (_inventory.AddItem(item))
            item.gameObject.SetActive(false);
        _animator.SetBool("grabbing", false);
        _busy = false;
    }

    private IEnumerator Drop()
    {
        _busy = true;
        _animator.SetBool("dropping", true);
        yield return new WaitForSeconds(_dropTime);
        _inventory.DropEverythingToBunker();
        _animator.SetBool("dropping", false);
        _busy = false;
    }
}

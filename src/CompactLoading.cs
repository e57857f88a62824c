using UnityEngine;

/// <summary>
/// Loading widget facade
/// </summary>
public class CompactLoading : MonoBehaviour
{
    public static CompactLoading I;

    private float _originalYPosition;
    /// <summary>
    /// Number of frames the overlay stays active after Awake before it hides itself.
    /// </summary>
    private int _updatesCount = MaxUpdatesCount;
    private const int MaxUpdatesCount = 3;

    private void Awake()
    {
        I = this;
        _updatesCount = MaxUpdatesCount;
    }

    // Use this for initialization
    void Start()
    {
        // Record y before Show moves it, so the 4:3 offset is always taken from this value and
        // never adds up.
        _originalYPosition = this.transform.position.y;
        Show();
    }

    // Update is called once per frame
    void Update()
    {
        if (_updatesCount <= 0)
        {
            return;
        }

        _updatesCount--;

        if (_updatesCount <= 0)
        {
            this.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the overlay again and clears I. The frame counter is spent, so Update no longer
    /// hides it.
    /// </summary>
    public void Use()
    {
        _updatesCount = 0;
        Show();
        this.gameObject.SetActive(true);
        I = null;
    }

    private void Show()
    {
        var panel = this.gameObject.GetComponent<dfPanel>();
        panel.BringToFront();
        panel.ResetLayout();
        panel.IsVisible = true;
        Vector3 currentPosition = panel.transform.position;
        ResolutionHandler resolutionHandler = GameObject.FindObjectOfType<ResolutionHandler>();
        if(resolutionHandler)
        {
            // On 4:3 screens the overlay sits 0.3 units below its original position.
            bool is43 = ResolutionHandler.Is43(resolutionHandler.SelectedAspectRatio.AspectRatio);
            if (is43)
                currentPosition.y = _originalYPosition - 0.3f;
        }
        currentPosition.z = -0.15f;
        panel.transform.position = currentPosition;
    }
}

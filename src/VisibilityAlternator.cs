/*
 * Shows one image of _controls at a time, moving to the next every _duration seconds and wrapping
 * back to the first.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisibilityAlternator : MonoBehaviour
{
    [SerializeField]
    private float _duration = 0.75f;
    [SerializeField]
    private Image[] _controls;

    public Image[] Controls
    {
        get { return _controls;  }
    }

    private float _counter;
    private int _index;


    private void Start()
    {
        // _controls must hold at least one image, since element 0 is read here.
        _controls[0].enabled = true;
        for (int i = 1; i < _controls.Length; i++)
        {
            _controls[i].enabled = false;
        }
        _counter = _duration;
    }

    private void Update()
    {
        // Overshoot carries over: at 0.75 s, a counter of -0.05 becomes 0.70, which keeps the
        // period steady. With three images, index 2 wraps to 0.
        _counter -= Time.deltaTime;
        if(_counter < 0)
        {
            _counter += _duration;
            _controls[_index].enabled = false;
            _index = (++_index) % _controls.Length;
            _controls[_index].enabled = true;
        }
    }


}

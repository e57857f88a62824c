/*
 * Flies a sprite once along a randomly chosen Bezier path. StartMove shows the control, resets
 * state and starts FlyRoutine, which calls Move once per frame until Reset(false) ends the flight.
 * Move turns elapsed time into path progress. SelectPath picks a side at random, flips the sprite
 * to match, and activates one path from that side's array.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Fly : MonoBehaviour
{
    [SerializeField]
    private float _fullFlyTime = 5f;
    [SerializeField]
    private BezierCurve[] _pathsRight;    
    [SerializeField]
    private BezierCurve[] _pathsLeft;
    private BezierCurve _currentPath;
    [SerializeField]
    private bool _deactivateAfterUse = false;
    
    private AudioSource _flySound = null;
    private bool _moving = false;
    private float _currentFlyTime = 0f;
    private float _pathProgress = 0f;
    private bool _movingRight = true;
    
    void Start() {
    }
    
    void Update() {
    }
    
    public void StartMove() {
        dfControl control = GetComponent<dfControl>();
        if(control != null)
            control.IsVisible = true;
        // A call during a flight is ignored, so a second coroutine is never started on top of the
        // running one.
        if(!_moving) {
           Reset(true);
           StartCoroutine(FlyRoutine());
        }
    }
    
    IEnumerator FlyRoutine() {
        while(_moving && _currentPath != null) {
            Move();
            yield return new WaitForEndOfFrame();
        }
    }
    
    void Reset(bool move) {
        _pathProgress = 0f;
        if(_currentPath != null)
            _currentPath.gameObject.SetActive(false);
        _currentPath = null;
        _currentFlyTime = 0f;
        _moving = move;
        if(move) {
            // If the chosen side has no paths, _currentPath stays null and FlyRoutine exits at
            // once, though the buzz sound still starts.
            SelectPath();
            _flySound = GlobalTools.PlaySound ("FlyBuzz", false, 1f);
        }
        else {
            if(_deactivateAfterUse)
                gameObject.SetActive(false);
        }
    }
    
    void Move() {
        _currentFlyTime += Time.deltaTime;
        // Progress is elapsed time over total time, clamped to 0..1; with _fullFlyTime 5, after 2
        // seconds it is 0.4.
        _pathProgress = Mathf.Clamp(_currentFlyTime / _fullFlyTime, 0f, 1f);
        // Reset clears _currentPath, which also ends the FlyRoutine loop on its next check.
        if(Mathf.Approximately(_pathProgress, 1f))
            Reset(false);
        if(transform != null && _currentPath != null)
            transform.position = _currentPath.GetPointAt(_pathProgress);
    }
    
    public void StopSound() {
        if(_flySound != null)
            SoundManager.Instance.StopSFXObject(_flySound);
    }
    
    private void SelectPath() {
        // The integer overload excludes the upper bound, so this is 0 or 1, an even chance of
        // moving right.
        _movingRight = UnityEngine.Random.Range(0, 2) > 0;
        GetComponent<dfSprite>().Flip = (_movingRight ? dfSpriteFlip.FlipHorizontal : dfSpriteFlip.None);
        if(_movingRight) {
            if(_pathsRight != null && _pathsRight.Length > 0)
                _currentPath = _pathsRight[UnityEngine.Random.Range(0, _pathsRight.Length)];
        }
        else if(_pathsLeft != null && _pathsLeft.Length > 0)
            _currentPath = _pathsLeft[UnityEngine.Random.Range(0, _pathsLeft.Length)];
        if(_currentPath != null)
            _currentPath.gameObject.SetActive(true);
    }
}

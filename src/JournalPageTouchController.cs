/*
 * Handles touch input on the journal page and animates it in and out. Vertical pans move the page
 * and leave momentum that Update keeps applying and damping. Pinch gestures rescale it within
 * MinScale..MaxScale, and horizontal flicks turn pages through SurvivalControl.PullState or
 * PushState. SurvivalControl show and hide events ease position and scale with coroutines. These
 * share _isFlickingAllowed, _hidingJournal, scrollMomentum and _storedScale, so a hide stores the
 * zoom that the next show restores.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class JournalPageTouchController : MonoBehaviour
{
    /// <summary>
    /// Compared against the flick distance after it is converted from pixels with PixelsToUnits.
    /// </summary>
    public float TurnPageThreshold = 5.0f;

    public SurvivalControl SurvivalController;

    public GameObject Hands;

    public float MaxScale = 2.0f;
    public float MinScale = 0.5f;
    /// <summary>
    /// Multiplied by Background.Height in MovePanel to get the page height; Awake replaces it with
    /// 1 whenever ResolutionHandler.Is43 returns false.
    /// </summary>
    public float PageHeightAdjust = -200.0f;
    public float ScrollToTopForce = 200.0f;
    public dfControl Background;
    public float TempHideDuration = 0.3f;
    public float TempShowDuration = 0.3f;
    public float HideDuration = 0.3f;
    public float ShowDuration = 0.3f;
    public float SmoothToY0Duration = 0.15f;
    public float TurnPageScrollToTopDelay = 0.3f;
    public float SmallScreenDefaultZoom = 1.5f;
    public float LargeScreenDefaultZoom = 1f;
    public float HideHandsDuration = 0.75f;

    private dfControl control;
    private dfPanGesture _panGesture;
    private bool isMouseDown;
    private Vector2 scrollMomentum;
    /// <summary>
    /// Set by the hide handlers and cleared by the show handlers; the delayed scroll and the
    /// tap-to-show registration both check it after their waits.
    /// </summary>
    private bool _hidingJournal = false;
    private bool _handsHidden;
    private List<dfSprite> _handSprites = new List<dfSprite>(7);
    /// <summary>
    /// Cleared while hiding and during resize gestures; set again after a show animation or when
    /// the resize ends.
    /// </summary>
    private bool _isFlickingAllowed = true;
    /// <summary>
    /// Holds the zoom while the journal is hidden so a later show can ease back to it.
    /// </summary>
    private float _storedScale = 1f;
    /// <summary>
    /// Velocity that SmoothDamp carries between frames while momentum decays.
    /// </summary>
    private Vector2 _journalVelocity = Vector2.zero;

    private void Awake()
    {
        var resHandler = FindObjectOfType<ResolutionHandler>();
        var is43 = ResolutionHandler.Is43(resHandler.SelectedAspectRatio.AspectRatio);
        // Awake needs a ResolutionHandler in the scene, since its result is used without a null
        // check.
        if (!is43)
        {
            PageHeightAdjust = 1f;
        }
    }

    void Start()
    {
        // Cache the control; we will use this a lot
        this.control = GetComponent<dfControl>();
        this._panGesture = GetComponent<dfPanGesture>();

        this._panGesture.PanGestureStart += new dfGestureEventHandler<dfPanGesture>(OnPanGestureStart);
        this._panGesture.PanGestureMove += new dfGestureEventHandler<dfPanGesture>(OnPanGestureMove);
        this._panGesture.PanGestureEnd += new dfGestureEventHandler<dfPanGesture>(OnPanGestureMoveEnd);

        // Devices under 6 inches start at the small-screen zoom; with the defaults, 1.5 already
        // lies within 0.5..2 and is kept.
        if (PhysicalScreen.DiagonalInches < 6f)
        {
            _storedScale = Mathf.Clamp(SmallScreenDefaultZoom, MinScale, MaxScale);
        }
        else
        {
            _storedScale = Mathf.Clamp(LargeScreenDefaultZoom, MinScale, MaxScale);
        }
        SurvivalController.HideTheJournalTemp += SurvivalController_HideTheJournalTemp;
        SurvivalController.ShowTheJournalTemp += SurvivalController_ShowTheJournalTemp;
        SurvivalController.HideTheJournal += SurvivalController_HideTheJournal;
        SurvivalController.ShowTheJournal += SurvivalController_ShowTheJournal;
        SurvivalController.PageTurned += SurvivalController_PageTurned;
    }

    /// <summary>
    /// Runs the fade at most once, and only when Hands exists and is active.
    /// </summary>
    private void HideHands() {
        if(_handsHidden)
            return;
        if(Hands == null)
            return;
        if(!Hands.activeInHierarchy)
            return;
        _handsHidden = true;
        StartCoroutine(FadeOutHands(HideHandsDuration));
    }
    
    private System.Collections.IEnumerator FadeOutHands(float duration) {
        // Waits one frame before reading the hand sprites and starting the fade.
        yield return null;
        float step = 1f / duration;
        float t = 0f;
        dfPanel panel = Hands.GetComponent<dfPanel>();
        
        Hands.GetComponentsInChildren<dfSprite>(true, _handSprites);
        while (t < 1f) {
            t += Time.deltaTime * step; 
            // Opacity eases from 1 to 0 as t goes from 0 to 1; with HideHandsDuration 0.75, t
            // reaches 1 after about 0.75 seconds.
            float opacity = dfEasingFunctions.easeInCubic(1, 0, t);
            panel.Opacity = opacity;
            // Tints toward black as opacity falls; at opacity 0.25 the color is three quarters of
            // the way from white to black.
            Color32 color = Color32.Lerp(Color.white, Color.black, (1 - opacity));
            for(int i=0; i<_handSprites.Count; ++i) {
                dfSprite sprite = _handSprites[i];
                sprite.Color = color;
            }
            yield return null;
        }
        // t can overshoot 1 in the last frame, so the final opacity is set exactly.
        panel.Opacity = 0f;
        yield return null;
        if(Hands != null)
            Hands.SetActive(false);
    }

    /// <summary>
    /// Scrolls to the top after TurnPageScrollToTopDelay, unless a hide has started in the
    /// meantime.
    /// </summary>
    private void SurvivalController_PageTurned()
    {
        StartCoroutine(ScrollToTopDelayed(TurnPageScrollToTopDelay));
    }

    private void SurvivalController_ShowTheJournal()
    {
        _hidingJournal = false;
        var pageTransform = this.control.transform;
        _storedScale = Mathf.Clamp(_storedScale, MinScale, MaxScale);
        // Both show handlers move to x -960 and ease the scale back to the stored zoom; flicking
        // returns once the animation time has passed.
        this.StartCoroutine(MoveToX(ShowDuration, -960f));
        this.StartCoroutine(ScaleTo(ShowDuration, pageTransform.localScale.x, _storedScale));
        this.StartCoroutine(AllowFlicking(ShowDuration));
    }

    private void SurvivalController_HideTheJournal()
    {
        _isFlickingAllowed = false;
        _hidingJournal = true;
        var pageTransform = this.control.transform;
        // Saves the current zoom before easing to 1, so the next show restores it.
        _storedScale = pageTransform.localScale.x;
        StartCoroutine(MoveToX(HideDuration, 960f));
        StartCoroutine(MoveToY(HideDuration, 540f));
        StartCoroutine(ScaleTo(HideDuration, pageTransform.localScale.x, 1f));
    }

    private void SurvivalController_ShowTheJournalTemp()
    {
        _hidingJournal = false;
        // Removes the tap-to-show handler so a tap cannot ask for a show again while one is
        // already running.
        control.MouseDown -= Control_MouseDown_ToShow;
        var pageTransform = this.control.transform;
        _storedScale = Mathf.Clamp(_storedScale, MinScale, MaxScale);
        
        this.StartCoroutine(MoveToX(TempShowDuration, -960f));
        this.StartCoroutine(ScaleTo(TempShowDuration, pageTransform.localScale.x, _storedScale));
        this.StartCoroutine(AllowFlicking(TempShowDuration));
    }

    private System.Collections.IEnumerator AllowFlicking(float delay) {
        yield return new WaitForSeconds(delay);
        _isFlickingAllowed = true;
    }
    
    private void SurvivalController_HideTheJournalTemp()
    {
        _isFlickingAllowed = false;
        _hidingJournal = true;
        var pageTransform = this.control.transform;
        _storedScale = pageTransform.localScale.x;

        // A temporary hide moves the page left to x -2235, while the normal hide moves it right to
        // 960.
        this.StartCoroutine(MoveToX(TempHideDuration, -2235f));
        this.StartCoroutine(MoveToY(TempHideDuration, 540f));
        this.StartCoroutine(ScaleTo(TempHideDuration, pageTransform.localScale.x, 1f));

        StartCoroutine(AllowMouseDownToShow(TempHideDuration));
    }

    private System.Collections.IEnumerator AllowMouseDownToShow(float duration) {
        yield return new WaitForSeconds(duration);
        // Removing first keeps at most one subscription, because removing a delegate that is not
        // attached does nothing; the handler is added only if no show came during the wait.
        control.MouseDown -= Control_MouseDown_ToShow;
        if (_hidingJournal)
            control.MouseDown += Control_MouseDown_ToShow;
    }

    private void Control_MouseDown_ToShow(dfControl control, dfMouseEventArgs mouseEvent)
    {
        // The parameter shadows the field, so this unsubscribes from the control that raised the
        // event.
        control.MouseDown -= Control_MouseDown_ToShow;
        SurvivalController.ShowJournalTemp();
    }

    void Update()
    {
        // Momentum applies only while no pan is in progress; SmoothDamp pulls it toward zero with
        // a smooth time of 1.5 seconds and a maximum speed of 10.
        if (!isMouseDown)
        {
            // Apply "momentum" from user scroll gesture
            this.MovePanel(scrollMomentum);

            // Scroll momentum decreases over time
            scrollMomentum = Vector2.SmoothDamp(scrollMomentum, Vector2.zero, ref _journalVelocity, 1.5f, 10f);
        }
    }

    public void OnFlickGesture(dfGestureBase gesture)
    {
        handleFlick(gesture);
    }

    private void handleFlick(dfGestureBase gesture)
    {
        if (!_isFlickingAllowed)
            return;
        HideHands();
        // The distance runs from the gesture's start to its current position, so a rightward swipe
        // is positive x.
        var delta = gesture.CurrentPosition - gesture.StartPosition;
        var deltaVec = (Vector3)delta * this.control.PixelsToUnits();

        // A swipe right beyond the threshold calls PullState and one left beyond it calls
        // PushState; shorter swipes do nothing.
        if (deltaVec.x > TurnPageThreshold)
        {
            SurvivalController.PullState();
        }
        else if (deltaVec.x < -TurnPageThreshold)
        {
            SurvivalController.PushState();
        }
    }

    public void OnPanGestureStart(dfPanGesture gesture)
    {
        this.isMouseDown = true;
        scrollMomentum = Vector2.zero;
        OnPanGestureMove(gesture);
    }

    public void OnPanGestureMove(dfPanGesture gesture)
    {
        isMouseDown = true;
        // Drops the horizontal part and flips vertical: a delta of (3, 10) becomes (0, -10).
        var diff = Vector2.Scale(gesture.Delta, new Vector2(0, -1.0f));
        // Averages the old momentum with the newest delta: momentum (0, -4) and diff (0, -10) give
        // (0, -7).
        scrollMomentum = (scrollMomentum + diff) * 0.5f;
        HideHands();
        MovePanel(diff);
    }

    public System.Collections.IEnumerator ScaleTo(float duration, float from, float to)
    {
        var step = 1.0f / duration;
        var t = 0.0f;
        // Momentum is cleared so the page does not drift while it scales; ScrollToTop below then
        // resets it on each frame.
        scrollMomentum = Vector2.zero;
        var pageTransform = this.control.transform;
        to = Mathf.Clamp(to, MinScale, MaxScale);
        while (t < 1.0f)
        {
            t += Time.deltaTime * step;
            var s = dfEasingFunctions.easeInOutQuint(from, to, t);
            pageTransform.localScale = new Vector3(s, s, s);

            ScrollToTop();
            yield return null;
        }
        pageTransform.localScale = new Vector3(to, to, to);
    }

    public System.Collections.IEnumerator MoveToX(float duration, float to)
    {
        var step = 1.0f / duration;
        var t = 0.0f;

        var from = control.Position.x;
        Vector3 currentPos = control.Position;
        while (t < 1.0f)
        {
            t += Time.deltaTime * step;
            var s = dfEasingFunctions.easeInOutQuint(from, to, t);
            // Position is read again each frame so a MoveToY running at the same time keeps its y
            // value.
            currentPos = control.Position;
            control.Position = new Vector3(s, currentPos.y, currentPos.z);

            yield return null;
        }

        currentPos = control.Position;
        control.Position = new Vector3(to, currentPos.y, currentPos.z);
    }

    public System.Collections.IEnumerator MoveToY(float duration, float to)
    {
        var step = 1.0f / duration;
        var t = 0.0f;

        var from = control.Position.y;
        Vector3 currentPos = control.Position;
        while (t < 1.0f)
        {
            t += Time.deltaTime * step;
            var y = dfEasingFunctions.easeInOutQuint(from, to, t);
            currentPos = control.Position;
            control.Position = new Vector3(currentPos.x, y, currentPos.z);

            yield return null;
        }

        currentPos = control.Position;
        control.Position = new Vector3(currentPos.x, to, currentPos.z);
    }
    
    public System.Collections.IEnumerator ScrollToTopDelayed (float delay) {
        yield return new WaitForSeconds(delay);
        if(!_hidingJournal)
            ScrollToTop();
    }
    public void ScrollToTop()
    {
        var delta = new Vector2(0, ScrollToTopForce);
        // Half of the push is left as momentum, so Update keeps moving the page after this call.
        scrollMomentum = delta * 0.5f;
        MovePanel(delta);
    }

    /// <summary>
    /// Works out the page height on screen as PageHeightAdjust times Background.Height times the
    /// current scale times Screen.height over 1080. It then limits vertical movement by how far the
    /// page overflows the screen.
    /// </summary>
    private void MovePanel(Vector2 delta)
    {
        var newPos = control.RelativePosition + (Vector3)delta;

        var backgroundHeight = Background.Height;
        var adjust = PageHeightAdjust * backgroundHeight;

        var scale = control.transform.localScale.x;

        var pageScreenHeight = adjust * scale * Screen.height / 1080f;

        // Scaling the panel means we need to space out the movement
        //      in order to keep it feeling 'natural'

        var screenHInPage = Screen.height - pageScreenHeight;

        // The page fits on screen, so the delta is ignored and y eases toward 0. With a negative
        // PageHeightAdjust the page height is negative, so this branch is taken on every call.
        if (screenHInPage > 0)
        {
            var previousDeltaPos = control.RelativePosition;

            var velocity = Vector3.zero;

            // Velocity starts at zero on each call, so every call moves only part of the way to y
            // 0; the repeated calls from Update bring it the rest of the way.
            control.RelativePosition = Vector3.SmoothDamp(previousDeltaPos, new Vector3(previousDeltaPos.x, 0, previousDeltaPos.z), ref velocity, SmoothToY0Duration);
        }
        else
        {
            var halfOverflow = -screenHInPage * 0.5f;
        
            // For example, with Screen.height 1080, Background.Height 1000, PageHeightAdjust 1 and
            // scale 1.5, the page is 1500 high, it overflows by 420, and y is clamped to
            // -210..210.
            newPos.y = Mathf.Clamp(newPos.y, -halfOverflow, halfOverflow);
            control.RelativePosition = newPos;
        }
    }

    private void OnPanGestureMoveEnd(dfPanGesture gesture)
    {
        // Releasing lets Update start applying the stored momentum.
        this.isMouseDown = false;
    }

    public void OnResizeGestureStart(dfResizeGesture gesture)
    {
        // Pinching would otherwise also count as a flick and turn pages.
        _isFlickingAllowed = false;
    }

    public void OnResizeGestureEnd(dfResizeGesture gesture)
    {
        _isFlickingAllowed = true;
    }

    public void OnResizeGestureUpdate(dfResizeGesture gesture)
    {
        HideHands();
        const float k_ScaleFactor = 5;
        // Size changes are amplified five times before they become a width change.
        this.zoomToPoint(gesture.StartPosition, gesture.SizeDelta * k_ScaleFactor);
    }

    private void zoomToPoint(Vector2 point, float delta)
    {
        var tr = this.control.transform;

        float oldWidth = control.Width * tr.localScale.x;
        float newWidth = oldWidth + delta;
        // The new scale is the ratio of the new width to the old width times the old scale: width
        // 800 at scale 1 with delta 40 gives 1.05, clamped to MinScale..MaxScale.
        var finalScale = (newWidth / oldWidth) * tr.localScale.x;

        finalScale = Mathf.Clamp(finalScale, MinScale, MaxScale);

        tr.localScale = new Vector3(finalScale, finalScale, finalScale);
    }
}

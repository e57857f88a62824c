/*
 * Drives a session watch face. Its orientation handler moves the watch and its show-tween target
 * by 50 units. The tick coroutine and a red-face coroutine run side by side, and the red face
 * follows the needle angle.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Utils;

/*
 * Блок контроля времени для основной игровой сессии. По вызову метода StartTicking вращает стрелку
 * и отсчитывает число секунд до окончания сессии (время подготовки и игровое время берутся из GameSessionData).
 * После времени подготовки запускает игру, в зонах предупреждения запускает анимации, в конце завершает уровень.
 */

public class Watch : MonoBehaviour
{
    [SerializeField]
    private Transform needle;
    
    [SerializeField] 
    private UnityEngine.UI.Image _watchRedFaceTickAnim;
    [SerializeField]
    private dfTweenPlayableBase _watchTickAnim;

    [SerializeField]
    private dfTweenPlayableBase _watchPulseAnim;

    [SerializeField]
    private dfTweenPlayableBase _watchFlareAnim;
    [SerializeField]
    private dfTweenPlayableBase _watchTimeoutAnim;

    [SerializeField]
    dfTweenVector2 _watchShowAnim;
    [SerializeField]
    dfTweenEventBinding _watchShowBinding;
    public dfTweenEventBinding ShowEventBinding { get { return _watchShowBinding; } }

    [SerializeField]
    private int _prepareTime = 15;

    public int PrepareTime { get { return _prepareTime; } set { _prepareTime = value; } }

    [SerializeField]
    private int _gameTime = GameSessionData.GLOBAL_GAME_TIME;
    private int _timeLeft;
    public int GameTime
    {
        get { return _gameTime; }
        set { _gameTime = value; }
    }
    [SerializeField]
    private int _comfortZoneTimeout = 20;
    
    public int ComfortZoneTimeout
    {
        get { return _comfortZoneTimeout;}
        set { _comfortZoneTimeout = value; }
    }
    [SerializeField]
    private int _cautionZoneTimeout = 40;
    public int CautionZoneTimeout { get { return _cautionZoneTimeout; } set { _cautionZoneTimeout = value; } }
    [SerializeField] 
    private float _tickRotation = 6f;

    [SerializeField]
    GameFlow _gameFlow;
 
    [SerializeField] 
    private RectTransform rectTransform;

    public int TimeLeft
    {
        get { return _timeLeft; }
    }
    Vector2 defaultPosition;
    Vector2 startPosition;

    void Awake()
    {
        // Both points are read before any orientation change edits the tween's EndValue, so
        // defaultPosition keeps the original end point.
        defaultPosition = _watchShowAnim.EndValue;
        startPosition = _watchShowAnim.StartValue;
    }

    void Start()
    {
        _gameFlow = FindObjectOfType<GameFlow>();
        DeviceChange.OnOrientationChange += DeviceChange_OnOrientationChange;
    }

    private void DeviceChange_OnOrientationChange(DeviceOrientation orientation)
    {
        switch (orientation)
        {
            case DeviceOrientation.LandscapeLeft:
                {
                        // The watch is moved only if it has already left its start position. In
                        // every case the tween target is updated, so the next show lands in the
                        // right place.
                        if (rectTransform.anchoredPosition != startPosition)
                        {
                            rectTransform.anchoredPosition = defaultPosition;
                        }
                _watchShowAnim.EndValue = defaultPosition;
                break;
                }

            case DeviceOrientation.LandscapeRight:
                {
                    if (rectTransform.anchoredPosition != startPosition)
                    {
                        rectTransform.anchoredPosition = defaultPosition - new Vector2(50, 0);
                    }

                    _watchShowAnim.EndValue = defaultPosition - new Vector2(50, 0);
                break;
                }
        }
    }

    void OnDestroy()
    {
        DeviceChange.OnOrientationChange -= DeviceChange_OnOrientationChange;
    }

    public void Initialize()
    {
    }

    public void StartTicking()
    {
        Initialize();
        StartCoroutine(WatchTick());

    }

    /// <summary>
    /// The fill follows the needle angle: with z at 270 degrees, the fill is (360 - 270) / 360 =
    /// 0.25. Near the wrap point it snaps to 0 before superPrepTime and to 1 after it. A periodic
    /// bump of at most 0.01 is added within each quarter turn, and the fill is forced to 1 once
    /// totalTime + 2 seconds have passed.
    /// </summary>
    IEnumerator SyncRedFace(int prepareTime,int totalTime)
    {
        float t = 0f;
        float total = totalTime + 2f;
        const float rot = 360f;
        float startSyncingTime = prepareTime + 1.5f;

        const float pi45 = Mathf.PI/2.222222f;
        float superPrepTime = prepareTime + 20f;
        const float fraction360 = 1f / rot;

        while (t < total)
        {
            t += Time.deltaTime;
            if (t > startSyncingTime)
            {
                float normal = Mathf.Clamp01((rot - needle.localRotation.eulerAngles.z) * (fraction360)) ;
                if (t > superPrepTime && normal < 0.2f)
                    normal = 1f;
                else if (t < superPrepTime && normal > 0.8f)
                    normal = 0f;

                var s = normal%0.25f;
                var w = s*4f;
                normal += Mathf.Lerp(0, 0.01f, Mathf.Clamp01(Mathf.Sin((w * Mathf.PI - pi45) * 2f)));
                _watchRedFaceTickAnim.fillAmount = normal;
            }
            yield return null;
        }
        _watchRedFaceTickAnim.fillAmount = 1f;
    }

	IEnumerator WatchTick ()
	{
        // Session values overwrite the inspector and property values on each run, so setting
        // PrepareTime or GameTime before StartTicking has no effect here.
        _prepareTime = GameSessionData.Instance.GetPrepareTime();
        _gameTime = GameSessionData.Instance.GetGameTime();
        _comfortZoneTimeout = GameSessionData.Instance.GetComfortZoneTimeout();
        _cautionZoneTimeout = GameSessionData.Instance.GetCautionZoneTimeout();
		int totalTime = _gameTime + _prepareTime;
        _timeLeft = totalTime;
	    // The zone thresholds are shifted by the preparation time because the loop index counts
	    // from the start of preparation. For example, prepare 15 and caution 40 fire the flare at
	    // index 55.
	    int cautionZoneTimeout = _cautionZoneTimeout + _prepareTime; 
        int comfortZoneTimeout= _comfortZoneTimeout + _prepareTime;
	    Quaternion needleOriginalRot = needle.rotation;

        // The needle starts turned by prepare time times _tickRotation, e.g. 15 × 6 = 90 degrees.
        float rot = _prepareTime * _tickRotation;
	    needle.transform.localRotation = Quaternion.Euler(0, 0, rot);

	    if (_prepareTime ==0)
	    {
			_gameFlow.HideHandsImmediate();
		}
		
	    // Each tick comes one second after the previous wait, so tick index i happens about i +
	    // 2.5 seconds after ticking starts.
	    yield return new WaitForSeconds(1.5f);
        StartCoroutine(SyncRedFace(_prepareTime,totalTime));
        for (int i = 0; i < totalTime; i++)
        {
            yield return new WaitForSeconds(1f);
            _watchTickAnim.Play();
            
            GlobalTools.PlaySound("Tick2",false,0.5f);
            _timeLeft--;

            // The hint hands are hidden on the sixth tick in every mode. With zero preparation,
            // they were also hidden immediately.
            if (i == 5)
            {
                _gameFlow.HideHands();
            }

            if (GameSessionData.Instance.Setup.GameType != EGameType.TUTORIAL)
            {
                // The game starts on the tick whose index equals the preparation time, i.e. the
                // (prepare + 1)-th tick. Tutorial sessions never start it here.
                if (i == _prepareTime)
                {
                    _gameFlow.StartGame();

                }
            }

            if (i == cautionZoneTimeout)
            {
                _watchFlareAnim.gameObject.SetActive(true);
                _watchFlareAnim.Play();
            }
            if (i == comfortZoneTimeout)
            {
                _watchPulseAnim.Play();
            }
        }
        yield return new WaitForSeconds(1f);
        // The needle is reset only when the session uses the global game time; the ints are
        // compared as floats.
        if (Mathf.Approximately(_gameTime, GameSessionData.GLOBAL_GAME_TIME))
	    {
            needle.transform.rotation = needleOriginalRot;
	    }
        KillAnims();
        SoundManager.Instance.StopSFX();
        iTween.ShakePosition(gameObject, new Vector3(0.1f, 0.01f, 0), 5);
        GlobalTools.PlaySound("WatchRing");

        // Tutorial sessions do not end the level here, although the ring, shake and animation stop
        // still happen.
        if (GameSessionData.Instance.Setup.GameType != EGameType.TUTORIAL)
        {
            _gameFlow.EndLevel();
        }



    }
    /// <summary>
    /// The flare is not null-checked, so it must be assigned; the pulse is stopped and reset only
    /// when present.
    /// </summary>
    public void KillAnims()
    {
        _watchFlareAnim.gameObject.SetActive(false);
        _watchFlareAnim.Stop();
        _watchFlareAnim.Reset();
        if (_watchPulseAnim != null)
        {
            _watchPulseAnim.Stop();
            _watchPulseAnim.Reset();
        }
       
    }
    public void Reset()
    {
        // This clears only the red face fill; the needle and the time left keep their values.
        _watchRedFaceTickAnim.fillAmount = 0f;
    }
}

/*
 * Press-and-hold restart control driven by mouse events. While touched, the radial fill grows at
 * 0.33 per second; otherwise it drains at the same rate. Reaching full fill restarts the game
 * once.
 */
using UnityEngine;
using Assets.Scripts.GUI.Scavenge;

public class RestartRadialButton : MonoBehaviour 
{
	public dfRadialSprite RadialSprite;

	private bool _isTouched = false;
	private float FillRate = 0.33f;
	private float _fillAmount = 0f;
	private bool _invoked = false;
    private GameFlow _gameFlow;
	
	// Use this for initialization
	void Start()
	{
        _gameFlow = GlobalTools.GetController<GameFlow>();
		RadialSprite.FillAmount = _fillAmount = 0f;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (_invoked)
			return;
		if (_isTouched)
		{
			if (_fillAmount >= 1f)
				return;
			float delta = Time.deltaTime * FillRate;
			// A full fill takes about three seconds of holding, since 1 / 0.33 is about 3.03.
			_fillAmount = Mathf.Clamp01(RadialSprite.FillAmount + delta);
		}
		else
		{
			if(_fillAmount <= 0f)
				return;
			float delta = Time.deltaTime * FillRate;
			_fillAmount = Mathf.Clamp01(RadialSprite.FillAmount - delta);
		}
		RadialSprite.FillAmount = _fillAmount;
		
		if (_fillAmount >= 1f) Restart();
	}
	
	void Restart()
	{
		// This flag stops Update for good, so RestartGame is called only once.
		_invoked = true;
	    _gameFlow.RestartGame();
	}
	
	public void OnMouseDown(dfControl source, dfMouseEventArgs args)
	{
		_isTouched = true;
	}
	
	public void OnMouseLeave(dfControl source, dfMouseEventArgs args)
	{
		_isTouched = false;
	}

	public void OnMouseUp(dfControl source, dfMouseEventArgs args)
	{
		_isTouched = false;
	}
}

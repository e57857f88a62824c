/*
 * Moves a CharacterController from axis input, choosing the axes by the current movement mode, and
 * turns the character to the main camera's yaw every frame. It also keeps the third-person camera
 * input in step: paused, multipliers and free rotation. Start caches the camera and trail objects
 * and fills a two-slot pool of collision effects, all of which Update and the collision callback
 * then use. Update moves only while the player is not blocked and GameFlow is not paused. DoMove,
 * Block and StopMovement share the current speeds and the smoke trails.
 */
using System.Collections.Generic;
using RG_GameCamera.Config;
using RG_GameCamera.Input;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    private const string COLLISIONS_RECORD = "collisions";
    
    [SerializeField] private GameObject _gameCameraController;
    [SerializeField] private bool _limitSpeed = true;
    [SerializeField] private float _forwardMoveSpeed = 10.0f;
    [SerializeField] private float _backMoveSpeed = 5.0f;
    [SerializeField] private float _pushPower = 2.0f;
    [SerializeField] private float _acceleration = 5.0f;
    [SerializeField] private bool _pushEnabled = false;

    [SerializeField, Range(0.0f, 10.0f)] private float _gamepadRotationSpeed = 1.0f;
    [SerializeField, Range(0.0f, 10.0f)] private float _mouseRotationSpeed = 1.0f;
    [SerializeField, Range(0.0f, 10.0f)] private float _keyboardRotationSpeed = 1.0f;

    /// <summary>
    /// Compared against Random.Range(0, 100), which yields 0 to 99. A value of 30 lets the rolls 0
    /// to 29 pass, a 30% chance, and 100 or more passes every time.
    /// </summary>
    [SerializeField] private int _chanceToCollideWithEffect = 100;
    [SerializeField] private ParticleSystem _collisionEffect;
    /// <summary>
    /// Minimum number of seconds between two collision effects. _nextCollisionEffectTime holds the
    /// earliest Time.time at which the next one may play.
    /// </summary>
    [SerializeField] private float _collisionEffectTimeout = 0.5f;
    /// <summary>
    /// Only x and y are used from these bounds, because the offset's z is always 0.
    /// </summary>
    [SerializeField] private Vector3 _collisionEffectOffSetMin = new Vector3(-0.5f, 1.8f, 0.0f);
    [SerializeField] private Vector3 _collisionEffectOffSetMax = new Vector3(0.5f, 2.2f, 0.0f);

    /// <summary>
    /// Written into the "RotationSpeedX" parameter of the "Default" camera config only when
    /// KEYBOARD_MOUSE mode is selected.
    /// </summary>
    [SerializeField] private float _freeRotationAltSpeed = 2.0f;

    [SerializeField] private ParticleSystem _currentRunTrail1;
    [SerializeField] private ParticleSystem _currentRunTrail2;

    /// <summary>
    /// Set by SetMovementMode and read by DoMove to decide which input axes drive movement.
    /// </summary>
    [SerializeField] private EPlayerMovement _playerMovement;
    [SerializeField] private InputManager _camInputManager;
    [SerializeField] private ThirdPersonInput _camTPPInput;
    [SerializeField] private ThirdPersonConfig _camTPPConfig;
    [SerializeField] private Animator animator;
    [SerializeField] private CharacterController characterController;

    private float _nextCollisionEffectTime;
    private float _currentMoveSpeed;
    private float _currentStrafeSpeed;
    private bool _blocked = false;
    private Camera _cam;
    private GameFlow _gameFlow;
    private GameObject _currentRunTrail1GameObject;
    private GameObject _currentRunTrail2GameObject;
    /// <summary>
    /// Instances are taken from the front and put back at the end after playing, so the two
    /// instances alternate. Rapid hits restart the older effect rather than creating new ones.
    /// </summary>
    private Queue<ParticleSystem> _collisionEffectQueue = new Queue<ParticleSystem>(2);

    /// <summary>
    /// Looked up lazily. The onDestroy handler clears the cache, so the next access fetches the
    /// controller again.
    /// </summary>
    private GameFlow GameFlow
    {
        get
        {
            if (!_gameFlow)
            {
                _gameFlow = GlobalTools.GetController<GameFlow>();

                _gameFlow.onDestroy += () => _gameFlow = null;
            }

            return _gameFlow;
        }
    }

    void Start ()
    {
        // Touch-digital is the starting mode, and it also pushes the matching flags to the camera
        // input.
        SetMovementMode(EPlayerMovement.TOUCH_DIGITAL);
        // Relies on a scene object tagged "MainCamera" that has a Camera component.
        _cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        _currentRunTrail1GameObject = _currentRunTrail1.gameObject;
        _currentRunTrail2GameObject = _currentRunTrail2.gameObject;
        _collisionEffectQueue.Enqueue(Instantiate(_collisionEffect));
        _collisionEffectQueue.Enqueue(Instantiate(_collisionEffect));
        UpdateRotationSensitivity();
    }

    void Update ()
    {
        // Camera input is paused whenever movement is, so the view does not turn while blocked or
        // paused.
        if (!_blocked && !GameFlow.Paused)
        {
            DoMove();
            _camTPPInput.Paused = false;
        }
        else
        {
            _camTPPInput.Paused = true;
        }
    }

    /// <summary>
    /// Each multiplier is the per-device speed times the global sensitivity setting, for example
    /// 1.5 × 2 = 3.
    /// </summary>
    public void UpdateRotationSensitivity()
    {
        if (_camTPPInput != null)
        {
            _camTPPInput.GamepadInputMultiplier = _gamepadRotationSpeed * Settings.Data.ControlModeRotationSensitivity;
            _camTPPInput.MouseInputMultiplier = _mouseRotationSpeed * Settings.Data.ControlModeRotationSensitivity;
            _camTPPInput.KeyboardInputMultiplier = _keyboardRotationSpeed * Settings.Data.ControlModeRotationSensitivity;
        }
    }

    public void EnableGameCameraController(bool enable)
    {
        if (_gameCameraController != null)
        {
            _gameCameraController.SetActive(enable);
        }
    }

    /// <summary>
    /// KEYBOARD_MOUSE is the only mode that enables free rotation. GAMEPAD and both touch modes
    /// enable gamepad handling. If any of the three camera references is missing, the camera is
    /// left untouched but the mode is still stored.
    /// </summary>
    public void SetMovementMode(EPlayerMovement mode)
    {
        bool freeRotationModeEnabled = false;
        bool gamepadModeEnabled = false;

        switch (mode)
        {
            case EPlayerMovement.KEYBOARD_MOUSE:
                freeRotationModeEnabled = true;
                break;

            case EPlayerMovement.KEYBOARD:
                freeRotationModeEnabled = false;
                gamepadModeEnabled = false;
                break;

            case EPlayerMovement.GAMEPAD:
                freeRotationModeEnabled = false;
                gamepadModeEnabled = true;
                break;

            case EPlayerMovement.TOUCH_ANALOGUE:
                gamepadModeEnabled = true;
                freeRotationModeEnabled = false;
                break;

            case EPlayerMovement.TOUCH_DIGITAL:
                gamepadModeEnabled = true;
                freeRotationModeEnabled = false;
                break;
        }

        if ((_camInputManager != null) && (_camTPPInput != null) && (_camTPPConfig != null))
        {
            if (freeRotationModeEnabled)
            {
                Dictionary<string, Config.Param> configParams;
                if (_camTPPConfig.Params.TryGetValue("Default", out configParams))
                {
                    Config.Param param;
                    if (configParams.TryGetValue("RotationSpeedX", out param))
                        (param as Config.RangeParam).value = _freeRotationAltSpeed;
                }
            }
            
            _camTPPInput.FreeRotation = freeRotationModeEnabled;
            _camTPPInput.Gamepad = gamepadModeEnabled;
            // Writes the flag into the camera config's current mode.
            _camTPPConfig.SetBool(_camTPPConfig.GetCurrentMode(), "FreeRotate", freeRotationModeEnabled);
        }

        _playerMovement = mode;
    }

    public void EnableLimitedMove(bool enableSpeedLimit, bool enablePush)
    {
        _limitSpeed = enableSpeedLimit;
        _pushEnabled = enablePush;
    }

    /// <summary>
    /// CharacterController callback for each collision during a move. Only non-kinematic
    /// rigidbodies are pushed, with an impulse along the move direction scaled by _pushPower.
    /// </summary>
    void OnControllerColliderHit(ControllerColliderHit hit)
    {
        if (_pushEnabled)
        {
            Rigidbody body = hit.collider.attachedRigidbody;

            if (body == null || body.isKinematic)
            {
                return;
            }

            body.AddForce(hit.moveDirection * _pushPower, ForceMode.Impulse);

            if (_collisionEffect != null)
            {
                // Create the effect randomly and with a minimum time to separate them
                if (_nextCollisionEffectTime <= Time.time && Random.Range(0, 100) < _chanceToCollideWithEffect)
                {
                    _nextCollisionEffectTime = Time.time + _collisionEffectTimeout;

                    // Get the next effect from the queue and place it at a random location in front of the player
                    ParticleSystem collisionEffect = _collisionEffectQueue.Dequeue();

                    Vector3 collisionEffectOffset = new Vector3(
                        Random.Range(_collisionEffectOffSetMin.x, _collisionEffectOffSetMax.x),
                        Random.Range(_collisionEffectOffSetMin.y, _collisionEffectOffSetMax.y),
                        0.0f
                        );

                    collisionEffect.transform.position = gameObject.transform.position + collisionEffectOffset;
                    // Parenting to the main camera makes the effect follow the view after it is
                    // placed.
                    collisionEffect.transform.parent = Camera.main.transform;
                    collisionEffect.Play(true);
                
                    GlobalTools.PlaySound(SoundManager.Instance.LoadFromGroup("Scavenge_Collision"), false);
                
                    _collisionEffectQueue.Enqueue(collisionEffect);

                    // Hit bodies that carry a DestructionEffector also receive a hit of 10.
                    DestructionEffector destructionEffector = body.GetComponent<DestructionEffector>();

                    if (destructionEffector != null)
                    {
                        destructionEffector.Hit(10);
                    }

                    Settings.Data.PlayerProfile.ProgressAchievement("ACH_KAMIKAZE", "Collisions", 1, 1337, false, false);
                }
            }
        }
    }

    /// <summary>
    /// The gamepad mode scales its axes by 1.75 and 1.25. KEYBOARD reads only the vertical axis, so
    /// it never strafes. TOUCH_DIGITAL sums the two vertical axes and clamps the result, so 1 + 1 =
    /// 2 becomes 1.
    /// </summary>
    void DoMove()
    {
        float axisY = 0.0f;
        float axisX = 0.0f;

        switch (_playerMovement)
        {
            case EPlayerMovement.GAMEPAD:
                axisY = InputWrapper.GetAxis("VerticalAlt") * 1.75f;
                axisX = InputWrapper.GetAxis("HorizontalAlt") * 1.25f;
                break;

            case EPlayerMovement.KEYBOARD:
                axisY = InputWrapper.GetAxis("Vertical");
                break;

            case EPlayerMovement.KEYBOARD_MOUSE:
                axisY = InputWrapper.GetAxis("Vertical");
                axisX = InputWrapper.GetAxis("Horizontal");
                break;

            case EPlayerMovement.TOUCH_ANALOGUE:
                axisY = InputWrapper.GetAxis("VerticalAlt");
                axisX = InputWrapper.GetAxis("HorizontalAlt");
                break;

            case EPlayerMovement.TOUCH_DIGITAL:
                axisY = Mathf.Clamp(InputWrapper.GetAxis("VerticalAlt") + InputWrapper.GetAxis("Vertical"), -1f, 1f);
                break;
        }

        // Approximately treats near-zero noise as no input.
        bool axisYUsed = !Mathf.Approximately(axisY, 0.0f);
        bool axisXUsed = !Mathf.Approximately(axisX, 0.0f);

        if (axisYUsed || axisXUsed)
        {
            // Only when not performing an action with the claw
            if (!animator.GetBool("grabbing") && !animator.GetBool("dropping"))
            {
                float axisYAbs = Mathf.Abs(axisY);
            
                // Strafing always uses the back speed, whatever the limit setting.
                _currentStrafeSpeed = _backMoveSpeed * axisX;

                if (axisY > 0)
                {
                    // For axisY 0.5 with the defaults, the speed is 0.5 × 10 = 5 unlimited, or 0.5
                    // × 5 = 2.5 when limited.
                    _currentMoveSpeed = axisYAbs * (_limitSpeed ? _backMoveSpeed : _forwardMoveSpeed);
                }
                else
                {
                    _currentMoveSpeed = -(axisYAbs * _backMoveSpeed);
                }

                // Smoke shows above 90% of the forward speed, which is 9 with the defaults. The
                // gamepad's 1.75 scaling can reach it: 0.6 × 1.75 × 10 = 10.5.
                bool playSmoke = _currentMoveSpeed > 0.9f * _forwardMoveSpeed ;
            
                if (playSmoke)
                {
                    if (!IsSmokeTrailActive())
                    {
                        ActivateSmokeTrail(true);
                    }
                }
                else
                {
                    ActivateSmokeTrail(false);
                }

                animator.SetBool("running", true);
                // SimpleMove takes a velocity in units per second, ignores its y component and
                // applies gravity itself.
                characterController.SimpleMove(transform.forward * _currentMoveSpeed + transform.right * _currentStrafeSpeed);
            }
        }
        
        // Runs when at least one axis is idle and zeroes only that axis's speed. The running
        // animation turns off only when both axes are idle.
        if (!axisYUsed || !axisXUsed)
        {
            StopMovement(axisYUsed, axisXUsed);
        }

        // Rotating by the yaw difference sets the character to the camera's heading every frame,
        // even without input.
        transform.Rotate(Vector3.up, _cam.transform.rotation.eulerAngles.y - transform.rotation.eulerAngles.y);
    }

    /// <summary>
    /// Blocking zeroes the speeds and the camera's global input multiplier. Unblocking restores the
    /// multiplier to 1.
    /// </summary>
    public void Block(bool block)
    {
        _blocked = block;

        if (block)
        {
            StopMovement(false, false);
        }

        _camTPPInput.GlobalInputMultiplier = block ? 0 : 1;
    }

    /// <summary>
    /// Each flag means "keep this axis moving". An axis passed as false has its speed cleared, and
    /// clearing forward also stops the smoke.
    /// </summary>
    public void StopMovement(bool forward, bool strafe)
    {
        if (!forward && !strafe)
        {
            animator.SetBool("running", false);
        }

        if (!forward)
        {
            _currentMoveSpeed = 0;
            ActivateSmokeTrail(false);
        }

        if (!strafe)
        {
            _currentStrafeSpeed = 0;
        }
    }

	/// <summary>
	/// The trail counts as active if either of its two objects is active.
	/// </summary>
	bool IsSmokeTrailActive()
	{
		return _currentRunTrail1GameObject.activeSelf || _currentRunTrail2GameObject.activeSelf;
	}

	/// <summary>
	/// When activating, the objects are enabled before Play. When deactivating, Stop runs before
	/// the objects are disabled.
	/// </summary>
	void ActivateSmokeTrail(bool activate)
	{
		if (activate)
		{
            _currentRunTrail1.loop = true;
			_currentRunTrail1.gameObject.SetActive(true);
			_currentRunTrail1.enableEmission = true;
			_currentRunTrail1.Play();
            _currentRunTrail2.loop = true;
			_currentRunTrail2.gameObject.SetActive(true);
			_currentRunTrail2.enableEmission = true;
			_currentRunTrail2.Play();
		}
		else
		{
            _currentRunTrail1.loop = false;
			_currentRunTrail1.enableEmission = false;
			_currentRunTrail1.Stop();
			_currentRunTrail1.gameObject.SetActive(false);
            _currentRunTrail2.loop = false;
			_currentRunTrail2.enableEmission = false;
			_currentRunTrail2.Stop();
			_currentRunTrail2.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// These setters write the raw value to the camera input without the global sensitivity factor.
    /// UpdateRotationSensitivity applies the product again.
    /// </summary>
    public float GamepadRotationSpeed
    {
        get { return _gamepadRotationSpeed; }
        set { _gamepadRotationSpeed = value; _camTPPInput.GamepadInputMultiplier = value; }
    }

    public float MouseRotationSpeed
    {
        get { return _mouseRotationSpeed; }
        set { _mouseRotationSpeed = value; _camTPPInput.MouseInputMultiplier = value; }
    }

    public float KeyboardRotationSpeed
    {
        get { return _keyboardRotationSpeed; }
        set { _keyboardRotationSpeed = value; _camTPPInput.KeyboardInputMultiplier = value; }
    }
}

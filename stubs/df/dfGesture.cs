// Stand-in for the df GUI library's gestures: the flick, pan and resize (pinch) components follow their
// control's mouse and touch messages, recognize the gesture as df does, raise their events and signal their
// On...Gesture message to the components of their object. The host feeds the drags and touches
// (dfGestureInput), as df's input manager delivers them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Each gesture component moves its dfGestureState forward from its mouse or multi-touch handlers.
/// A press, or the first two-finger touch, sets Possible. A flick is judged on release by time and
/// distance. A pan begins once the drag reaches its minimum distance. A resize begins once the
/// distance between the two fingers changes. Each recognized step invokes its C# event first and
/// then Signal. On each component of the object, Signal calls the first instance method, public or
/// not, whose name and parameters fit the arguments (a null argument fits any parameter type). It
/// logs any exception thrown inside that method.
/// </summary>
public enum dfGestureState { None, Possible, Began, Changed, Ended, Cancelled, Failed }

public delegate void dfGestureEventHandler<T>(T gesture) where T : dfGestureBase;

/// <summary>The fingers on a control, in screen pixels.</summary>
public class dfTouchEventArgs : dfMouseEventArgs
{
    public dfTouchEventArgs(dfControl source, List<Vector2> touches) : base(source)
    {
        Touches = touches;
        Position = touches.Count > 0 ? touches[0] : Vector2.zero;
    }

    public List<Vector2> Touches { get; private set; }
}

public abstract class dfGestureBase : MonoBehaviour
{
    public dfGestureState State { get; protected set; }
    public Vector2 StartPosition { get; protected set; }
    public Vector2 CurrentPosition { get; protected set; }
    public float StartTime { get; protected set; }
    public dfControl Control { get { return GetComponent<dfControl>(); } }

    /// <summary>df's Signal: calls the method of that name that takes these arguments on each component of the object.</summary>
    internal static void Signal(GameObject target, string message, params object[] args)
    {
        foreach (Component c in target.GetComponents<Component>())
        {
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(mi => mi.Name == message && Fits(mi.GetParameters(), args));
            if (m == null) continue;
            try { m.Invoke(c, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    private static bool Fits(ParameterInfo[] parameters, object[] args)
    {
        if (parameters.Length != args.Length) return false;
        for (int i = 0; i < args.Length; i++)
            if (args[i] != null && !parameters[i].ParameterType.IsInstanceOfType(args[i])) return false;
        return true;
    }
}

/// <summary>A quick drag: released within Timeout seconds, at least MinimumDistance pixels from where it began.</summary>
public class dfFlickGesture : dfGestureBase
{
    [SerializeField]
    private float timeout = 0.25f;
    [SerializeField]
    private float minDistance = 25f;

    public event dfGestureEventHandler<dfFlickGesture> FlickGesture;

    public float Timeout { get { return timeout; } set { timeout = value; } }
    public float MinimumDistance { get { return minDistance; } set { minDistance = value; } }
    public float DeltaTime { get; private set; }

    public void OnMouseDown(dfControl source, dfMouseEventArgs args)
    {
        StartPosition = CurrentPosition = args.Position;
        StartTime = Time.realtimeSinceStartup;
        State = dfGestureState.Possible;
    }

    public void OnMouseMove(dfControl source, dfMouseEventArgs args)
    {
        if (State != dfGestureState.Possible) return;
        CurrentPosition = args.Position;
        if (Time.realtimeSinceStartup - StartTime > timeout) State = dfGestureState.Failed;
    }

    public void OnMouseUp(dfControl source, dfMouseEventArgs args)
    {
        if (State != dfGestureState.Possible) { State = dfGestureState.None; return; }
        CurrentPosition = args.Position;
        DeltaTime = Time.realtimeSinceStartup - StartTime;
        if (DeltaTime > timeout || Vector2.Distance(CurrentPosition, StartPosition) < minDistance)
        {
            State = dfGestureState.Failed;
            return;
        }
        State = dfGestureState.Ended;
        FlickGesture?.Invoke(this);
        Signal(gameObject, "OnFlickGesture", this);
    }
}

/// <summary>A drag that begins once it is MinimumDistance pixels long; Delta is the move since the last message.</summary>
public class dfPanGesture : dfGestureBase
{
    [SerializeField]
    private float minDistance = 25f;

    public event dfGestureEventHandler<dfPanGesture> PanGestureStart;
    public event dfGestureEventHandler<dfPanGesture> PanGestureMove;
    public event dfGestureEventHandler<dfPanGesture> PanGestureEnd;

    public float MinimumDistance { get { return minDistance; } set { minDistance = value; } }
    public Vector2 Delta { get; private set; }

    public void OnMouseDown(dfControl source, dfMouseEventArgs args)
    {
        StartPosition = CurrentPosition = args.Position;
        StartTime = Time.realtimeSinceStartup;
        Delta = Vector2.zero;
        State = dfGestureState.Possible;
    }

    public void OnMouseMove(dfControl source, dfMouseEventArgs args)
    {
        if (State == dfGestureState.Possible)
        {
            if (Vector2.Distance(args.Position, StartPosition) < minDistance) return;
            State = dfGestureState.Began;
            CurrentPosition = args.Position;
            Delta = args.Position - StartPosition;
            PanGestureStart?.Invoke(this);
            Signal(gameObject, "OnPanGestureStart", this);
        }
        else if (State == dfGestureState.Began || State == dfGestureState.Changed)
        {
            State = dfGestureState.Changed;
            Delta = args.Position - CurrentPosition;
            CurrentPosition = args.Position;
            PanGestureMove?.Invoke(this);
            Signal(gameObject, "OnPanGestureMove", this);
        }
    }

    public void OnMouseUp(dfControl source, dfMouseEventArgs args)
    {
        if (State == dfGestureState.Began || State == dfGestureState.Changed)
        {
            State = dfGestureState.Ended;
            PanGestureEnd?.Invoke(this);
            Signal(gameObject, "OnPanGestureEnd", this);
        }
        else
        {
            State = dfGestureState.None;
        }
    }
}

/// <summary>Two fingers moving apart or together; SizeDelta is the change of their distance since the last message.</summary>
public class dfResizeGesture : dfGestureBase
{
    private float _lastDistance;

    public event dfGestureEventHandler<dfResizeGesture> ResizeGestureStart;
    public event dfGestureEventHandler<dfResizeGesture> ResizeGestureUpdate;
    public event dfGestureEventHandler<dfResizeGesture> ResizeGestureEnd;

    public float SizeDelta { get; private set; }

    public void OnMultiTouch(dfControl source, dfTouchEventArgs args)
    {
        if (args.Touches.Count < 2) return;
        Vector2 center = (args.Touches[0] + args.Touches[1]) * 0.5f;
        float distance = Vector2.Distance(args.Touches[0], args.Touches[1]);
        if (State != dfGestureState.Possible && State != dfGestureState.Began && State != dfGestureState.Changed)
        {
            State = dfGestureState.Possible;
            StartTime = Time.realtimeSinceStartup;
            _lastDistance = distance;
        }
        else if (State == dfGestureState.Possible)
        {
            if (Mathf.Approximately(distance, _lastDistance)) return;
            State = dfGestureState.Began;
            StartPosition = CurrentPosition = center;
            SizeDelta = 0f;
            _lastDistance = distance;
            ResizeGestureStart?.Invoke(this);
            Signal(gameObject, "OnResizeGestureStart", this);
        }
        else
        {
            State = dfGestureState.Changed;
            CurrentPosition = center;
            SizeDelta = distance - _lastDistance;
            _lastDistance = distance;
            ResizeGestureUpdate?.Invoke(this);
            Signal(gameObject, "OnResizeGestureUpdate", this);
        }
    }

    public void OnMultiTouchEnd(dfControl source, dfTouchEventArgs args)
    {
        if (State == dfGestureState.Began || State == dfGestureState.Changed)
        {
            State = dfGestureState.Ended;
            ResizeGestureEnd?.Invoke(this);
            Signal(gameObject, "OnResizeGestureEnd", this);
        }
        else
        {
            State = dfGestureState.Cancelled;
        }
    }
}

/// <summary>Host: a press, a move or a release of the mouse on a control, or fingers on it; the mouse follows.</summary>
public static class dfGestureInput
{
    public static void MouseDown(dfControl control, Vector2 position) { Mouse(control, "OnMouseDown", position); }
    public static void MouseMove(dfControl control, Vector2 position) { Mouse(control, "OnMouseMove", position); }
    public static void MouseUp(dfControl control, Vector2 position) { Mouse(control, "OnMouseUp", position); }

    public static void Touch(dfControl control, params Vector2[] fingers)
    {
        Input.mousePosition = fingers[0];
        control.RaiseMouse("OnMultiTouch", new dfTouchEventArgs(control, fingers.ToList()));
    }

    public static void TouchEnd(dfControl control)
    {
        control.RaiseMouse("OnMultiTouchEnd", new dfTouchEventArgs(control, new List<Vector2>()));
    }

    private static void Mouse(dfControl control, string message, Vector2 position)
    {
        Input.mousePosition = position;
        control.RaiseMouse(message, new dfMouseEventArgs(control) { Position = position });
    }
}

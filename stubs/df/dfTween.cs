// Stand-in for the df GUI library's tweens: a tween plays for its length of time (IsPlaying), moving
// its target member (a field or property of a component) from the start to the end value; an event
// binding plays its tween when its source raises the named event. The easing functions are the real
// formulas.
using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Play records the start time and writes StartValue to the target member at once. Each Update then
/// computes t as the elapsed time, minus the start delay, over Length, clamped to 0..1 (t is 1 when
/// Length is 0 or less), and writes the interpolated value. Once IsPlaying turns false, it clears
/// the start time and raises TweenCompleted. Looping tweens stay playing until Stop or Reset. The
/// member is found by reflection, property first and then field, and a value meant for a string
/// member is turned into text. The event binding hooks compiled handlers that ignore the event's
/// arguments.
/// </summary>
public enum dfEasingType { Linear, QuadEaseIn, QuadEaseOut, CubicEaseIn, CubicEaseOut }
public enum dfTweenLoopType { Once, Repeat, PingPong }

public class dfComponentMemberInfo
{
    public Component Component;
    public string MemberName;

    private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>Sets the member; a string member takes the value's text.</summary>
    internal void SetValue(object value)
    {
        if (Component == null || string.IsNullOrEmpty(MemberName)) return;
        Type type = Component.GetType();
        PropertyInfo p = type.GetProperty(MemberName, Flags);
        FieldInfo f = p == null ? type.GetField(MemberName, Flags) : null;
        if ((p != null ? p.PropertyType : f?.FieldType) == typeof(string) && value != null && !(value is string)) value = value.ToString();
        if (p != null) { p.SetValue(Component, value); return; }
        f?.SetValue(Component, value);
    }

    /// <summary>The member's value on the given object (a data proxy's Data, or the component).</summary>
    internal object GetValue(object source)
    {
        if (source == null || string.IsNullOrEmpty(MemberName)) return null;
        Type type = source.GetType();
        PropertyInfo p = type.GetProperty(MemberName, Flags);
        if (p != null) return p.GetValue(source);
        return type.GetField(MemberName, Flags)?.GetValue(source);
    }
}

public abstract class dfTweenPlayableBase : MonoBehaviour
{
    public abstract string TweenName { get; set; }
    public abstract bool IsPlaying { get; }
    public abstract void Play();
    public abstract void Stop();
    public abstract void Reset();
    public void Enable() { enabled = true; }
    public void Disable() { enabled = false; }
}

public abstract class dfTweenComponent<T> : dfTweenPlayableBase
{
    [SerializeField]
    protected string tweenName = string.Empty;
    [SerializeField]
    protected float duration = 1f;
    [SerializeField]
    protected float delayBeforeStarting;
    [SerializeField]
    protected T startValue;
    [SerializeField]
    protected T endValue;
    [SerializeField]
    protected dfTweenLoopType loopType;
    [SerializeField]
    protected bool autoRun;
    [SerializeField]
    protected dfComponentMemberInfo target;

    private float _startedAt = -1f;

    public event Action<dfTweenPlayableBase> TweenStarted;
    public event Action<dfTweenPlayableBase> TweenCompleted;

    public override string TweenName { get { return tweenName; } set { tweenName = value; } }
    public float Length { get { return duration; } set { duration = value; } }
    public float StartDelay { get { return delayBeforeStarting; } set { delayBeforeStarting = value; } }
    public T StartValue { get { return startValue; } set { startValue = value; } }
    public T EndValue { get { return endValue; } set { endValue = value; } }
    public dfTweenLoopType LoopType { get { return loopType; } set { loopType = value; } }
    public bool AutoRun { get { return autoRun; } set { autoRun = value; } }
    public dfComponentMemberInfo Target { get { return target; } set { target = value; } }

    protected abstract T Lerp(T from, T to, float t);

    public override bool IsPlaying { get { return _startedAt >= 0f && (loopType != dfTweenLoopType.Once || Time.realtimeSinceStartup - _startedAt < delayBeforeStarting + duration); } }

    public override void Play()
    {
        _startedAt = Time.realtimeSinceStartup;
        target?.SetValue(startValue);
        TweenStarted?.Invoke(this);
    }

    public override void Stop() { _startedAt = -1f; }
    public override void Reset() { _startedAt = -1f; target?.SetValue(startValue); }

    private void Start() { if (autoRun) Play(); }

    private void Update()
    {
        if (_startedAt < 0f) return;
        float t = duration <= 0f ? 1f : Mathf.Clamp01((Time.realtimeSinceStartup - _startedAt - delayBeforeStarting) / duration);
        target?.SetValue(Lerp(startValue, endValue, loopType == dfTweenLoopType.Once ? t : Mathf.PingPong(t, 1f)));
        if (!IsPlaying) { _startedAt = -1f; TweenCompleted?.Invoke(this); }
    }
}

public class dfTweenFloat : dfTweenComponent<float> { protected override float Lerp(float a, float b, float t) { return Mathf.Lerp(a, b, t); } }
public class dfTweenColor : dfTweenComponent<Color> { protected override Color Lerp(Color a, Color b, float t) { return Color.Lerp(a, b, t); } }
public class dfTweenVector2 : dfTweenComponent<Vector2> { protected override Vector2 Lerp(Vector2 a, Vector2 b, float t) { return Vector2.Lerp(a, b, t); } }
public class dfTweenVector3 : dfTweenComponent<Vector3> { protected override Vector3 Lerp(Vector3 a, Vector3 b, float t) { return Vector3.Lerp(a, b, t); } }

/// <summary>Plays Tween when EventSource raises the event named StartEvent (and stops it on StopEvent).</summary>
public class dfTweenEventBinding : MonoBehaviour
{
    public Component Tween;
    public Component EventSource;
    public string StartEvent;
    public string StopEvent;
    public string ResetEvent;

    private Delegate _start, _stop;
    private bool _bound;

    private void OnEnable() { if (!_bound) Bind(); }
    private void OnDisable() { Unbind(); }

    public void Bind()
    {
        if (_bound || EventSource == null) return;
        _start = Hook(StartEvent, () => (Tween as dfTweenPlayableBase)?.Play());
        _stop = Hook(StopEvent, () => (Tween as dfTweenPlayableBase)?.Stop());
        _bound = true;
    }

    public void Unbind()
    {
        if (!_bound) return;
        Unhook(StartEvent, _start);
        Unhook(StopEvent, _stop);
        _bound = false;
    }

    private Delegate Hook(string eventName, Action action)
    {
        EventInfo ev = string.IsNullOrEmpty(eventName) ? null : EventSource.GetType().GetEvent(eventName);
        if (ev == null) return null;
        MethodInfo invoke = ev.EventHandlerType.GetMethod("Invoke");
        var parameters = Array.ConvertAll(invoke.GetParameters(), p => System.Linq.Expressions.Expression.Parameter(p.ParameterType));
        var body = System.Linq.Expressions.Expression.Invoke(System.Linq.Expressions.Expression.Constant(action));
        Delegate handler = System.Linq.Expressions.Expression.Lambda(ev.EventHandlerType, body, parameters).Compile();
        ev.AddEventHandler(EventSource, handler);
        return handler;
    }

    private void Unhook(string eventName, Delegate handler)
    {
        EventInfo ev = string.IsNullOrEmpty(eventName) || handler == null ? null : EventSource.GetType().GetEvent(eventName);
        if (ev != null) ev.RemoveEventHandler(EventSource, handler);
    }
}

public static class dfEasingFunctions
{
    public static float easeInCubic(float start, float end, float value)
    {
        end -= start;
        return end * value * value * value + start;
    }

    public static float easeInOutQuint(float start, float end, float value)
    {
        value /= 0.5f;
        end -= start;
        if (value < 1f) return end / 2f * value * value * value * value * value + start;
        value -= 2f;
        return end / 2f * (value * value * value * value * value + 2f) + start;
    }
}

// Stand-in for the df GUI library: controls as MonoBehaviours with visibility, opacity, text, child
// controls, layout values and the mouse events that a click raises; tweens that play for their length
// of time. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class dfMouseEventArgs
{
    public dfMouseEventArgs(dfControl source) { Source = source; }
    public dfControl Source { get; private set; }
    public Vector2 Position { get; set; }
    public bool Used { get; private set; }
    public void Use() { Used = true; }
}

public delegate void MouseEventHandler(dfControl control, dfMouseEventArgs mouseEvent);
public delegate void PropertyChangedEventHandler<T>(dfControl control, T value);

public enum dfPivotPoint { TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }

public class dfControl : MonoBehaviour
{
    [SerializeField]
    protected bool isVisible = true;
    [SerializeField]
    protected bool isEnabled = true;
    [SerializeField]
    protected float opacity = 1f;
    [SerializeField]
    protected Vector2 size;
    [SerializeField]
    protected string tooltip;

    public event MouseEventHandler MouseDown;
    public event MouseEventHandler MouseUp;
    public event MouseEventHandler Click;
    public event MouseEventHandler DoubleClick;
    public event MouseEventHandler MouseEnter;
    public event MouseEventHandler MouseLeave;
    public event PropertyChangedEventHandler<bool> IsVisibleChanged;

    /// <summary>Visible when its own flag is set, its object is active and its parent control is visible.</summary>
    public bool IsVisible
    {
        get { return isVisible && gameObject.activeInHierarchy && (Parent == null || Parent.IsVisible); }
        set
        {
            if (isVisible == value) return;
            isVisible = value;
            IsVisibleChanged?.Invoke(this, value);
        }
    }

    public bool IsEnabled { get { return isEnabled && (Parent == null || Parent.IsEnabled); } set { isEnabled = value; } }
    public bool IsInteractive { get; set; } = true;
    public float Opacity { get { return opacity; } set { opacity = Mathf.Clamp01(value); } }
    public Color32 Color { get; set; } = UnityEngine.Color.white;
    public string Tooltip { get { return tooltip; } set { tooltip = value; } }
    public object Tag { get; set; }
    public int ZOrder { get; set; }
    public dfPivotPoint Pivot { get; set; }
    public Vector2 Size { get { return size; } set { size = value; } }
    public float Width { get { return size.x; } set { size.x = value; } }
    public float Height { get { return size.y; } set { size.y = value; } }
    /// <summary>Position in screen units: x right, y up, as the control's transform holds it.</summary>
    public Vector3 Position { get { return transform.localPosition; } set { transform.localPosition = value; } }
    /// <summary>Position from the parent's top left corner: x right, y down.</summary>
    public Vector3 RelativePosition { get { Vector3 p = transform.localPosition; return new Vector3(p.x, -p.y, p.z); } set { transform.localPosition = new Vector3(value.x, -value.y, value.z); } }

    public dfControl Parent { get { return transform.parent == null ? null : transform.parent.GetComponent<dfControl>(); } }

    public IList<dfControl> Controls
    {
        get { return transform.Cast<Transform>().Select(t => t.GetComponent<dfControl>()).Where(c => c != null).ToList(); }
    }

    public void Show() { IsVisible = true; }
    public void Hide() { IsVisible = false; }
    public void Enable() { IsEnabled = true; }
    public void Disable() { IsEnabled = false; }
    public void BringToFront() { transform.SetAsLastSibling(); }
    public void SendToBack() { transform.SetAsFirstSibling(); }
    public void ResetLayout() { }
    public void PerformLayout() { }
    public void Invalidate() { }
    public void Focus() { }
    public void Unfocus() { }
    public dfGUIManager GetManager() { return FindObjectOfType<dfGUIManager>() ?? new GameObject("GUI Manager").AddComponent<dfGUIManager>(); }
    /// <summary>Where a ray from the camera meets the control, relative to its top left corner.</summary>
    public Vector2 GetHitPosition(Ray ray) { Vector3 p = ray.origin - transform.position; return new Vector2(p.x, -p.y); }
    public float PixelsToUnits() { return 1f; }

    /// <summary>Finds a child control at any depth by its object's name.</summary>
    public dfControl Find(string name) { return Find<dfControl>(name); }

    public T Find<T>(string name) where T : dfControl
    {
        foreach (Transform child in transform)
        {
            if (child.name == name && child.GetComponent<T>() != null) return child.GetComponent<T>();
            dfControl control = child.GetComponent<dfControl>();
            T found = control != null ? control.Find<T>(name) : null;
            if (found != null) return found;
        }
        return null;
    }

    public T AddControl<T>() where T : dfControl
    {
        var go = new GameObject(typeof(T).Name);
        go.transform.SetParent(transform, false);
        return go.AddComponent<T>();
    }

    public void AddControl(dfControl child) { child.transform.SetParent(transform, false); }
    public void RemoveControl(dfControl child) { if (child.transform.parent == transform) child.transform.SetParent(null, false); }

    /// <summary>Visible, enabled, and the input manager of its GUI is on: the one on its root, or, outside a
    /// root, the scene's first.</summary>
    internal bool TakesInput
    {
        get
        {
            dfInputManager input = GetComponentInParent<dfInputManager>() ?? FindObjectOfType<dfInputManager>();
            return IsVisible && IsEnabled && (input == null || input.enabled);
        }
    }

    /// <summary>A click: MouseDown, MouseUp and Click, while the control takes input.</summary>
    internal void RaiseClick()
    {
        if (!TakesInput) return;
        var args = new dfMouseEventArgs(this) { Position = Input.mousePosition };
        MouseDown?.Invoke(this, args);
        Engine.Call(this, "OnMouseDown", args);
        MouseUp?.Invoke(this, args);
        Click?.Invoke(this, args);
        Engine.Call(this, "OnClick", args);
    }

    /// <summary>The pointer goes down on the control and stays (MouseDown), or comes up (MouseUp).</summary>
    internal void RaisePress(bool down)
    {
        if (!TakesInput) return;
        var args = new dfMouseEventArgs(this) { Position = Input.mousePosition };
        (down ? MouseDown : MouseUp)?.Invoke(this, args);
        Engine.Call(this, down ? "OnMouseDown" : "OnMouseUp", args);
    }

    internal void RaiseDoubleClick() { DoubleClick?.Invoke(this, new dfMouseEventArgs(this)); }

    /// <summary>A press, move or release of the mouse, or fingers (dfGestureInput): the control's event, then the
    /// df message to the components of its object, where the gestures follow them.</summary>
    internal void RaiseMouse(string message, dfMouseEventArgs args)
    {
        if (!TakesInput) return;
        if (message == "OnMouseDown") MouseDown?.Invoke(this, args);
        if (message == "OnMouseUp") MouseUp?.Invoke(this, args);
        dfGestureBase.Signal(gameObject, message, this, args);
    }
}

public class dfGUIManager : MonoBehaviour
{
    public float UIScale { get; set; } = 1f;
    public Vector2 GetScreenSize() { return new Vector2(Screen.width, Screen.height); }
    /// <summary>Screen point (y up) to GUI point (y down from the top).</summary>
    public Vector2 ScreenToGui(Vector2 position) { return new Vector2(position.x, Screen.height - position.y) / UIScale; }
    public static dfControl ActiveControl { get { return null; } }
}

public class dfLabel : dfControl
{
    [SerializeField]
    protected string text = string.Empty;
    public string Text { get { return text; } set { text = value ?? string.Empty; } }
    public float TextScale { get; set; } = 1f;
    public bool WordWrap { get; set; }
    public bool AutoSize { get; set; }
    public bool AutoHeight { get; set; }
}

/// <summary>Rich text, laid out as lines of FontSize height: each line break (br) and each line of text is one line.</summary>
public class dfRichTextLabel : dfLabel
{
    public bool ForceWordwrap { get; set; }
    public int FontSize { get; set; } = 16;
    public Vector2 ScrollPosition { get; set; }
    public Vector2 ContentSize
    {
        get
        {
            string t = Text.Replace("\r", string.Empty);
            int lines = t.Length == 0 ? 0 : t.Split(new[] { "<br>", "\n" }, System.StringSplitOptions.None).Length;
            return new Vector2(Width, lines * FontSize);
        }
    }
    public void ScrollToTop() { ScrollPosition = Vector2.zero; }
    public void ScrollToBottom() { ScrollPosition = new Vector2(0, Mathf.Max(0, ContentSize.y - Height)); }
    public void ForceScrollPosition(Vector2 position) { ScrollPosition = position; }
}

public class dfButton : dfControl
{
    [SerializeField]
    protected string text = string.Empty;
    public string Text { get { return text; } set { text = value ?? string.Empty; } }
    public string BackgroundSprite { get; set; }
    public void DoClick() { RaiseClick(); }
}

public class dfPanel : dfControl
{
    public string BackgroundSprite { get; set; }
    public Color32 BackgroundColor { get; set; }
}

public class dfTabContainer : dfControl
{
    public int SelectedIndex { get; set; }
}

public enum dfSpriteFlip { None = 0, FlipHorizontal = 1, FlipVertical = 2 }

public class dfSprite : dfControl
{
    [SerializeField]
    protected string spriteName = string.Empty;
    public string SpriteName { get { return spriteName; } set { spriteName = value; } }
    public dfSpriteFlip Flip { get; set; }
    public float FillAmount { get; set; } = 1f;
    public bool InvertFill { get; set; }
}

public class dfRadialSprite : dfSprite { }

public class dfSlider : dfControl
{
    [SerializeField]
    protected float minValue;
    [SerializeField]
    protected float maxValue = 100f;
    [SerializeField]
    protected float rawValue;
    public event PropertyChangedEventHandler<float> ValueChanged;
    public float MinValue { get { return minValue; } set { minValue = value; } }
    public float MaxValue { get { return maxValue; } set { maxValue = value; } }
    /// <summary>Tells the ValueChanged listeners the current value.</summary>
    public void OnValueChanged() { ValueChanged?.Invoke(this, rawValue); }

    public float Value
    {
        get { return rawValue; }
        set
        {
            float v = Mathf.Clamp(value, minValue, maxValue);
            if (v == rawValue) return;
            rawValue = v;
            ValueChanged?.Invoke(this, v);
        }
    }
}

/// <summary>Holds the object that df data bindings read.</summary>
public class dfDataObjectProxy : MonoBehaviour
{
    public object Data { get; set; }
    public void Bind() { }
}

/// <summary>A df property binding: each frame it sets its target to its source's value, read on the Data of
/// a data proxy source.</summary>
public class dfProxyPropertyBinding : MonoBehaviour
{
    public dfComponentMemberInfo DataSource;
    public dfComponentMemberInfo DataTarget;
    public void Bind() { }

    private void LateUpdate()
    {
        if (DataSource == null || DataTarget == null) return;
        object source = DataSource.Component is dfDataObjectProxy proxy ? proxy.Data : DataSource.Component;
        if (source != null) DataTarget.SetValue(DataSource.GetValue(source));
    }
}

/// <summary>The df library's input, on a GUI's root with its manager: while disabled, that GUI's controls get
/// no mouse events.</summary>
public class dfInputManager : MonoBehaviour
{
}
